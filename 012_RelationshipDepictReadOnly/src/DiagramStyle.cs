using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 画布风格：布局结构、背景色、是否显示网格（风格面板的数据源）
    /// </summary>
    public class DiagramStyle : ViewModelBase
    {
        private TreeLayoutSettingsModel _LayoutTransformSelected;
        private StyleColorModel _HBackground;
        private bool _IsBackgroundSurfaceVisible;

        public DiagramStyle()
        {
            // First() throws on an empty list, so CreateLayoutSetting must return at least one
            // layout.
            LayoutTransforms = TreeLayoutSettingsModel.CreateLayoutSetting();
            LayoutTransformSelected = LayoutTransforms.First();
        }

        /// <summary>
        /// 可选的布局结构
        /// </summary>
        public List<TreeLayoutSettingsModel> LayoutTransforms { get; private set; }

        /// <summary>
        /// 选中的布局结构：存一份副本，风格面板改它的 type 时可选的布局结构不变（撤销还能找到原布局）
        /// </summary>
        public TreeLayoutSettingsModel LayoutTransformSelected
        {
            get { return _LayoutTransformSelected; }
            // Because a copy is stored, it is never reference-equal to an item of
            // LayoutTransforms; find its entry by type or name. Null clears the selection.
            set { _LayoutTransformSelected = value == null ? null : new TreeLayoutSettingsModel { LayoutName = value.LayoutName, type = value.type, SvgPath = value.SvgPath }; OnPropertyChanged("LayoutTransformSelected"); }
        }

        /// <summary>
        /// 画布背景色
        /// </summary>
        public StyleColorModel HBackground
        {
            get { return _HBackground; }
            set { _HBackground = value; OnPropertyChanged("HBackground"); }
        }

        /// <summary>
        /// 是否显示网格
        /// </summary>
        public bool IsBackgroundSurfaceVisible
        {
            get { return _IsBackgroundSurfaceVisible; }
            set { _IsBackgroundSurfaceVisible = value; OnPropertyChanged("IsBackgroundSurfaceVisible"); }
        }

        /// <summary>
        /// 撤销/重做正在回写属性，此时面板不再发出编辑命令
        /// </summary>
        public bool IsUndoSetting { get; set; }

        /// <summary>
        /// 按布局类型选中布局结构（没有该类型时选第一个）
        /// </summary>
        public void SelectLayout(TreeLayoutType type)
        {
            // A type with no entry falls back to the first layout, so something is always
            // selected.
            LayoutTransformSelected = LayoutTransforms.FirstOrDefault(t => t.type == type) ?? LayoutTransforms.First();
        }
    }
}
