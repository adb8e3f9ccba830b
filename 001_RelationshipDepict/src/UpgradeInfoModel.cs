namespace RelationshipDepict
{
    /// <summary>
    /// What the upgrade dialog shows: the running and the offered version and the change notes.
    /// </summary>
    public class UpgradeInfoModel
    {
        public string VerNow { get; set; }

        public string VerUpgrade { get; set; }

        public string UpgradeContent { get; set; }
    }
}
