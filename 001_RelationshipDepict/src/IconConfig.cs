using Miverio.IA.Client.Common;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RelationshipDepict
{
    /// <summary>
    /// An icon configuration file (IconResource's UserSetting/*.xml): the icon groups and the icons.
    /// </summary>
    public class IconConfig
    {
        [XmlArrayItem("Classify")]
        public List<IconClassify> Classifys { get; set; } = new List<IconClassify>();

        [XmlArrayItem("Icon")]
        public List<Icon> Icons { get; set; } = new List<Icon>();
    }

    public class IconClassify
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Sort { get; set; }
    }
}
