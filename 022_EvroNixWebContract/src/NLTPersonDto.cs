/*
 * Short person record used in the online and offline lists: account id, mobile, login and nick
 * names, picture tag and modify time.
 */
namespace EvroNix.Web.Contract
{
    using System;

    public class NLTPersonDto
    {
        public string AccountId { get; set; }


        public string Mobile { get; set; }

        public string LoginName { get; set; }


        public string NickName { get; set; }


        public string PicETag { get; set; }

        public DateTime ModifyTime { get; set; }
    }
}
