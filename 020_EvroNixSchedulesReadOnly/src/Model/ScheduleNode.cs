/*
 * A tree node for the schedule list. It carries an arbitrary Data object, a DataType tag, a parent
 * link, child nodes, and expand and select flags, all but Parent and DataType raising change
 * notification.
 */
using Miverio.IA.Client.Common;
using System;
using System.Collections.ObjectModel;

namespace EvroNix.Schedules.ReadOnly.Model
{
    public class ScheduleNode : ViewModelBase
    {


        /// <summary>
        /// Each node gets a fresh GUID when created.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Nodes start expanded.
        /// </summary>
        private bool _IsExpanded = true;
        public bool IsExpanded
        {
            get
            {
                return this._IsExpanded;
            }
            set
            {
                this._IsExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Set by whoever builds the tree; assigning it raises no notification.
        /// </summary>
        public ScheduleNode Parent { get; set; }
        /// <summary>
        /// Null until assigned, so a leaf node may have no child collection at all.
        /// </summary>
        private ObservableCollection<ScheduleNode> _Children;
        public ObservableCollection<ScheduleNode> Children
        {
            get
            {
                return this._Children;
            }
            set
            {
                this._Children = value;
                RaisePropertyChanged("Children");
            }
        }
        private object _Data;

        public object Data
        {
            get
            {
                return this._Data;
            }
            set
            {
                this._Data = value;
                RaisePropertyChanged("Data");
            }
        }
        /// <summary>
        /// The template selector matches on this value exactly, not on Data's runtime type, so the
        /// two must be set together.
        /// </summary>
        public Type DataType { get; set; }
        private bool _IsSelected;
        public bool IsSelected
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                this._IsSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
    }
}
