using System.Windows.Media;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 当新增TabItem时的消息类
    /// </summary>
    public class NewTabItemArg
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 头
        /// </summary>
        public string Header { get; set; }
        /// <summary>
        /// Ico
        /// </summary>
        public ImageSource Ico { get; set; }
        /// <summary>
        /// 主体
        /// </summary>
        public object Content { get; set; }
    }
}
