/*
 * A list item for choosing schedule participants. It pairs a sync user with that user's
 * participant record and adds selection state, role, group name, display name and an unfamiliar
 * flag. Each property setter stores its value and then raises a property-changed notification
 * under the property's own name.
 */
using System.ComponentModel;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Newtonsoft.Json;
using EvroNix.DataSynchronization;

namespace EvroNix.Schedules.ReadOnly.Model
{
    public class ScheduleAssignItem : HViewModelBase
    {
        /// <summary>
        /// No default value; stays null until assigned.
        /// </summary>
        SyncUserModel _User;
        public SyncUserModel User
        {
            get { return _User; }
            set { _User = value; RaisePropertyChanged("User"); }
        }

        SyncScheduleParticipant _ScheduleUser;
        public SyncScheduleParticipant ScheduleUser
        {
            get { return _ScheduleUser; }
            set
            {
                _ScheduleUser = value;
                RaisePropertyChanged("ScheduleUser");
            }
        }

        bool _IsChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _IsChecked; }
            set { _IsChecked = value; OnPropertyChanged("IsChecked"); }
        }

        /// <summary>
        /// A public field: writing _Role directly skips the Role notification, so bound views keep
        /// the old value.
        /// </summary>
        public int _Role;
        public int Role
        {
            get { return _Role; }
            set { _Role = value; RaisePropertyChanged("Role"); }
        }

        /// <summary>
        /// Public like _Role; assign through GroupName so bindings are notified.
        /// </summary>
        public string _GroupName;
        public string GroupName 
        {
            get { return _GroupName; }
            set { _GroupName = value; RaisePropertyChanged("GroupName"); }
        }

        string _UserName;
        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; OnPropertyChanged("UserName"); }
        }

        bool _IsUnfamiliar;
        public bool IsUnfamiliar
        {
            get { return _IsUnfamiliar; }
            set
            {
                _IsUnfamiliar = value;
                OnPropertyChanged("IsUnfamiliar");
            }
        }
    }
}
