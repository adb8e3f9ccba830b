/*
 * Groups version data for several targets under one version modification time; the target list
 * starts empty rather than null.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class AllVersionData
    {
        public AllVersionData()
        {
            targetDatas = new List<TargetData>();
        }

        public DateTime? VersionModifyTime { get; set; }

        public List<TargetData> targetDatas { get; set; }
    }
}
