/*
 * Connects two OrgTeamViewModel nodes on a diagram and adds an Id, edit-mode and highlight flags,
 * a style dictionary, and caller-supplied search and named actions. Assigning Source also copies
 * that node's Level onto the link.
 */
using System;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq.Expressions;
using Telerik.Windows.Controls.Diagrams;

namespace RelationshipDepict.ReadOnly
{
    public class Link : LinkViewModelBase<OrgTeamViewModel>
    {
        private ObservableDictionary<string, object> _styles = new ObservableDictionary<string, object>();
        public Link(OrgTeamViewModel source, OrgTeamViewModel target) : base(source, target) 
        {
            // The base constructor sets the base Source, not this hiding property, so assigning
            // again here is what copies the source's Level; this constructor leaves Id null.
            this.Source = source;
        }

        public Link() 
        {
            this.Id = Guid.NewGuid().ToString();
        }

        public string Id { get; set; }

        /// <summary>
        /// Joins the hash code of the target's Id and then the source's Id as text; hashes 123 and
        /// -45 give "123-45", and a missing end or Id adds empty text.
        /// </summary>
        public string GetKey { get { return string.Format("{0}{1}", this.Target?.Id?.GetHashCode(), this.Source?.Id?.GetHashCode()); }} 

        public int Index { get; set; } = int.MinValue;

        private bool _IsInEditMode;
        public bool IsInEditMode
        {
            get => _IsInEditMode;
            set
            {
                var old = _IsInEditMode;
                _IsInEditMode = value;
                this.OnPropertyChanged(() => IsInEditMode);
                // Runs after the notice so handlers already see the new value, and it fires even
                // when the value did not change.
                this.IsInEditModeChanged?.Invoke(this, old, value);
            }
        }
        /// <summary>
        /// 内容集合
        /// </summary>
        public ObservableDictionary<string, object> Styles
        {
            get => _styles;
        }

        bool _isHighlight;
        public bool IsHighlight
        {
            get => _isHighlight;
            set
            {
                _isHighlight = value;
                OnPropertyChanged(() => IsHighlight);
            }
        }


        public void RefurbishStyle()
        {
            this.OnPropertyChanged(() => this.Styles);
        }

        public Action<Link, bool, bool> IsInEditModeChanged;
        public Func<string, bool> SearchAction;
        public new OrgTeamViewModel Source
        {
            get => base.Source;
            set
            {
                base.Source = value;
                if (value != null)
                {
                    this.Level = value.Level;
                }
            }
        }
        public NodeLevelEnum Level { get; set; }
        public virtual bool Search(string searchText)
        {
            try
            {
                if (SearchAction != null)
                    return SearchAction.Invoke(searchText);
            }
            catch { }
            // Reached when no SearchAction is set or when it throws, since the catch swallows any
            // exception.
            return false;
        }


        Dictionary<string, Action> ActionList = new Dictionary<string, Action>();

        public void RegisterAction(string key, Action action)
        {
            // Registering an existing key replaces its action rather than adding a second one.
            if (ActionList.ContainsKey(key))
            {
                ActionList[key] = action;
            }
            else
            {
                ActionList.Add(key, action);
            }
        }

        public Action GetAction(string key)
        {
            if (ActionList.ContainsKey(key))
            {
                return ActionList[key];
            }

            return null;
        }
    }
}
