/*
 * Returns a pre-order URL with a timeout, payment state, message and success flag.
 */
namespace EvroNix.Web.Contract
{
    public class WechatPayOrderOutPutDto
    {
        public string PreOrderUrl { get; set; }
        public int timoutExpire { get; set; }

        public bool hasPay { get; set; }

        public string msg { get; set; }

        public bool isScuccess { get; set; }
    }
}
