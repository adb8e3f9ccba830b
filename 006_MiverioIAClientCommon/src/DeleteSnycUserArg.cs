/*
 * Holds two string ids, MasterId and UserId, as a plain settable data object.
 */
namespace Miverio.IA.Client.Common
{
    public class DeleteSnycUserArg
    {
        public string MasterId { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public string UserId { get; set; }
    }
}
