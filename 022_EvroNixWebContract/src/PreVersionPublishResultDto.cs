/*
 * Result of the pre-publish check, with the check result given as an sbyte code.
 */
namespace EvroNix.Web.Contract
{
    public class PreVersionPublishResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public sbyte CheckVersionEnum { get; set; }
    }
}
