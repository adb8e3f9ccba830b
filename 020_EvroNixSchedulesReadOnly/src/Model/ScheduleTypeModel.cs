/*
 * An editable schedule category with id, name, creation time, and flags for deleted, renamed and
 * new.
 */
using Miverio.IA.Client.Common;
using System;

namespace EvroNix.Schedules.ReadOnly.Model
{
    public class ScheduleTypeModel : ViewModelBase
    {
        public ScheduleTypeModel()
        {

        }

        public string ScheduleTypeId { get; set; }

        string _ScheduleTypeName { get; set; }

        public string ScheduleTypeName
        {
            get
            {
                return _ScheduleTypeName;
            }
            set
            {
                // A rename is recorded only when a non-blank name is replaced by a different one,
                // so the first assignment never counts. IsReanme is never reset here.
                if (!string.IsNullOrWhiteSpace(_ScheduleTypeName))
                {
                    if (_ScheduleTypeName != value)
                    {
                        IsReanme = true;
                    }
                }
                _ScheduleTypeName = value;
                OnPropertyChanged("ScheduleTypeName");
            }
        }

        public bool IsDelete { get; set; }

        public bool IsReanme { get; set; }

        public bool IsNew { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
