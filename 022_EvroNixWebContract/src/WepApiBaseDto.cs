/*
 * Base request type whose Version property is marked as a data member for DataContract
 * serialization.
 */
using System;
using System.Runtime.Serialization;

namespace EvroNix.Web.Contract
{
    [DataContract]
    public class WepApiBaseDto
    {
        /// <summary>
        /// 版本号
        /// </summary>
        [DataMember]
        public string Version { get; set; }
    }
}
