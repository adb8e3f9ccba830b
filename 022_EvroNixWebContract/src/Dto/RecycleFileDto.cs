namespace EvroNix.Web.Contract.Dto
{
    using System;

    /// <summary>
    /// One file of a target, as the cloud's file and recycle-bin routes return it.
    /// </summary>
    public class RecycleFileDto
    {
        public string RecycleId { get; set; }

        public string CloudFileId { get; set; }

        public string Name { get; set; }

        public string Deleter { get; set; }

        public DateTime? DeleteTime { get; set; }
    }
}
