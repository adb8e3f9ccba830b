/*
 * Groups authority data for several targets under one authority modification time; the constructor
 * starts the per-target list empty rather than null.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class AllTargetAuthData
    {
        public AllTargetAuthData()
        {
            targetAuthDatas = new List<TargetAuthData>();
        }

        public DateTime? AuthorityModifyTime { get; set; }

        public List<TargetAuthData> targetAuthDatas { get; set; }
    }
}
