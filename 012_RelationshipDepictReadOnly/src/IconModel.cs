/*
 * Holds one icon entry as a bindable view model: each setter stores its value and then raises a
 * change notification through the base class, even when the value is unchanged, so bound views
 * refresh. Key, Name, type, Classify, Group, Sort, Source and Value are written as XML attributes.
 * The move flags and the Icon control are kept out of both XML and JSON. Clone builds a copy that
 * gets its own new SVG presenter, driven by the copy's Key.
 */
using Miverio.IA.Infrastructure.Core;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Telerik.Windows.Controls;

namespace RelationshipDepict.ReadOnly
{
    [Serializable]
    public class IconModel : ViewModelBase, ICloneable
    {
        private string _key;
        private string _name;
        private string _type;
        private string _classify;
        private string _group;
        private int _sort = 0;
        private string _source;
        private string _value;

        [XmlAttribute]
        public string Key
        {
            get { return _key; }
            set
            {
                _key = value;
                OnPropertyChanged("Key");
            }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// The XML attribute name is the lowercase "type", unlike the other attributes, which take
        /// the property name as written.
        /// </summary>
        [XmlAttribute("type")]
        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        [XmlAttribute]
        public string Classify
        {
            get { return _classify; }
            set
            {
                _classify = value;
                OnPropertyChanged("Classify");
            }
        }

        [XmlAttribute]
        public string Group
        {
            get { return _group; }
            set
            {
                _group = value;
                OnPropertyChanged("Group");
            }
        }

        [XmlAttribute]
        public int Sort
        {
            get { return _sort; }
            set
            {
                _sort = value;
                OnPropertyChanged("Sort");
            }
        }

        [XmlAttribute]
        public string Source
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged("Source");
            }
        }

        [XmlAttribute]
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Both move flags start true and are UI-only state, left out of JSON and XML, so a
        /// deserialized entry comes back with the initial true value.
        /// </summary>
        private bool _canMoveUp = true;
        [JsonIgnore]
        [XmlIgnore]
        public bool CanMoveUp
        {
            get { return _canMoveUp; }
            set
            {
                _canMoveUp = value;
                OnPropertyChanged("CanMoveUp");
            }
        }
        private bool _canMoveDown = true;
        [JsonIgnore]
        [XmlIgnore]
        public bool CanMoveDown
        {
            get { return _canMoveDown; }
            set
            {
                _canMoveDown = value;
                OnPropertyChanged("CanMoveDown");
            }
        }
        /// <summary>
        /// Starts Collapsed; unlike the move flags, it carries no ignore attributes.
        /// </summary>
        private Visibility visibility = Visibility.Collapsed;
        public Visibility Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                OnPropertyChanged("Visibility");
            }
        }
        /// <summary>
        /// 图标
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ContentControl Icon { get; set; }


        public override string ToString()
        {
            // Joins five fields with commas: Key "a", Type "t", Classify "c", Sort 3 and Group "g"
            // give "a,t,c,3,g". A null string field leaves an empty slot between the commas. Name,
            // Source and Value are not included.
            return $"{Key},{Type},{Classify},{Sort},{Group}";
        }

        public object Clone()
        {
            // MapTo comes from the infrastructure library.
            IconModel iconModel = this.MapTo<IconModel>();
            // Icon is then replaced with a new SvgContentPresenter built from the copy's Key, so
            // the clone never holds the original's control instance.
            iconModel.Icon = new SvgContentPresenter() { TargetSource = iconModel.Key };
            return iconModel;
        }
    }
}
