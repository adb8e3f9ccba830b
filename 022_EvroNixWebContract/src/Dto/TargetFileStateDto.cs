/*
 * Holds one cloud file state as a signed byte.
 */
namespace EvroNix.Web.Contract.Dto
{
    public class TargetFileStateDto
    {
        public sbyte CloudFileState { get; set; }
    }
}
