/*
 * A log entry shown in a schedule's history, holding a state number, a modification time, and a
 * text built from a name and content. Setting Name or Content notifies Tips rather than
 * themselves, so bindings on Tips refresh whenever either part changes.
 */
using Miverio.IA.Client.Common;
using System;

namespace EvroNix.Schedules.ReadOnly.Model
{
    public class ScheduleLogModel : ViewModelBase
    {
        private int _State;
        public int State
        {
            get
            {
                return this._State;
            }
            set
            {
                this._State = value;
                OnPropertyChanged("State");
            }
        }

        public DateTime ModifyTime
        {
            get { return _ModifyTime; }
            set
            {
                _ModifyTime = value;
                RaisePropertyChanged("ModifyTime");
            }
        }

        /// <summary>
        /// A private auto-property used as the backing store for ModifyTime.
        /// </summary>
        private DateTime _ModifyTime { get; set; }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                // Only "Tips" is raised here, so a binding on Name itself is not refreshed by this
                // setter.
                OnPropertyChanged("Tips");
            }
        }

        private string _Name { get; set; }

        public string Content
        {
            get
            {
                return _Content;
            }
            set
            {
                _Content = value;
                OnPropertyChanged("Tips");
            }
        }
        private string _Content { get; set; }

        public string Tips
        {
            get
            {
                // Always returns Name followed by Content; null parts concatenate as empty. The
                // value stored by the setter is not read here.
                return Name + Content;
            }
            set
            {
                // Stores into _Tips and notifies, but the getter above still returns Name +
                // Content.
                _Tips = value;
                RaisePropertyChanged("Tips");
            }
        }

        private string _Tips { get; set; }

        /// <summary>
        /// Flag with change notification; nothing else in this class reads it.
        /// </summary>
        public bool IsLaster
        {
            get
            {
                return _IsLaster;
            }
            set
            {
                _IsLaster = value;
                RaisePropertyChanged("IsLaster");
            }
        }

        private bool _IsLaster { get; set; }
    }
}
