namespace ThinkingTools.Admin.Security.Enum
{
    /// <summary>
    /// Editions a grant can give. The client (GrantModel) uses the first set, the function-rights
    /// tables (Auth) the personal/professional set.
    /// </summary>
    public enum GrantVersonEnum
    {
        Unlicensed = 0,
        StandardW,
        Basic,
        Standard,
        ProforL,
        Free,
        BasisData,
        Personal_Try,
        Personal_Basic,
        Personal_Analy,
        Professional,
        Ungranted
    }
}
