using System;
using System.Windows.Media;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 消息桌面弹出提示的参数
    /// </summary>
    public class DesktopAlertArgs
    {

        /// <summary>
        /// 被操作人姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 操作描述
        /// </summary>
        public string ActionName { get; set; }
        /// <summary>
        /// 场景名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 版本
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// 消息信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 消息日期
        /// </summary>
        public DateTime MessageDate { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public ImageSource Avatar { get; set; }
        /// <summary>
        /// 头像文件的最后修改时间
        /// </summary>
        public string PicETag { get; set; }
        /// <summary>
        /// 图Id
        /// </summary>
        public string DiagramId { get; set; }
    }
}
