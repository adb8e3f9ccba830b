/*
 * Backs a panel for picking a highlight color and browsing node styles. The control is its own
 * DataContext and exposes dependency properties for the edited Font and Appearance, the commands
 * that apply edits, and the style list. A color button click writes colors into the bound Font and
 * Appearance, then runs the edit commands with each changed property's name. The style list is
 * loaded at construction and reloaded whenever StyleListFreshEvent is published on the message
 * bus, until Dispose unsubscribes.
 */
using Miverio.IA.Client.Common;
using RelationshipDepict.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace RelationshipDepict.ReadOnly
{
    /// <summary>
    /// 编辑框--思维图-主题-背景/边框/颜色panel
    /// </summary>
    public partial class R_Highlight : UserControl
    {
        public static readonly DependencyProperty FontEditedCommandProperty =
            DependencyProperty.Register("FontEditedCommand", typeof(ICommand), typeof(R_Highlight));

        public static readonly DependencyProperty AppraranceEditedCommandProperty =
            DependencyProperty.Register("AppraranceEditedCommand", typeof(ICommand), typeof(R_Highlight));

        public static readonly DependencyProperty FontSourceProperty =
            DependencyProperty.Register("FontSource", typeof(Font), typeof(R_Highlight));

        public static readonly DependencyProperty AppearanceSourceProperty =
            DependencyProperty.Register("AppearanceSource", typeof(Appearance), typeof(R_Highlight));

        public event Action MoreClick;

        public static readonly DependencyProperty StyleApplyCommandProperty =
           DependencyProperty.Register("StyleApplyCommand", typeof(ICommand), typeof(R_Highlight));

        /// <summary>
        /// The default collection given in the metadata is replaced by the constructor's first
        /// load, so each instance normally works on its own list.
        /// </summary>
        public static readonly DependencyProperty TextStyleListProperty =
            DependencyProperty.Register("TextStyleList", typeof(System.Collections.ObjectModel.ObservableCollection<ThinkingMapStyleModel>), typeof(R_Highlight), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<ThinkingMapStyleModel>()));

        public static readonly DependencyProperty StyleAllCountProperty =
           DependencyProperty.Register("StyleAllCount", typeof(int), typeof(R_Highlight), new PropertyMetadata(0));

        public static readonly DependencyProperty ResetStyleCommandProperty =
            DependencyProperty.Register("ResetStyleCommand", typeof(ICommand), typeof(R_Highlight));

        public R_Highlight()
        {
            // Setting the DataContext to the control itself lets the XAML bind directly to these
            // properties.
            this.DataContext = this;
            InitializeComponent();
            // The subscription is removed only in Dispose. The owner must call Dispose explicitly,
            // because this class does not implement IDisposable.
            MessageEventBus.Instance.Subscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);

            TextStyleListLoadMore();
        }

        /// <summary>
        /// 刷新风格列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void StyleListFresh(object sender, MessageEventArgs args)
        {
            TextStyleListLoadMore();
        }

        private void ExpHighlight_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the click to MoreClick subscribers; nothing happens when none are attached.
            MoreClick?.Invoke();
        }

        public ICommand FontEditedCommand
        {
            get { return (ICommand)GetValue(FontEditedCommandProperty); }
            set { this.SetValue(FontEditedCommandProperty, value); }
        }

        public ICommand AppraranceEditedCommand
        {
            get { return (ICommand)GetValue(AppraranceEditedCommandProperty); }
            set { this.SetValue(AppraranceEditedCommandProperty, value); }
        }

        public Font FontSource
        {
            get { return (Font)GetValue(FontSourceProperty); }
            set { this.SetValue(FontSourceProperty, value); }
        }

        public Appearance AppearanceSource
        {
            get { return (Appearance)GetValue(AppearanceSourceProperty); }
            set { this.SetValue(AppearanceSourceProperty, value); }
        }

        /// <summary>
        ///颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnBackground_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's own brushes are the color source, so they must be
            // SolidColorBrush or the Color access throws. FontSource and AppearanceSource must be
            // set before any click.
            Button btn = sender as Button;
            if (btn != null)
            {
                AppearanceSource.HIconBackground = new StyleColorModel((btn.Background as SolidColorBrush).Color);
                // The icon thickness is cleared to 0 together with the new icon background.
                AppearanceSource.IconThickness = 0;
                FontSource.HForeground = new StyleColorModel((btn.Foreground as SolidColorBrush).Color);
                // The appearance command runs before the font command, and each receives the name
                // of the property that was changed.
                AppraranceEditedCommand?.Execute("HIconBackground");
                FontEditedCommand?.Execute("HForeground");
                // Publishes a tracking message describing the highlight action on the message bus.
                MessageEventBus.Instance.Publish(MessageTokens.ByryingPoint, null, new MessageEventArgs() {Argument= new HCommandTracking() { ModuleType = "目标愿景", EventOpera = "高亮", OperaType = "设置高亮" } });
            }
        }

        /// <summary>
        /// 应用风格
        /// </summary>
        public ICommand StyleApplyCommand
        {
            get { return (ICommand)GetValue(StyleApplyCommandProperty); }
            set { this.SetValue(StyleApplyCommandProperty, value); }
        }

        /// <summary>
        /// 风格列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ThinkingMapStyleModel> TextStyleList
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<ThinkingMapStyleModel>)GetValue(TextStyleListProperty); }
            set { this.SetValue(TextStyleListProperty, value); }
        }

        /// <summary>
        /// 风格按钮是否显示
        /// </summary>
        public int StyleAllCount
        {
            get { return (int)GetValue(StyleAllCountProperty); }
            set { this.SetValue(StyleAllCountProperty, value); }
        }

        /// <summary>
        /// 位置风格id，与主题区分
        /// </summary>
        public string TextDefaultStyleId { get; set; }

        /// <summary>
        /// 加载风格列表
        /// </summary>
        public void TextStyleListLoadMore()
        {
            // StyleAllCount comes from the cache's custom count for the DataEnum.主题 category, not
            // from the number of items loaded below.
            StyleAllCount = ThinkingMapStyleCache.Instance.GetCustomCount(DataEnum.主题, false);
            // Only the arguments 0 and 5 are passed. Each call rebuilds TextStyleList as a new
            // collection rather than appending to the existing one.
            var ents = ThinkingMapStyleCache.Instance.GetStyleByIndex(0, 5, DataEnum.主题);
            var models = new List<ThinkingMapStyleModel>();
            foreach (var ent in ents)
            {
                models.Add(ThinkingMapStyleDtoToModel(ent));
            }
            TextStyleList = new System.Collections.ObjectModel.ObservableCollection<ThinkingMapStyleModel>(models);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public ICommand ResetStyleCommand
        {
            get { return (ICommand)GetValue(ResetStyleCommandProperty); }
            set { this.SetValue(ResetStyleCommandProperty, value); }
        }
        /// <summary>
        /// 风格dto转Model
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        private ThinkingMapStyleModel ThinkingMapStyleDtoToModel(ThinkingMapStyleDto dto)
        {
            ThinkingMapStyleModel model = new ThinkingMapStyleModel()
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
            // When style data exists, the node styles of the NodeLevelEnum.First entry are added
            // to the model. First throws if no entry has that level.
            var styleData = StyleRuleManager.Instance.GetStyleData(dto);
            if (styleData != null)
            {
                foreach (var nodeStyle in styleData.StyleNodes.First(t => t.Level == NodeLevelEnum.First).NodeStyles)
                {
                    model.Styles.Add(nodeStyle);
                }
            }
            return model;
        }
        public void Dispose()
        {
            // The same handler that was subscribed must be passed, so that the bus stops calling
            // StyleListFresh on this control.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.StyleListFreshEvent, StyleListFresh);
        }
    }
}
