/*
 * Full data of one target: id, name, end flag, creation and change details, plus its versions,
 * participants and current files. Target and authority changes have separate nullable timestamps,
 * and all three lists start empty.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;
    using EvroNix.Web.Contract.Dto;

    public class TargetData
    {
        public TargetData()
        {
            versionDatas = new List<VersionData>();
            participants = new List<Participant>();
            CurrentFileDtos = new List<RecycleFileDto>();
        }

        public DateTime? TargetModifyTime { get; set; }

        public DateTime? AuthorityModifyTime { get; set; }

        public string TargetId { get; set; }

        public string Name { get; set; }

        public bool IsEnd { get; set; }

        public DateTime CreateTime { get; set; }

        public string Creator { get; set; }

        public DateTime ModifyTime { get; set; }

        public string Modifier { get; set; }

        public List<VersionData> versionDatas { get; set; }

        public List<Participant> participants { get; set; }

        /// <summary>
        /// Uses RecycleFileDto from the Dto namespace for the target's current files.
        /// </summary>
        public List<RecycleFileDto> CurrentFileDtos { get; set; }
    }
}
