/*
 * Shows a searchable, grouped partner list with a right-click menu for remark, move and delete.
 * The host supplies PartnerList, GroupName and the three commands through dependency properties.
 * Assigning PartnerList or typing in txtFilter runs Filter, which copies the matching items into a
 * fresh ShowPartnerList, swaps the group caption and rebinds lbPartners grouped on GroupBy.
 * TempGroupName keeps the caption taken at each list assignment, so clearing the search box can
 * restore it. The context menu opens only when something is selected and hands the selection to
 * whichever command is bound.
 */
using Miverio.IA.Infrastructure.Core;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EvroNix.Partner.Model;

namespace EvroNix.Partner.View
{
    /// <summary>
    /// 联系人列表
    /// </summary>
    public partial class PartnerListView : UserControl
    {
        public PartnerListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 伙伴列表
        /// </summary>
        public ObservableCollection<PartnerListItemModel> PartnerList
        {
            get { return (ObservableCollection<PartnerListItemModel>)GetValue(PartnerListProperty); }
            set { SetValue(PartnerListProperty, value); }
        }
        /// <summary>
        /// The callback runs only when a different collection is assigned; adding or removing items
        /// in the same collection does not refilter the view.
        /// </summary>
        public static readonly DependencyProperty PartnerListProperty =
            DependencyProperty.Register("PartnerList", typeof(ObservableCollection<PartnerListItemModel>), typeof(PartnerListView),
                new PropertyMetadata(new ObservableCollection<PartnerListItemModel>(), new PropertyChangedCallback(PartnerListChanged)));

        /// <summary>
        /// 伙伴列表
        /// </summary>
        public ObservableCollection<PartnerListItemModel> ShowPartnerList
        {
            get { return (ObservableCollection<PartnerListItemModel>)GetValue(ShowPartnerListProperty); }
            set { SetValue(ShowPartnerListProperty, value); }
        }
        /// <summary>
        /// Filter replaces this collection on every run instead of changing it in place, so it
        /// always holds the current filtered snapshot.
        /// </summary>
        public static readonly DependencyProperty ShowPartnerListProperty =
            DependencyProperty.Register("ShowPartnerList", typeof(ObservableCollection<PartnerListItemModel>), typeof(PartnerListView),
                new PropertyMetadata(new ObservableCollection<PartnerListItemModel>()));

        /// <summary>
        /// 分组名字
        /// </summary>
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(PartnerListView), new PropertyMetadata(""));

        /// <summary>
        /// 是否为全部伙伴
        /// </summary>
        public bool IsAllPartner
        {
            get { return (bool)GetValue(IsAllPartnerProperty); }
            set { SetValue(IsAllPartnerProperty, value); }
        }
        /// <summary>
        /// The default of true matches HintText's default of the all-partners hint, so the two
        /// agree before the callback ever runs.
        /// </summary>
        public static readonly DependencyProperty IsAllPartnerProperty =
            DependencyProperty.Register("IsAllPartner", typeof(bool), typeof(PartnerListView), new PropertyMetadata(true, new PropertyChangedCallback(IsAllPartnerChanged)));

        private static void IsAllPartnerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PartnerListView uc)
            {
                // Swaps the search box hint between searching all partners and searching only the
                // current group.
                uc.HintText = uc.IsAllPartner ? "搜索全部伙伴" : "搜索分组伙伴";
            }
        }

        /// <summary>
        /// 搜索框提示
        /// </summary>
        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register("HintText", typeof(string), typeof(PartnerListView), new PropertyMetadata("搜索全部伙伴"));

        /// <summary>
        /// 备注事件
        /// </summary>
        public ICommand RemarkCommand
        {
            get { return (ICommand)GetValue(RemarkCommandProperty); }
            set { SetValue(RemarkCommandProperty, value); }
        }
        public static readonly DependencyProperty RemarkCommandProperty =
            DependencyProperty.Register("RemarkCommand", typeof(ICommand), typeof(PartnerListView), new PropertyMetadata(null, new PropertyChangedCallback(text)));
        private static void text(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// 移动事件
        /// </summary>
        public ICommand MoveCommand
        {
            get { return (ICommand)GetValue(MoveCommandProperty); }
            set { SetValue(MoveCommandProperty, value); }
        }
        public static readonly DependencyProperty MoveCommandProperty =
            DependencyProperty.Register("MoveCommand", typeof(ICommand), typeof(PartnerListView), new PropertyMetadata(null));

        /// <summary>
        /// 删除事件
        /// </summary>
        public ICommand DeleteCommand
        {
            get { return (ICommand)GetValue(DeleteCommandProperty); }
            set { SetValue(DeleteCommandProperty, value); }
        }
        public static readonly DependencyProperty DeleteCommandProperty =
            DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(PartnerListView), new PropertyMetadata(null));





        /// <summary>
        /// 用于临时保存分组名
        /// </summary>
        private string TempGroupName { get; set; }
        /// <summary>
        /// Refilters against the newly assigned list, so a search term already typed stays applied
        /// to the new data.
        /// </summary>
        private static void PartnerListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PartnerListView uc)
            {
                // A null list returns before Filter runs, because ToList on null would throw;
                // ShowPartnerList keeps its previous contents.
                if (e.NewValue == null) return;
                // The caption is saved before Filter runs, because a non-empty keyword makes
                // Filter overwrite GroupName with the search-results caption.
                uc.TempGroupName = uc.GroupName;
                uc.Filter();
            }
        }


        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextBox_TextChanged skips filtering while PartnerList is null, for the same reason
            // as PartnerListChanged.
            if (PartnerList == null) return;
            Filter();
        }
        private void Filter()
        {
            // Lower-casing means Search always receives the keyword in lower case; for example,
            // typing "Li" passes "li".
            var keyword = txtFilter.Text.ToLower();
            // The list is copied so that List.FindAll can be used and the bound collection is only
            // read, never changed.
            var list = this.PartnerList.ToList();
            // Whitespace-only input counts as empty; for example, "  " shows the whole list under
            // the saved group name.
            if (string.IsNullOrWhiteSpace(keyword))
            {
                ShowPartnerList = new ObservableCollection<PartnerListItemModel>(list);
                GroupName = TempGroupName;
            }
            else
            {
                // With 5 partners of which 2 pass Search, ShowPartnerList holds just those 2, in
                // their original order.
                ShowPartnerList = new ObservableCollection<PartnerListItemModel>(list.FindAll(x => x.Search(keyword)));
                GroupName = "搜索结果";
            }
            //方便单个添加
            lbPartners.ItemsSource = null;
            lbPartners.ItemsSource = ShowPartnerList;
            // Each run builds a new collection, and a new collection has its own default view with
            // no grouping yet, so exactly one GroupBy description is in effect after each call.
            CollectionViewSource.GetDefaultView(lbPartners.ItemsSource).GroupDescriptions.Add(new PropertyGroupDescription("GroupBy"));
        }

        private void lbPartners_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the menu from opening when nothing is selected.
            if (lbPartners.SelectedItems == null || lbPartners.SelectedItems.Count < 1)
            {
                e.Handled = true;
                return;
            }

            // All three items are made visible again first, because an earlier multi-item
            // selection may have collapsed MenuBZ.
            MenuBZ.Visibility = Visibility.Visible;
            MenuFZ.Visibility = Visibility.Visible;
            MenuSC.Visibility = Visibility.Visible;
            // The remark item is hidden for multi-selection because MenuBZ_Click passes only
            // SelectedItem, a single partner.
            if (lbPartners.SelectedItems.Count > 1)
            {
                MenuBZ.Visibility = Visibility.Collapsed;
            }
        }

        private void MenuBZ_Click(object sender, RoutedEventArgs e)
        {
            // Passes only SelectedItem, so with several rows selected just one of them would reach
            // RemarkCommand; the ?. skips the call when no command is bound.
            RemarkCommand?.Execute(lbPartners.SelectedItem);
        }

        private void MenuFZ_Click(object sender, RoutedEventArgs e)
        {
            // Passes every selected row as a list of PartnerListItemModel; the ?. skips the call
            // when no command is bound.
            MoveCommand?.Execute(lbPartners.SelectedItems.MapToList<PartnerListItemModel>());
        }

        private void MenuSC_Click(object sender, RoutedEventArgs e)
        {
            // Passes the whole selection, not just one row, so a single delete covers every
            // highlighted partner.
            DeleteCommand?.Execute(lbPartners.SelectedItems.MapToList<PartnerListItemModel>());
        }
    }
}
