namespace ThinkingTools.Admin.Security.Model
{
    /// <summary>
    /// An activation record read from an activation file. No caller reads its fields.
    /// </summary>
    public class ActivateInfoDto
    {
    }
}
