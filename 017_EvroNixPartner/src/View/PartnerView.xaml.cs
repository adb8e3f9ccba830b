using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EvroNix.Partner.Model;

namespace EvroNix.Partner.View
{
    /// <summary>
    /// PartnerView.xaml 的交互逻辑
    /// </summary>
    public partial class PartnerView : UserControl
    {
        public PartnerView()
        {
            InitializeComponent();
            rbMyPartner.IsChecked = true;
            PartnerViewModel partnerviewmodel = this.DataContext as PartnerViewModel;
            if (partnerviewmodel != null)
                partnerviewmodel.LoadFriends();
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 分组改名：显示编辑框，失去焦点时经 EditGroupNameCommand 保存
        /// </summary>
        private void MenuReName_Click(object sender, RoutedEventArgs e)
        {
            var groupitem = (sender as MenuItem)?.DataContext as PartnerGroupModel;
            if (groupitem != null)
            {
                groupitem.IsEdit = true;
            }
        }

        private void MenuAddGroup_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as PartnerViewModel)?.AddGroupCommand.Execute(null);
        }

        /// <summary>
        /// Covers boxes created while their group is already in edit mode.
        /// </summary>
        private void Edit_Loaded(object sender, RoutedEventArgs e)
        {
            var edit = sender as TextBox;
            if (edit != null && edit.DataContext != null)
            {
                var groupitem = edit.DataContext as PartnerGroupModel;
                if (groupitem != null && groupitem.IsEdit)
                {
                    edit.Focus();
                    edit.SelectAll();
                }
            }
        }

        /// <summary>
        /// Commits a rename only while the group is in edit mode; plain focus changes outside
        /// editing do nothing.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var edit = sender as TextBox;
            if (edit != null && edit.DataContext != null)
            {
                PartnerViewModel partnerviewmodel = this.DataContext as PartnerViewModel;
                if (partnerviewmodel != null)
                {
                    var groupitem = edit.DataContext as PartnerGroupModel;
                    if (groupitem != null && groupitem.IsEdit && partnerviewmodel != null)
                    {
                        partnerviewmodel.EditGroupNameCommand.Execute(groupitem);
                    }
                }
            }
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                ScrollViewer_PreviewMouseWheel(scrollViewer, e);
            }
        }

        /// <summary>
        /// Re-raises the wheel as a plain MouseWheel on the ScrollViewer and marks the preview
        /// handled, so the outer panel scrolls instead of the inner list.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A new args object is built because the original is marked handled below and cannot
            // be raised again as a different event.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = e.Source;
            ((ScrollViewer)sender).RaiseEvent(eventArg);
            e.Handled = true;
        }

        /// <summary>
        /// Loaded fires only once per box, so this catches the box in the selected template
        /// becoming visible when IsEdit turns true later.
        /// </summary>
        private void txtReName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var edit = sender as TextBox;
            if (edit != null && edit.DataContext != null)
            {
                var groupitem = edit.DataContext as PartnerGroupModel;
                if (groupitem != null && groupitem.IsEdit)
                {
                    edit.Focus();
                    edit.SelectAll();
                }
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listbox = sender as ListBox;
            if (listbox != null)
            {
                // A selected group also checks the group radio; index -1 means the selection was
                // cleared, so the list falls back to all partners.
                if (listbox.SelectedIndex >= 0)
                {
                    rb.IsChecked = true;
                }
                else
                {
                    partnerListView.GroupName = "全部伙伴";
                    partnerListView.IsAllPartner = true;
                }
                var groupitem = listbox.SelectedItem as PartnerGroupModel;
                if (groupitem != null)
                {
                    partnerListView.GroupName = groupitem.GroupName;
                    partnerListView.IsAllPartner = false;
                    PartnerViewModel partnerviewmodel = this.DataContext as PartnerViewModel;
                    if (partnerviewmodel != null)
                    {
                        partnerviewmodel.SelectedGroupId = groupitem.ID;
                        // The filter is cleared so text typed for the previous group does not
                        // carry over.
                        partnerListView.txtFilter.Text = "";
                        partnerviewmodel.LoadFriends();
                    }

                }
            }
        }

        private void ToggleButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var toggle = e.Source as ToggleButton;
            if (toggle != null)
            {
                // Clicking a checked toggle while a group is selected drops the group and returns
                // to the full partner list.
                if (toggle.IsChecked == true && lboPartners.SelectedIndex >= 0)
                {
                    lboPartners.SelectedIndex = -1;
                    rbMyPartner.IsChecked = true;
                    PartnerViewModel partnerviewmodel = this.DataContext as PartnerViewModel;
                    if (partnerviewmodel != null)
                    {
                        partnerviewmodel.SelectedGroupId = null;
                        partnerListView.txtFilter.Text = "";
                        partnerviewmodel.LoadFriends();
                    }
                }
                toggle.IsChecked = !toggle.IsChecked;
            }
            e.Handled = true;
        }

        /// <summary>
        /// 鼠标放到菜单项上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PartnerVerify_MouseEnter(object sender, MouseEventArgs e)
        {
            PartnerViewModel partnerviewmodel = this.DataContext as PartnerViewModel;
            if (partnerviewmodel != null)
            {
                //设置未读为已读
                partnerviewmodel.SetUnread(false);
            }
        }

        private void rbNewPartner_Click(object sender, RoutedEventArgs e)
        {
            PartnerViewModel partnerviewmodel = this.DataContext as PartnerViewModel;
            if (partnerviewmodel != null)
            {
                // Opening new partner requests marks the pending verification messages as read.
                partnerviewmodel.SetUnread(false);
            }
        }

        private void rbMyPartner_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var toggle = sender as RadioButton;
            if (toggle != null)
            {
                partnerListView.txtFilter.Text = "";
                var viewmodel = this.DataContext as PartnerViewModel;
                if (viewmodel != null)
                {
                    // Checked by hand in the preview handler so the reload also runs when this
                    // radio is already checked.
                    toggle.IsChecked = true;
                    viewmodel.LoadFriends();
                }
            }
        }

        private void rb_Unchecked(object sender, RoutedEventArgs e)
        {
            // Setting -1 raises SelectionChanged, which switches the list back to all partners.
            lboPartners.SelectedIndex = -1;
            partnerListView.txtFilter.Text = "";
            var viewModel = this.DataContext as PartnerViewModel;
            if(viewModel != null)
            {
                viewModel.SelectedGroupId = null;
            }
        }
    }
}
