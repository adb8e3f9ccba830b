/*
 * Plain data holder for one XMind sheet: its id, title and root topic, filled by JSON
 * deserialization.
 */
namespace Miverio.XMindAPI
{
    public class XMindBase
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string Class { get; set; }//(json)class
        public string TopicPositioning { get; set; }
        public RootTopic RootTopic { get; set; }
        public string CoreVersion { get; set; }
    }
}
