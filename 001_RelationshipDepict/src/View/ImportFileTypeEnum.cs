namespace RelationshipDepict.View
{
    /// <summary>
    /// The kinds of file the chart library imports.
    /// </summary>
    public enum ImportFileTypeEnum
    {
        脑力图,
        XMind,
        探踪思维导图
    }
}
