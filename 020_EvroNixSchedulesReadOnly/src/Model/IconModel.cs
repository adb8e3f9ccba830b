using Miverio.IA.Client.Common;
using System.Windows;

namespace EvroNix.Schedules.ReadOnly.Model
{
    /// <summary>
    /// 事项的图标(优先级等)，以 JSON 列表存在 ScheduleDto.IconsData 里。
    /// 属性名与 RelationshipDepict.ReadOnly.IconModel 相同，两边读写的是同一份 JSON；
    /// 那个类在引用本程序集的 012 里，这里用不到它。
    /// </summary>
    public class IconModel : ViewModelBase
    {
        /// <summary>
        /// Each setter raises change notification with a literal property name. Renaming a property
        /// needs the string changed too, or bindings stop updating. The names must also stay in
        /// step with the shared JSON.
        /// </summary>
        private string _Key;
        public string Key
        {
            get { return _Key; }
            set { _Key = value; OnPropertyChanged("Key"); }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; OnPropertyChanged("Name"); }
        }

        private string _Type;
        public string Type
        {
            get { return _Type; }
            set { _Type = value; OnPropertyChanged("Type"); }
        }

        private string _Classify;
        public string Classify
        {
            get { return _Classify; }
            set { _Classify = value; OnPropertyChanged("Classify"); }
        }

        private string _Group;
        /// <summary>
        /// 分组，优先级图标为 "优先级"
        /// </summary>
        public string Group
        {
            get { return _Group; }
            set { _Group = value; OnPropertyChanged("Group"); }
        }

        private int _Sort;
        public int Sort
        {
            get { return _Sort; }
            set { _Sort = value; OnPropertyChanged("Sort"); }
        }

        private string _Source;
        public string Source
        {
            get { return _Source; }
            set { _Source = value; OnPropertyChanged("Source"); }
        }

        /// <summary>
        /// Starts Collapsed, so an icon stays hidden until something sets it Visible.
        /// </summary>
        private Visibility _Visibility = Visibility.Collapsed;
        public Visibility Visibility
        {
            get { return _Visibility; }
            set { _Visibility = value; OnPropertyChanged("Visibility"); }
        }
    }
}
