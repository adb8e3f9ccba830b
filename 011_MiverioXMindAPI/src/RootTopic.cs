/*
 * Plain data holder for one sheet's root topic, filled from JSON; children stays untyped for later
 * parsing.
 */
using Newtonsoft.Json;

namespace Miverio.XMindAPI
{
    public class RootTopic
    {
        public string ID { get; set; }
        public string Title { get; set; }
        public string Class { get; set; }
        public string StructureClass { get; set; }
        public string TitleUnedited { get; set; }
        public object children { get; set; }
    }
}
