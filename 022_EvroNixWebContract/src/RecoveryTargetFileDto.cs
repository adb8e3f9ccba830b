/*
 * Request to restore files of one object, given by id and sbyte type, from the listed recycle ids.
 */
namespace EvroNix.Web.Contract
{
    using System.Collections.Generic;

    public class RecoveryTargetFileDto
    {
        public string objectId { get; set; }
        public sbyte objectType { get; set; }
        public List<string> recycleIds { get; set; }
    }
}
