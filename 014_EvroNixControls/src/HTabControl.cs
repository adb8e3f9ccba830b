/*
 * A TabControl whose header strip scrolls horizontally, with a drop-down list of tabs, a search
 * box and an add button. A flat list of id and header-text entries mirrors the HTabItem tabs.
 * OnItemsChanged keeps it in step as tabs come and go, and opening the drop-down or searching
 * rebuilds it from Items. Picking an entry selects the tab with the same Id, and every selection
 * change queues ScrollIntoView, which measures the tab container against the ScrollViewer viewport
 * and scrolls by a clamped amount. Template parts are looked up in OnApplyTemplate, except the
 * ScrollViewer, which is looked up after the first layout pass.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
namespace EvroNix.Controls
{
	public class HTabControl : TabControl
	{
        public static readonly DependencyProperty ListItemCloseCommandProperty =
            DependencyProperty.Register(nameof(ListItemCloseCommand), typeof(ICommand), typeof(HTabControl), new PropertyMetadata(null));
        public ICommand ListItemCloseCommand
        {
            get => (ICommand)GetValue(ListItemCloseCommandProperty);
            set => SetValue(ListItemCloseCommandProperty, value);
        }

        /// <summary>
        /// Run with a null parameter when the template's add button is clicked; nothing happens if
        /// it is unset.
        /// </summary>
        public static readonly DependencyProperty AddSurveyArchiveCommandProperty =
            DependencyProperty.Register(nameof(AddSurveyArchiveCommand), typeof(ICommand), typeof(HTabControl), new PropertyMetadata(null));
        public ICommand AddSurveyArchiveCommand
        {
            get => (ICommand)GetValue(AddSurveyArchiveCommandProperty);
            set => SetValue(AddSurveyArchiveCommandProperty, value);
        }

        /// <summary>
        /// Left margin of the header grid. When it changes after the template is applied, the grid
        /// gets this left margin and a right margin of 200. OnApplyTemplate sets the right margin
        /// to 0.
        /// </summary>
        public static readonly DependencyProperty LeftMargeProperty =
            DependencyProperty.Register(nameof(LeftMarge), typeof(double), typeof(HTabControl), new PropertyMetadata((double)0,
                (c, __) =>
                {
                    HTabControl control = c as HTabControl;
                    if (control._tabHeadGrid != null)
                    {
                        control._tabHeadGrid.Margin = new Thickness(control.LeftMarge, 0, 200, 0);
                    }
                }));
        public double LeftMarge
        {
            get => (double)GetValue(LeftMargeProperty);
            set => SetValue(LeftMargeProperty, value);
        }

        /// <summary>
        /// Maximum width of the header grid, copied to the grid both here and in OnApplyTemplate,
        /// so it takes effect whichever happens first.
        /// </summary>
        public static readonly DependencyProperty HeadMaxWidthProperty =
            DependencyProperty.Register(nameof(HeadMaxWidth), typeof(double), typeof(HTabControl), new PropertyMetadata((double)0,
                (c, __) =>
                {
                    HTabControl control = c as HTabControl;
                    if (control._tabHeadGrid != null)
                    {
                        control._tabHeadGrid.MaxWidth = control.HeadMaxWidth;
                    }
                }));
        public double HeadMaxWidth
        {
            get => (double)GetValue(HeadMaxWidthProperty);
            set => SetValue(HeadMaxWidthProperty, value);
        }
        /// <summary>
        /// Runs once, on first use of the type, and merges the control's XAML dictionary into the
        /// application resources. Application.Current must already exist at that point.
        /// </summary>
        static HTabControl()
        {
            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri(@"/EvroNix.Controls;component/HTabControl/HTabControl.xaml", UriKind.RelativeOrAbsolute);
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }
        /// <summary>
        /// Source of the drop-down list box, shared by the search, the drop-down button and
        /// OnItemsChanged. Each entry's TaskId equals the Id of one HTabItem and is the only link
        /// back to the tab.
        /// </summary>
        ObservableCollection<ListBoxHeaderItem> TabListBoxSource = new ObservableCollection<ListBoxHeaderItem>();
        Grid _tabHeadGrid;
        Button _dropDownButton;
        Button _addTabButton;
        ScrollViewer _scrollViewer;
        Panel _headerPanel;
		Popup _dropDownPopup;
        ListBox _tabListBox;
        WatermarkTextBox _searchText;
        /// <summary>
        /// Where a tab container lies horizontally relative to the visible part of the scroll
        /// viewer.
        /// </summary>
        private enum ViewportRelation
        {
            InView,
            BeforeViewport,
            AfterViewport
        }
        public override void OnApplyTemplate()
        {
            // Each re-application of the template first detaches handlers from the previous parts,
            // so no event is handled twice.
            base.OnApplyTemplate();
            _tabHeadGrid = GetTemplateChild("TabHeadGrid") as Grid;
            if (_tabHeadGrid != null)
            {
                _tabHeadGrid.MaxWidth = HeadMaxWidth;
                _tabHeadGrid.Margin = new Thickness(LeftMarge, 0,0, 0);
            }
            AddButton("AddTabButton", ref _addTabButton, _addTabButton_Click);
            AddButton("DropDownButton", ref _dropDownButton, _dropDownButton_Click);
            _headerPanel = GetTemplateChild("HeaderPanel") as Panel;
            _dropDownPopup = GetTemplateChild("DropDownPopup") as Popup;
            if (_tabListBox != null)
            {
                _tabListBox.SelectionChanged -= _tabListBox_SelectionChanged;
            }
            _tabListBox = GetTemplateChild("TabListBox") as ListBox;
            if (_tabListBox != null)
            {
                _tabListBox.ItemsSource = TabListBoxSource;
                _tabListBox.SelectionChanged += _tabListBox_SelectionChanged;
            }
            if (_searchText != null)
            {
                _searchText.Search -= _searchText_Search;
            }
            _searchText = GetTemplateChild("searchText") as WatermarkTextBox;
            if (_searchText != null)
            {
                _searchText.Search += _searchText_Search;
            }
            // The ScrollViewer is resolved on the next layout pass rather than here. The handler
            // removes itself, so it runs once for each time the template is applied.
            LayoutUpdated += ResolveScrollViewerOnLayoutUpdated;
        }
        /// <summary>
        /// 设定按钮和事件
        /// </summary>
        /// <param name="button"></param>
        /// <param name="handler"></param>
        private void AddButton(string BtnName,ref Button button, RoutedEventHandler handler)
        {
            // The ref parameter lets this method replace the caller's field after the old button's
            // handler is detached.
            if (button != null)
            {
                button.Click -= handler;
            }
            button = GetTemplateChild(BtnName) as Button;
            if (button != null)
            {
                button.Click += handler;
            }
        }
        /// <summary>
        /// 选中项改变
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // The scroll is queued rather than done now, because the new selection's container may
            // not yet be laid out.
            BringSelectedItemIntoView();
        }
        /// <summary>
        /// 判断项是否为自身容器
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return base.IsItemItsOwnContainerOverride(item);
        }
        /// <summary>
        /// 搜索框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _searchText_Search(object sender, RoutedEventArgs e)
        {
            // Items are walked from last to first, so the list shows the newest tab at the top.
            // The match is case-insensitive by lowering both strings, and an empty search text
            // matches every tab.
            TabListBoxSource.Clear();
            for (int i = this.Items.Count - 1; i > -1; --i)
            {
                HTabItem item = this.Items[i] as HTabItem;
                if (item != null)
                {
                    string itemHeadName = item.Header?.ToString() ?? "";
                    if (itemHeadName.ToLower().Contains(_searchText.Text.ToLower()))
                    {
                        TabListBoxSource.Add(new ListBoxHeaderItem()
                        { 
                            TaskId= item.Id, 
                            HeaderName = itemHeadName
                        });
                    }
                }
            }
            // Highlighting the current tab also fires the list box SelectionChanged handler, which
            // just reselects the same tab.
            HTabItem check = this.SelectedItem as HTabItem;
            if (check != null)
            {
                ListBoxHeaderItem item = TabListBoxSource.FirstOrDefault(T => T.TaskId == check.Id);
                if (item != null)
                {
                    _tabListBox.SelectedIndex = TabListBoxSource.IndexOf(item);
                }
            }
        }
        /// <summary>
        /// items改变
        /// </summary>
        /// <param name="e"></param>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Only the first new item is handled and appended at the end of the list. This differs
            // from the reversed order used when the list is rebuilt.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                HTabItem item = GetDropDownItem(e.NewItems[0]);
                if (item != null)
                {
                    TabListBoxSource.Add(new ListBoxHeaderItem()
                    {
                        TaskId = item.Id,
                        HeaderName = item.Header?.ToString()
                    });
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // The index check keeps an out-of-range index from being used. A removed HTabItem
                // is found by Id, since list order need not match tab order. For other items the
                // entry at the same index is removed.
                if (TabListBoxSource.Count > e.OldStartingIndex)
                {
                    if(e.OldItems[0]is HTabItem item)
                    {
                        ListBoxHeaderItem headerItem = TabListBoxSource.FirstOrDefault(T => T.TaskId == item.Id);
                        if(headerItem != null)
                        {
                            TabListBoxSource.Remove(headerItem);
                        }
                    }
                    else
                    {
                        TabListBoxSource.RemoveAt(e.OldStartingIndex);
                    }
                }
            }
        }
        /// <summary>
        /// 获取TabItem
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        internal HTabItem GetDropDownItem(object item)
        {
            // Items that are DependencyObjects are mapped to their generated container, giving
            // null until a container exists. Other items are returned as HTabItem, or null.
            if (item is DependencyObject)
            {
                HTabItem container = this.ItemContainerGenerator.ContainerFromItem(item) as HTabItem;
                if (container == null)
                {
                    return null;
                }
                return container;
            }
            return item as HTabItem;
        }
        /// <summary>
        /// 搜索列表选中项改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _tabListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxHeaderItem checkItem = _tabListBox.SelectedItem as ListBoxHeaderItem;
            if (checkItem != null)
            {
                // A linear search by Id that selects the first tab that matches. Setting
                // IsSelected leads to OnSelectionChanged, which scrolls that tab into view.
                for (int i = 0; i < this.Items.Count; i++)
                {
                    HTabItem item = this.Items[i] as HTabItem;
                    if (item != null)
                    {
                        if (item.Id == checkItem.TaskId)
                        {
                            item.IsSelected = true;
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 下拉按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _dropDownButton_Click(object sender, RoutedEventArgs e)
        {
            if (_dropDownPopup != null)
            {
                // The list is rebuilt from Items each time the popup opens, newest tab first, so
                // entries changed while it was closed are not shown out of date.
                TabListBoxSource.Clear();
                for (int i = this.Items.Count-1; i > -1; --i)
                {
                    HTabItem item = this.Items[i] as HTabItem;
                    if (item != null)
                    {
                        TabListBoxSource.Add(new ListBoxHeaderItem()
                        {
                            TaskId = item.Id,
                            HeaderName = item.Header?.ToString()
                        });
                    }
                }
                HTabItem check = this.SelectedItem as HTabItem;
                if (check != null)
                {
                    ListBoxHeaderItem item = TabListBoxSource.FirstOrDefault(T => T.TaskId == check.Id);
                    if (item != null)
                    {
                        _tabListBox.SelectedIndex = TabListBoxSource.IndexOf(item);
                    }
                }
                _dropDownPopup.IsOpen = true;
            }
        }
        /// <summary>
        /// 添加按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _addTabButton_Click(object sender, RoutedEventArgs e)
        {
            AddSurveyArchiveCommand?.Execute(null);
        }
        /// <summary>
        /// 解析滚动条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResolveScrollViewerOnLayoutUpdated(object sender, EventArgs e)
        {
            // Detaching before anything else makes this a one-shot handler.
            LayoutUpdated -= ResolveScrollViewerOnLayoutUpdated;
            if (_scrollViewer != null)
            {
                _scrollViewer.SizeChanged -= ScrollViewer_SizeChanged;
            }
            _scrollViewer = GetTemplateChild("ScrollViewer") as ScrollViewer;
            if (_scrollViewer != null)
            {
                _scrollViewer.SizeChanged += ScrollViewer_SizeChanged;
                // Syncs the drop-down button with the scrollbar as soon as the viewer is found,
                // without waiting for a size change.
                UpdateScrollButtonsState();
            }
        }
        /// <summary>
        /// 滚动条改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            BringSelectedItemIntoView();
            UpdateScrollButtonsState();
        }
        /// <summary>
        /// 更新滚动按钮状态
        /// </summary>
        private void UpdateScrollButtonsState()
        {
            // The drop-down button is visible only while the header strip overflows and the scroll
            // viewer shows its horizontal scrollbar.
            _dropDownButton.Visibility = _scrollViewer.ComputedHorizontalScrollBarVisibility;
        }
        /// <summary>
        /// 滚动到视图
        /// </summary>
        /// <param name="item"></param>
        public void ScrollIntoView(object item)
        {
            // Does nothing if the item is not among Items, if no ScrollViewer has been resolved
            // yet, or if its container has not been generated.
            int containerIndex = this.Items.IndexOf(item);
            if (containerIndex != -1 && _scrollViewer != null)
            {
                FrameworkElement container = this.ItemContainerGenerator.ContainerFromIndex(containerIndex) as FrameworkElement;
                if (container != null)
                {
                    ViewportRelation currentRelativePosition = CalculateContainerHorizontalVisibility(container);
                    if (currentRelativePosition != ViewportRelation.InView)
                    {
                        BringContainerIntoView(container, currentRelativePosition);
                    }
                }
            }
        }
        /// <summary>
        /// 将容器滚动到视图内
        /// </summary>
        /// <param name="container"></param>
        /// <param name="currentRelativePosition"></param>
        private void BringContainerIntoView(FrameworkElement container, ViewportRelation currentRelativePosition)
        {
            if (_headerPanel != null)
            {
                double locationLeft = 0, locationRight = 0;
                try
                {
                    // The tab's left edge is found in header-panel coordinates. If the transform
                    // throws ArgumentException, it stays 0.
                    GeneralTransform containerTransform = container.TransformToVisual(_headerPanel);
                    Point point = default(Point);
                    point = containerTransform.Transform(point);
                    locationLeft = point.X;
                }
                catch (ArgumentException _)
                {
                }
                locationRight = locationLeft + container.ActualWidth;
                double scrollAmount = 0;
                // Example: a tab at 50 with offset 120 lies before the viewport, so the amount is
                // 50 − 120 = −70 and the offset becomes 50, which puts the tab at the left edge. A
                // tab spanning 400 to 500, with offset 0 and viewport 300, gives 500 − 0 − 300 =
                // 200. The header-panel margins are added in both cases.
                if (currentRelativePosition == ViewportRelation.BeforeViewport)
                {
                    scrollAmount = locationLeft - _scrollViewer.HorizontalOffset + _headerPanel.Margin.Left + _headerPanel.Margin.Right;
                }
                else
                {
                    scrollAmount = locationRight - _scrollViewer.HorizontalOffset - _scrollViewer.ViewportWidth + _headerPanel.Margin.Left + _headerPanel.Margin.Right;
                }
                AdjustScrollBarOffset(scrollAmount);
            }
        }
        /// <summary>
        /// 调整滚动条偏移量
        /// </summary>
        /// <param name="adjustment"></param>
        private void AdjustScrollBarOffset(double adjustment)
        {
            // A forward scroll is capped at the remaining scrollable width and a backward scroll
            // at the current offset, so the target offset stays between 0 and the end of the
            // panel.
            if (adjustment > 0.0)
            {
                adjustment = CoerceScrollForward(adjustment);
            }
            if (adjustment < 0.0)
            {
                adjustment = 0.0 - CoerceScrollBack(0.0 - adjustment);
            }
            _scrollViewer.ScrollToHorizontalOffset(adjustment + _scrollViewer.HorizontalOffset);
            // The button state is refreshed at ApplicationIdle, after the scroll has been laid out
            // and the computed scrollbar visibility reflects it.
            base.Dispatcher.BeginInvoke(new Action(delegate
            {
                 UpdateScrollButtonsState();
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }
        /// <summary>
        /// 强制前进滚动
        /// </summary>
        /// <param name="desiredScroll"></param>
        /// <returns></returns>
        private double CoerceScrollForward(double desiredScroll)
        {
            if (_scrollViewer != null && _headerPanel != null)
            {
                // Remaining forward room is panel width plus margins, minus offset and viewport.
                // Example: 600 − 0 − 300 = 300, so a request of 200 is kept, one of 400 becomes
                // 300, and a negative room gives 0.
                return Math.Max(Math.Min(_headerPanel.ActualWidth + _headerPanel.Margin.Left + _headerPanel.Margin.Right - _scrollViewer.HorizontalOffset - _scrollViewer.ViewportWidth, desiredScroll), 0.0);
            }
            return desiredScroll;
        }
        /// <summary>
        /// 强制向后滚动
        /// </summary>
        /// <param name="desiredScroll"></param>
        /// <returns></returns>
        private double CoerceScrollBack(double desiredScroll)
        {
            if (_scrollViewer != null)
            {
                // Example: offset 120 and a request of 70 gives 70; a request of 200 gives 120,
                // which stops at the start.
                return Math.Max(0.0, Math.Min(_scrollViewer.HorizontalOffset, desiredScroll));
            }
            return desiredScroll;
        }
        /// <summary>
        /// 计算容器在可视范围关系
        /// </summary>
        /// <param name="container"></param>
        /// <returns></returns>
        private ViewportRelation CalculateContainerHorizontalVisibility(FrameworkElement container)
        {
            // With no horizontal scrollbar, every tab already fits, so no scrolling is needed.
            if (_scrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed)
            {
                return ViewportRelation.InView;
            }
            if (_headerPanel != null)
            {
                double locationLeft = 0;
                try
                {
                    GeneralTransform containerTransform = container.TransformToVisual(_headerPanel);
                    Point point = default(Point);
                    point = containerTransform.Transform(point);
                    locationLeft = point.X;
                }
                catch (ArgumentException _)
                {
                }
                double locationRight = locationLeft + container.ActualWidth;
                // A tab partly cut off on the left counts as before the viewport. The left check
                // is tested first, so a tab wider than the viewport is reported as before it.
                if (locationLeft - _scrollViewer.HorizontalOffset < 0)
                {
                    return ViewportRelation.BeforeViewport;
                }
                if (locationRight - _scrollViewer.HorizontalOffset > _scrollViewer.ViewportWidth)
                {
                    return ViewportRelation.AfterViewport;
                }
            }
            return ViewportRelation.InView;
        }
        /// <summary>
        /// 将选中项带到视图内
        /// </summary>
        internal void BringSelectedItemIntoView()
        {
            Action bringIntoView = new Action(delegate
            {
                ScrollIntoView(base.SelectedItem);
            });
            // Nothing is queued when no tab is selected. The inner post at Loaded priority runs
            // after pending layout, so the container exists and has its width when ScrollIntoView
            // measures it.
            if (base.SelectedIndex != -1)
            {
                base.Dispatcher.BeginInvoke(new Action(delegate
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, bringIntoView);
                }));
            }
        }
    }

    /// <summary>
    /// 列表框头信息
    /// </summary>
    public class ListBoxHeaderItem
    {
        /// <summary>
        /// 关联项ID
        /// </summary>
        public string TaskId { get; set; }
        /// <summary>
        /// Head名
        /// </summary>
        public string HeaderName { get; set; }
    }
}
