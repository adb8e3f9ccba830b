/*
 * Encryption state of one target as synced between client and server: the target id, its password
 * and when the encryption state last changed.
 */
namespace EvroNix.Web.Contract
{
    using System;

    /// <summary>
    /// 前后端同步
    /// </summary>
    public class BrainREncryptionStateModelDto
    {
        public string TargetId { get; set; }
        public string Password { get; set; }

        public DateTime? EncryptionModifyTime { get; set; }
    }
}
