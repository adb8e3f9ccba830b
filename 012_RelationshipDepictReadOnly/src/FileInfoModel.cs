using RelationshipDepict.Dto;
using System.Runtime.CompilerServices;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 文件信息模型
    /// </summary>
    public class FileInfoModel:EvroNix.AttachFileManage.AttachFileInfoModel
    {
        public FileInfoModel()
        {
        }

        /// <summary>
        /// 是否在附件列表中显示
        /// </summary>
        public bool IsVisible { get; set; }
        /// <summary>
        /// 以传输数据对象，构造实体
        /// </summary>
        /// <param name="dto"></param>
        public FileInfoModel(FileInfoDTO dto):base(dto)
        {
        }
    }
}
