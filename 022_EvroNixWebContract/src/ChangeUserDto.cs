/*
 * Carries a user's editable profile fields as plain strings, with birthDate also kept as a string.
 */
namespace EvroNix.Web.Contract
{
    public class ChangeUserDto
    {
        public string nickName { get; set; }
        public string sex { get; set; }
        public string eMail { get; set; }
        public string address { get; set; }
        public string organization { get; set; }
        public string major { get; set; }
        public string signature { get; set; }
        public string birthDate { get; set; }
        /// <summary>
        /// The picture travels as raw bytes in pic, paired with the separate isPicChange flag.
        /// </summary>
        public bool isPicChange { get; set; }
        public byte[] pic { get; set; }
    }
}
