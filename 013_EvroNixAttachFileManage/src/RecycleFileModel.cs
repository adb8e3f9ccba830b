/*
 * Copies one recycle-bin entry from its DTO into a model. The constructor leaves DeleterName
 * unset, so it must be filled in separately.
 */
using System;
using EvroNix.Web.Contract.Dto;

namespace EvroNix.AttachFileManage
{
    /// <summary>
    /// 回收站中的一个附件
    /// </summary>
    public class RecycleFileModel
    {
        public RecycleFileModel(RecycleFileDto dto)
        {
            RecycleId = dto.RecycleId;
            CloudFileId = dto.CloudFileId;
            Name = dto.Name;
            Deleter = dto.Deleter;
            DeleteTime = dto.DeleteTime;
        }

        public string RecycleId { get; set; }
        public string CloudFileId { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// 删除人账号 Id
        /// </summary>
        public string Deleter { get; set; }
        public string DeleterName { get; set; }
        public DateTime? DeleteTime { get; set; }
    }
}
