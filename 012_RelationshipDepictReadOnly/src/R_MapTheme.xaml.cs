/*
 * A WPF style panel that turns user input into commands supplied by its host. Its three internal
 * DelegateCommands each check the same guards and then forward to a bindable edit command:
 * LayoutTransformEditCommand, DiagramStyleEditedCommand or ShapeEditCommand. The theme list is
 * built on a background task from the style cache, turned into preview models, and handed to the
 * UI thread. It loads once at construction and again whenever StyleListFreshEvent is published.
 * Assigning DiagramStyleSource syncs LayoutType from it. Picking a theme forwards the item to
 * ThemeStyleChangedCommand and then clears the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// R_MapTheme.xaml 的交互逻辑
    /// </summary>
    public partial class R_MapTheme : UserControl
    {
        #region 命令与属性

        /// <summary>
        /// Bindings and the wrapper below use the registered name "LayoutTransformChangeCommand",
        /// not the field name.
        /// </summary>
        public static readonly DependencyProperty LayoutTransformChangeCommandCommandProperty =
            DependencyProperty.Register("LayoutTransformChangeCommand", typeof(ICommand), typeof(R_MapTheme), new PropertyMetadata(null));

        public static readonly DependencyProperty DiagramStyleChangedCommandProperty =
            DependencyProperty.Register("DiagramStyleChangedCommand", typeof(ICommand), typeof(R_MapTheme), new PropertyMetadata(null));

        public static readonly DependencyProperty ShapeChangedCommandProperty =
            DependencyProperty.Register("ShapeChangedCommand", typeof(ICommand), typeof(R_MapTheme), new PropertyMetadata(null));

        public static readonly DependencyProperty ThemeStyleChangedCommandProperty =
            DependencyProperty.Register("ThemeStyleChangedCommand", typeof(ICommand), typeof(R_MapTheme), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to true. While it is false, all three Execute handlers return without
        /// forwarding anything.
        /// </summary>
        public static readonly DependencyProperty CanUpdatePropertyProperty =
            DependencyProperty.Register("CanUpdateProperty", typeof(bool), typeof(R_MapTheme), new PropertyMetadata(true));

        public R_MapTheme()
        {
            InitializeComponent();
            // The commands are created after InitializeComponent and stored as local values on the
            // dependency properties, where XAML inside the control can bind to them.
            LayoutTransformChangeCommand = new DelegateCommand(new Action<object>(LayoutTransformChangeCommandExecute));
            DiagramStyleChangedCommand = new DelegateCommand(new Action<object>(DiagramStyleChangedCommandExecute));
            ShapeChangedCommand = new DelegateCommand(new Action<object>(ShapeChangedCommandExecute));
            // Each StyleListFreshEvent message rebuilds the theme list. The next line does the
            // first load directly; ThemeStyleLoad ignores both of its arguments, so passing nulls
            // is fine.
            MessageEventBus.Instance.Subscribe(MessageTokens.StyleListFreshEvent, ThemeStyleLoad);
            ThemeStyleLoad(null, null);
        }

        public ICommand LayoutTransformChangeCommand
        {
            get => (ICommand)GetValue(LayoutTransformChangeCommandCommandProperty);
            set { SetValue(LayoutTransformChangeCommandCommandProperty, value); }
        }

        public ICommand DiagramStyleChangedCommand
        {
            get => (ICommand)GetValue(DiagramStyleChangedCommandProperty);
            set { SetValue(DiagramStyleChangedCommandProperty, value); }
        }

        public ICommand ShapeChangedCommand
        {
            get => (ICommand)GetValue(ShapeChangedCommandProperty);
            set { SetValue(ShapeChangedCommandProperty, value); }
        }

        public ICommand ThemeStyleChangedCommand
        {
            get => (ICommand)GetValue(ThemeStyleChangedCommandProperty);
            set { SetValue(ThemeStyleChangedCommandProperty, value); }
        }

        public bool CanUpdateProperty
        {
            get => (bool)GetValue(CanUpdatePropertyProperty);
            set { SetValue(CanUpdatePropertyProperty, value); }
        }

        /// <summary>
        /// 交互时变更布局后出发此命令
        /// </summary>
        /// <param name="obj"></param>
        private void LayoutTransformChangeCommandExecute(object obj)
        {
            int type;
            // The guard skips edits while an undo is being applied (IsUndoSetting) or before the
            // control is loaded. The parameter must be non-null because ToString is called on it.
            // A non-numeric parameter makes TryParse fail, and then nothing happens.
            if (DiagramStyleSource != null && CanUpdateProperty && !DiagramStyleSource.IsUndoSetting && IsLoaded &&
                int.TryParse(obj.ToString(), out type))
            {
                // Example: a parameter of "3" sets LayoutType to 3, writes (TreeLayoutType)3 into
                // LayoutTransformSelected.type, and then passes that selected object, not the raw
                // parameter, to the host.
                LayoutType = type;
                DiagramStyleSource.LayoutTransformSelected.type = (TreeLayoutType)LayoutType;
                LayoutTransformEditCommand?.Execute(DiagramStyleSource.LayoutTransformSelected);

                // Publishes a usage-tracking message labelled style panel / layout structure /
                // modify layout structure. It is sent only when a layout change actually went
                // through.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs
                {
                    Argument = new HCommandTracking
                    {
                        ModuleType = "样式面板",
                        EventOpera = "布局结构",
                        OperaType = "修改布局结构"
                    }
                });
            }
        }

        /// <summary>
        /// 交互时样式发生变化后触发此命令
        /// </summary>
        /// <param name="obj"></param>
        private void DiagramStyleChangedCommandExecute(object obj)
        {
            // Same guards as the layout handler, but nothing is parsed: the parameter is forwarded
            // unchanged.
            if (DiagramStyleSource != null && CanUpdateProperty && !DiagramStyleSource.IsUndoSetting && IsLoaded)
            {
                DiagramStyleEditedCommand?.Execute(obj);
            }
        }

        /// <summary>
        /// 交互时节点样式（Shape）发生变化后触发此命令
        /// </summary>
        /// <param name="obj"></param>
        private void ShapeChangedCommandExecute(object obj)
        {
            int type;
            if (DiagramStyleSource != null && CanUpdateProperty && !DiagramStyleSource.IsUndoSetting && IsLoaded &&
                int.TryParse(obj.ToString(), out type))
            {
                // The parsed number is stored in ShapeType, but the host command receives the
                // original parameter object, not the int.
                ShapeType = type;
                ShapeEditCommand?.Execute(obj);
            }
        }

        /// <summary>
        /// 交互时变更布局后出发此命令
        /// </summary>
        public ICommand LayoutTransformEditCommand
        {
            get => (ICommand)GetValue(LayoutTransformEditCommandProperty);
            set { SetValue(LayoutTransformEditCommandProperty, value); }
        }

        public static readonly DependencyProperty LayoutTransformEditCommandProperty =
            DependencyProperty.Register("LayoutTransformEditCommand", typeof(ICommand), typeof(R_MapTheme), new PropertyMetadata(null));

        public int LayoutType
        {
            get => (int)GetValue(LayoutTypeProperty);
            set { SetValue(LayoutTypeProperty, value); }
        }

        /// <summary>
        /// LayoutType starts at 2 until a DiagramStyleSource or a layout change sets it. The change
        /// callback does nothing.
        /// </summary>
        public static readonly DependencyProperty LayoutTypeProperty =
            DependencyProperty.Register("LayoutType", typeof(int), typeof(R_MapTheme), new PropertyMetadata(2, LayoutTypeChanged));


        private static void LayoutTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// 交互时变更样式后出发此命令
        /// </summary>
        public ICommand DiagramStyleEditedCommand
        {
            get => (ICommand)GetValue(DiagramStyleEditedCommandProperty);
            set { SetValue(DiagramStyleEditedCommandProperty, value); }
        }

        public static readonly DependencyProperty DiagramStyleEditedCommandProperty =
            DependencyProperty.Register("DiagramStyleEditedCommand", typeof(ICommand), typeof(R_MapTheme), new PropertyMetadata(null));

        public DiagramStyle DiagramStyleSource
        {
            get => (DiagramStyle)GetValue(DiagramStyleSourceProperty);
            set { SetValue(DiagramStyleSourceProperty, value); }
        }

        public static readonly DependencyProperty DiagramStyleSourceProperty =
            DependencyProperty.Register("DiagramStyleSource", typeof(DiagramStyle), typeof(R_MapTheme), new PropertyMetadata(null, DiagramStyleSourceChanged));

        private static void DiagramStyleSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every new DiagramStyleSource value. Setting LayoutType here does not go
            // through LayoutTransformChangeCommandExecute, so loading a style never sends an edit
            // back to the host.
            var instance = d as R_MapTheme;
            if (instance != null)
            {
                // A null source leaves LayoutType at whatever value it already had.
                if (instance.DiagramStyleSource == null) return;
                instance.LayoutType = (int)instance.DiagramStyleSource.LayoutTransformSelected.type;
            }
        }

        /// <summary>
        /// 主题样式源
        /// </summary>
        public ObservableCollection<ThinkingMapStyleModel> ThemeStyleList
        {
            get => (ObservableCollection<ThinkingMapStyleModel>)GetValue(ThemeStyleListProperty);
            set { SetValue(ThemeStyleListProperty, value); }
        }

        /// <summary>
        /// The default collection in the metadata is one instance shared by every R_MapTheme.
        /// ThemeStyleLoad replaces it with a new collection for this control before filling it.
        /// </summary>
        public static readonly DependencyProperty ThemeStyleListProperty =
            DependencyProperty.Register("ThemeStyleList", typeof(ObservableCollection<ThinkingMapStyleModel>), typeof(R_MapTheme), new PropertyMetadata(new ObservableCollection<ThinkingMapStyleModel>()));

        /// <summary>
        /// 主题列表加载
        /// </summary>
        private void ThemeStyleLoad(object sender, MessageEventArgs args)
        {
            // The cache read and the DTO-to-model conversion, including CreateImage, run on a
            // thread-pool thread. The results are collected into a plain list first.
            Task.Run(() =>
            {
                var defaultBody = ThinkingMapStyleCache.Instance.GetDefaultStyles(DataEnum.主题);
                List<ThinkingMapStyleModel> styleModels = new List<ThinkingMapStyleModel>();
                foreach (var dto in defaultBody)
                {
                    // Entries marked IsHide are left out of the panel.
                    if (!dto.IsHide)
                    {
                        var styleModel = ThinkingMapStyleDtoToModel(dto);
                        styleModels.Add(styleModel);
                    }
                }

                // ThemeStyleList is a dependency property, so it has to be set on the dispatcher
                // thread. Background priority lets more urgent UI work run first.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Each reload starts from a new collection, so repeated refresh events replace
                    // the items instead of appending duplicates.
                    ThemeStyleList = new ObservableCollection<ThinkingMapStyleModel>();
                    foreach (var styleModel in styleModels)
                    {
                        ThemeStyleList.Add(styleModel);
                    } 
                }), DispatcherPriority.Background);
            });
        }

        /// <summary>
        /// 思维导图样式dto转为model
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private ThinkingMapStyleModel ThinkingMapStyleDtoToModel(ThinkingMapStyleDto dto)
        {
            // Copies the scalar fields one by one; StyleType is cast from its DTO value to
            // DataEnum.
            ThinkingMapStyleModel model = new ThinkingMapStyleModel
            {
                Id = dto.Id,
                ApplyTime = dto.ApplyTime,
                CreateTime = dto.CreateTime,
                Sort = dto.Sort,
                Ico = dto.Ico,
                IsSystemPreinstall = dto.IsSystemPreinstall,
                Name = dto.Name,
                ModifyTime = dto.ModifyTime,
                StyleType = (DataEnum)dto.StyleType
            };
            // When style data exists, it must contain a node at level First, because First()
            // throws InvalidOperationException otherwise. Only that node's key/value styles are
            // copied into the model.
            StyleContentModel styleContentModel = StyleRuleManager.Instance.GetStyleData(dto);
            if (styleContentModel != null)
            {
                foreach (KeyValuePair<string, object> kvp in styleContentModel.StyleNodes.First(t => t.Level == NodeLevelEnum.First).NodeStyles)
                {
                    model.Styles.Add(kvp);
                }
            }

            // The preview image is created even when no styles were copied.
            model.CreateImage();
            return model;
        }

        #endregion

        /// <summary>
        /// 交互时节点样式（Shape）发生变化后触发此命令
        /// </summary>
        public ICommand ShapeEditCommand
        {
            get => (ICommand)GetValue(ShapeEditCommandProperty);
            set { SetValue(ShapeEditCommandProperty, value); }
        }

        public static readonly DependencyProperty ShapeEditCommandProperty =
            DependencyProperty.Register("ShapeEditCommand", typeof(ICommand), typeof(R_MapTheme), new PropertyMetadata(null));

        public int ShapeType
        {
            get => (int)GetValue(ShapeTypeProperty);
            set { SetValue(ShapeTypeProperty, value); }
        }

        /// <summary>
        /// Starts at 0. Only ShapeChangedCommandExecute changes it, after a successful parse.
        /// </summary>
        public static readonly DependencyProperty ShapeTypeProperty =
            DependencyProperty.Register("ShapeType", typeof(int), typeof(R_MapTheme), new PropertyMetadata(0));

        private void ThemeStyleList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler is expected to be wired to a ListBox; the cast result is used without a
            // null check.
            var list = sender as ListBox;
            if (list.SelectedItem != null)
            {
                // The host receives the selected ThinkingMapStyleModel.
                ThemeStyleChangedCommand?.Execute(list.SelectedItem);
                // Clearing the selection lets the same theme be picked again. The SelectionChanged
                // event this raises arrives with SelectedItem null, and the check above ignores
                // it.
                list.SelectedItem = null;
            }
        }
    }
}
