namespace Miverio.XMindAPI
{
    /// <summary>
    /// One flat row read from a sheet: the topic with its sheet, its parent and its kind
    /// ("root", "attached", "detached", "summaries", ...).
    /// </summary>
    public class XMindNode
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string ParentID { get; set; }
        public string ParentName { get; set; }
        public string SheetID { get; set; }
        public string SheetName { get; set; }
        public string Type { get; set; }
    }
}
