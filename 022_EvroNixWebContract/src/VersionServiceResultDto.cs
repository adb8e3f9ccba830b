/*
 * Success flag and message for a version call, with a PublicResultDto as its value.
 */
namespace EvroNix.Web.Contract
{
    public class VersionServiceResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }

        public PublicResultDto ReturnValue { get; set; }
    }
}
