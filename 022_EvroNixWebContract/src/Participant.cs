/*
 * A person's authority on a target, kept as public fields rather than properties.
 */
namespace EvroNix.Web.Contract
{
    public class Participant
    {
        public string personId;

        public sbyte authority;

        public bool IsSendTo;
    }
}
