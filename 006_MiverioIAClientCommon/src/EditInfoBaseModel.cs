/*
 * Holds audit fields shared by editable records as bindable properties. Unlike ButtonModel, each
 * setter assigns and raises OnPropertyChanged unconditionally, so even an unchanged value notifies
 * bound views.
 */
using System;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 通用信息
    /// </summary>
    public class EditInfoBaseModel : ViewModelBase
    {
        /// <summary>
        /// Held as a string rather than a bool; nothing here checks or parses it.
        /// </summary>
        private string _isEnabled;
        public string IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Until assigned, both timestamps read as DateTime.MinValue.
        /// </summary>
        private DateTime _createTime;
        public DateTime CreateTime
        {
            get { return _createTime; }
            set
            {
                _createTime = value;
                this.OnPropertyChanged("CreateTime");
            }
        }

        private string _createID;
        public string CreatID
        {
            get { return _createID; }
            set
            {
                _createID = value;
                // The notification string must equal the property name CreatID, not the field's
                // spelling, or bindings to it will not refresh.
                this.OnPropertyChanged("CreatID");
            }
        }

        private DateTime _modifyTime;
        public DateTime ModifyTime
        {
            get { return _modifyTime; }
            set
            {
                _modifyTime = value;
                this.OnPropertyChanged("ModifyTime");
            }
        }

        private string _modifyID;
        public string ModifyID
        {
            get { return _modifyID; }
            set
            {
                _modifyID = value;
                this.OnPropertyChanged("ModifyID");
            }
        }
    }
}
