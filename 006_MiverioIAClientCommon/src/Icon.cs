using System.Xml.Serialization;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// One icon of an icon configuration file (UserSetting/*.xml), cached as JSON ("FlagIcons",
    /// "IconThinkingMaps") and read back by the schedule and diagram views.
    /// </summary>
    public class Icon
    {
        [XmlAttribute]
        public string Key { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string Classify { get; set; }

        [XmlAttribute]
        public string Group { get; set; }

        [XmlAttribute]
        public string Source { get; set; }

        [XmlAttribute]
        public int Sort { get; set; }
    }
}
