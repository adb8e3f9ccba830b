/*
 * A bindable menu entry with a header, an icon, an enabled flag, a separator flag, children and a
 * click command. Header, Icon, IsEnabled and SubChildren raise PropertyChanged when set.
 * IsSeparate and ClickedCommand don't, so changes to them after binding are not shown. The
 * subclass adds no members, so it differs only by its type.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace EvroNix.Controls
{
    /// <summary>
    /// 右键菜单项（数据项，由菜单模板绑定显示）
    /// </summary>
    public class ContextMenuItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _header;
        private object _icon;
        /// <summary>
        /// Items start enabled, so only items that must be disabled need to set this.
        /// </summary>
        private bool _isEnabled = true;
        /// <summary>
        /// Typed as object, so any collection or value the menu template can show may be assigned
        /// here.
        /// </summary>
        private object _subChildren;

        /// <summary>
        /// 标题
        /// </summary>
        public string Header
        {
            get { return _header; }
            set { _header = value; OnPropertyChanged(nameof(Header)); }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public object Icon
        {
            get { return _icon; }
            set { _icon = value; OnPropertyChanged(nameof(Icon)); }
        }

        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); }
        }

        /// <summary>
        /// 是否为分隔符
        /// </summary>
        public bool IsSeparate { get; set; }

        /// <summary>
        /// 子菜单
        /// </summary>
        public object SubChildren
        {
            get { return _subChildren; }
            set { _subChildren = value; OnPropertyChanged(nameof(SubChildren)); }
        }

        /// <summary>
        /// 点击命令
        /// </summary>
        public ICommand ClickedCommand { get; set; }

        protected void OnPropertyChanged(string name)
        {
            // The null-conditional call makes raising safe when nothing is bound yet.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// 子菜单项；放开时关闭整个右键菜单
    /// </summary>
    public class SubItemContextMenu : ContextMenuItem
    {
    }
}
