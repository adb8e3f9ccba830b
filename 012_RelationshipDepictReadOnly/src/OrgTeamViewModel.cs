/*
 * Represents a node of an organisation tree, built on the Telerik hierarchical diagram node view
 * model. Each node keeps its parent in a private field while the parent's Children collection
 * holds the node. SetParentNode keeps both sides in step, matching nodes by the GUID Id set in the
 * constructor, and then derives Depth, Path, Level and StyleName from the parent. ChildCount
 * caches the recursive descendant count and is recomputed on re-parenting and on collapse. Sibling
 * navigation orders the parent's children by Sort and skips outline and virtual nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using EvroNix.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 组织架构ViewModel
    /// </summary>
    public class OrgTeamViewModel : HierarchicalNodeViewModel
    {
        /// <summary>
        /// Changed only through SetParentNode and DeleteRelationNode; ParentNode exposes it
        /// read-only.
        /// </summary>
        private OrgTeamViewModel _ParentNode;

        protected string _m_name;
        public bool CanDelete { get; set; } = true;

        private bool _isEdited;
        private bool _isInEditModel;

        private bool _IsDraging;
        private bool _IsDrag;

        private ObservableDictionary<string, object> _styles = new ObservableDictionary<string, object>();
        private string _styleName;

        private int _ChildCount;

        /// <summary>
        /// Supplies the match logic for Search; when it is unset, Search returns false.
        /// </summary>
        public Func<string, OrgTeamViewModel, bool> SearchExecute;
        public OrgTeamViewModel()
        {
            // Ids are the identity used to match nodes in Children during re-parenting, so each
            // new node gets a fresh GUID string.
            Id = Guid.NewGuid().ToString();
        }
        /// <summary>
        /// 获取当前节点的父节点
        /// </summary>
        public OrgTeamViewModel ParentNode
        {
            get
            {
                return this._ParentNode;
            }
        }
        public string Id { get; set; }
        /// <summary>
        /// 节点显示名
        /// </summary>
        public virtual string Name
        {
            get
            {
                return this._m_name;
            }
            set
            {
                this._m_name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// 获取或设置一个值，该值指示节点的当前编辑状态
        /// </summary>
        public bool IsEdited
        {
            get { return this._isEdited; }
            set { this._isEdited = value; OnPropertyChanged<bool>(() => this.IsEdited); }
        }
        /// <summary>
        /// 获取或设置一个值，该值指示UIElement是否处于编辑模式
        /// </summary>
        public bool IsInEditMode
        {
            get { return this._isInEditModel; }
            set
            {
                var preValue = this._isInEditModel;
                this._isInEditModel = value;
                OnPropertyChanged<bool>(() => this.IsInEditMode);
            }
        }


        #region 拖拽
        public bool IsDraging
        {
            get
            {
                return _IsDraging;
            }

            set
            {
                _IsDraging = value;
                OnPropertyChanged("IsDraging");
            }
        }
        public bool IsDrag
        {
            get
            {
                return _IsDrag;
            }

            set
            {
                _IsDrag = value;
                OnPropertyChanged("IsDrag");
            }
        }
        #endregion

        #region 样式


        /// <summary>
        /// 样式项集合
        /// </summary>
        public ObservableDictionary<string, object> Styles
        {
            get { return _styles; }
        }

        /// <summary>
        /// 样式名称
        /// </summary>
        public string StyleName
        {
            get { return _styleName; }
            set
            {
                _styleName = value;
                OnPropertyChanged("StyleName");
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        public void RefurbishStyle()
        {
            // Raises a change for Styles so that bindings re-read the dictionary after its entries
            // are edited in place.
            OnPropertyChanged<ObservableDictionary<string, object>>(() => this.Styles);
        }
        #endregion
        /// <summary>
        /// 重设父节点
        /// </summary>
        /// <param name="parentNode"></param>
        public void SetParentNode(OrgTeamViewModel parentNode)
        {
            // Every child of the old parent with this Id is removed. ToList takes a snapshot
            // first, so the removal does not happen during the enumeration of Children.
            if (this._ParentNode != null)
            {
                foreach (var matchItem in this._ParentNode.Children.Where(t =>
                    {
                        if (t is OrgTeamViewModel vm)
                        {
                            return vm.Id == this.Id;
                        }
                        return false;
                    }).ToList())
                {
                    this._ParentNode.Children.Remove(matchItem);
                }
            }
            if (this._ParentNode != null)
            {
                // Only the old parent's count is refreshed; that parent's own ancestors keep their
                // earlier ChildCount.
                _ParentNode.ChildCount = _ParentNode.CalculateChildCount();
            }

            this._ParentNode = parentNode;
            // Adding is skipped when a child with the same Id is already present, so calling this
            // twice with the same parent does not duplicate the node.
            if (this._ParentNode != null && !this._ParentNode.Children.Any(t =>
                    {
                        if (t is OrgTeamViewModel vm)
                        {
                            return vm.Id == this.Id;
                        }
                        return false;
                    }))
            {
                this._ParentNode.Children.Add(this);
            }
            if (this._ParentNode != null)
            {
                this._ParentNode.ChildCount = _ParentNode.CalculateChildCount();

                // For example, a parent with Depth 1 and Path "r" gives Depth 2 and Path "r/"
                // followed by this Id. A null parent Path makes the Path start with "/".
                this.Depth = parentNode.Depth + 1;
                this.Path = parentNode.Path + "/" + this.Id;


                // A Root parent gives First, and a First or Normal parent gives Normal. Any other
                // parent level, such as Outline, leaves this node's Level as it was.
                if (_ParentNode.Level ==  NodeLevelEnum.Root)
                {
                    this.Level = NodeLevelEnum.First;
                }
                else if (_ParentNode.Level == NodeLevelEnum.First)
                {
                    this.Level = NodeLevelEnum.Normal;
                }
                else if (_ParentNode.Level == NodeLevelEnum.Normal)
                {
                    this.Level = NodeLevelEnum.Normal;
                }

                string str = "Default";

                // Content must be non-null here or GetType throws. For Level First and a content
                // type named X, the name is "Default_First_XStyle". With a null parent, none of
                // Depth, Path, Level or StyleName change.
                var classname = this.Content.GetType().Name;
                this.StyleName = string.Format(str + ("_" + Level.ToString()) + "_" + classname + "Style");
            }

        }

        /// <summary>
        /// 移除连接关系
        /// </summary>
        public void DeleteRelationNode()
        {
            // Unlike SetParentNode, this matches by Contains rather than by Id and does not
            // refresh the parent's ChildCount.
            if (this._ParentNode != null && this._ParentNode.Children.Contains(this))
            {
                this._ParentNode.Children.Remove(this);
            }
            this._ParentNode = null;

        }

        /// <summary>
        /// 重新建立连接关系
        /// </summary>
        public void ReBuildRelationNode(OrgTeamViewModel parentNode, List<OrgTeamViewModel> childNodes)
        {
            // SetParentNode computes the parent's count before the children are added, so that
            // count is computed again at the end to include them.
            this.SetParentNode(parentNode);
            if (childNodes != null)
            {
                foreach (var childNode in childNodes)
                {
                    // Children are added to this node's collection only; their own parent field,
                    // Depth and Path are not set here.
                    if (!this.Children.Any(t =>
                    {
                        if (t is OrgTeamViewModel vm)
                        {
                            return vm.Id == childNode.Id;
                        }
                        return false;
                    }))
                    {
                        this.Children.Add(childNode);
                    }
                }

                this.ChildCount = CalculateChildCount();
            }
            if (parentNode != null)
            {
                parentNode.ChildCount = parentNode.CalculateChildCount();
            }
        }
        /// <summary>
        /// 获取当前节点找准下一个相邻节点（不包括虚拟节点）
        /// </summary>
        /// <returns></returns>
        public OrgTeamViewModel GetBrotherToNext()
        {
            if (this.ParentNode == null)
            { return null; }
            // Cast throws if any sibling is not an OrgTeamViewModel. This returns the sibling with
            // the lowest Sort above this one: for Sort 1 with siblings 2 (an outline) and 3, it
            // returns 3. Siblings with an equal Sort are never returned.
            return this.ParentNode.Children.Cast<OrgTeamViewModel>().OrderBy(T => T.Sort).FirstOrDefault(T => !(T is OutlineViewModel || T is VirtualModelNode) && T.Sort > this.Sort);
        }
        /// <summary>
        /// 获取当前节点找准上一个相邻节点（不包括虚拟节点）
        /// </summary>
        /// <returns></returns>
        public OrgTeamViewModel GetBrotherToUp()
        {
            if (this.ParentNode == null)
            { return null; }
            // Mirrors GetBrotherToNext: returns the sibling with the highest Sort below this one,
            // or null.
            return this.ParentNode.Children.Cast<OrgTeamViewModel>().OrderBy(T => T.Sort).ToList().LastOrDefault(T => !(T is OutlineViewModel || T is VirtualModelNode) && T.Sort < this.Sort);
        }
        public event EventHandler IsExpandedChanged;
        public System.Windows.Input.ICommand ToggleVisibilityCommand { get; set; }
        public System.Windows.Input.ICommand IconChangeCommand { get; set; }
        public void OnIsExpandedChanged()
        {
            if (IsExpandedChanged != null)
            {
                // Collapsing selects the node, but only when a handler is subscribed.
                if (!this._IsExpanded)
                {
                    this.IsSelected = true;
                }

                IsExpandedChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 计算子项数量
        /// </summary>
        /// <returns></returns>
        public int CalculateChildCount()
        {
            // Counts every descendant. For example, two children, one of which has three children
            // of its own, give 2 + 3 = 5. Children of other types are counted but not searched.
            int count = Children.Count;
            foreach (var item in Children)
            {
                if (item is OrgTeamViewModel model)
                {
                    count += model.CalculateChildCount();
                }
            }
            return count;
        }

        private bool _IsExpanded = true;
        public bool IsExpanded
        {
            get
            {
                return _IsExpanded;
            }
            set
            {
                // An equal value returns early, so no event or notification is raised.
                if (this._IsExpanded == value)
                {
                    return;
                }
                this._IsExpanded = value;
                // Handlers run first, then the collapsed count is refreshed, and then IsExpanded
                // is announced.
                this.OnIsExpandedChanged();
                if (!this._IsExpanded)
                {
                    this.ChildCount = CalculateChildCount();
                }
                OnPropertyChanged("IsExpanded");
            }
        }
        /// <summary>
        /// Sets expansion silently, with no IsExpandedChanged event and no IsExpanded notification;
        /// only ChildCount notifies, and only when collapsing.
        /// </summary>
        public void SetIsExpanded(bool value)
        {
            this._IsExpanded = value;
            if (!this._IsExpanded)
            {
                this.ChildCount = CalculateChildCount();
            }
        }
        public int ChildCount
        {
            get
            {
                return _ChildCount;
            }

            set
            {
                _ChildCount = value;
                OnPropertyChanged("ChildCount");
            }
        }

        public virtual bool Search(string searchText)
        {
            return SearchExecute != null && SearchExecute(searchText, this);
        }
        private bool _IsContextMenuEnabled = false;
        /// <summary>
        /// 是否右键菜单
        /// </summary>
        public bool IsContextMenuEnabled
        {
            get
            {
                return this._IsContextMenuEnabled;
            }
            set
            {
                this._IsContextMenuEnabled = value; OnPropertyChanged<bool>(() => this.IsContextMenuEnabled);
            }
        }

        private ObservableCollection<ContextMenuItem> _ContextMenu = new ObservableCollection<ContextMenuItem>();

        public ObservableCollection<ContextMenuItem> ContextMenu
        {
            get { return this._ContextMenu; }
            set
            {
                this._ContextMenu = value; OnPropertyChanged<ObservableCollection<ContextMenuItem>>(() => this.ContextMenu);
            }
        }


        public bool AllowDrop { get; set; }
        public bool AllowDrag { get; set; }

        public DelegateCommand DropCompletedCommand { get; set; }

        public NodeLevelEnum Level { get; set; }

        /// <summary>
        /// Public backing value for CanMove; writing it directly skips the change notification.
        /// </summary>
        public bool _CanMove { get; set; }
        public bool CanMove
        {
            get
            {
                return _CanMove;
            }
            set
            {
                _CanMove = value;
                OnPropertyChanged("CanMove");
            }
        }
        public bool CanAddChildLevel { get; set; }

        public bool CanAddSameLevel { get; set; }

        /// <summary>
        /// Settable only inside the assembly. GetBrotherToNext and GetBrotherToUp order siblings by
        /// it.
        /// </summary>
        public int Sort { get; internal set; }

        public int Depth { get; set; }

        public string Path { get; set; }
    }
}
