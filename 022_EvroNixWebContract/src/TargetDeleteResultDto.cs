/*
 * Success flag and message for a target deletion.
 */
namespace EvroNix.Web.Contract
{
    public class TargetDeleteResultDto
    {
        public bool IsSuccess { get; set; }

        public string Msg { get; set; }
    }
}
