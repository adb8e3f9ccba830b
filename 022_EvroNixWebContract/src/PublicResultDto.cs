/*
 * Publish result for clients: target and version names, version modify time, and the people online
 * and offline. Neither people list has an initializer.
 */
namespace EvroNix.Web.Contract
{
    using System;
    using System.Collections.Generic;

    public class PublicResultDto
    {
        public DateTime VersionModifyTime { get; set; }
        public string TargetName { get; set; }
        public List<NLTPersonDto> OnlinePeoples { get; set; }
        public List<NLTPersonDto> OfflinePeoples { get; set; }
        public string VersionName { get; set; }
    }
}
