/*
 * Returns a success flag and a message for removing a binding.
 */
namespace EvroNix.Web.Contract
{
    public class RemoveBindingOutputDto
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
