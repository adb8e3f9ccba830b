/*
 * Code-behind for the main view. It keeps a home button and a tab control mutually exclusive:
 * selecting a tab lowers the home content beneath it, and clearing the tab selection brings home
 * back. Event handlers are wired in Init, which the constructor calls. On load the home button is
 * checked and a default menu command runs. Each tab selection change publishes
 * ViewShowChangedEvent with the current menu id and tab id. A ShowMask message shows or hides an
 * overlay.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using RelationshipDepict.Controls;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using EvroNix.Controls;

namespace RelationshipDepict
{
    /// <summary>
    /// MainView.xaml 的交互逻辑
    /// </summary>
    public partial class MainView : UserControl
    {
        /// <summary>
        /// The element named "Border" in homeBtn's template, looked up on the first Loaded and null
        /// before that, so every use checks for null. An opacity of 0.14 shows the home highlight
        /// and 0 hides it.
        /// </summary>
        Border homeBorder;

        public MainView()
        {
            InitializeComponent();
            Init();
        }

        private void MainView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Tab headers get whatever width the other header parts leave, less a 130-pixel
            // margin. For example, 1400 - 200 (user bar) - 60 (home button) - 80 (message bar) -
            // 130 = 930.
            homeTab.HeadMaxWidth = this.ActualWidth - userBar.ActualWidth- homeBtn.ActualWidth- messageBar.ActualWidth - 130;
        }

        private void MainView_Loaded(object sender, RoutedEventArgs e)
        {
            // Home is marked selected before the default menu command runs, so the startup state
            // begins on home.
            InitSelected();
            //默认选中
            dafaultMenu.Command?.Execute(dafaultMenu.CommandParameter);
          
            if (homeBorder == null)
            {
                // The template is applied by the time Loaded fires, which makes the named part
                // findable here.
                homeBorder = homeBtn.Template.FindName("Border", homeBtn) as Border;
            }
        }

        public void Init()
        {
            MainView mainView = this;
            base.Loaded += new RoutedEventHandler(MainView_Loaded);
            mainView.SizeChanged += new SizeChangedEventHandler(this.MainView_SizeChanged);
            MessageEventBus.Instance.Subscribe(MessageTokens.ShowMask, ShowMaskEventHandler);
        }

        private void InitSelected()
        {
            this.homeBtn.IsChecked = new bool?(true);
            // HomeContent at 10 sits above the tab control at 5, so home content covers the tabs.
            Panel.SetZIndex(this.HomeContent, 10);
            Panel.SetZIndex(this.homeTab, 5);
        }

        private void homeTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so it also bubbles up from selectors nested
            // inside tab content. Only changes raised by an HTabControl are handled.
            if (!(e.OriginalSource is HTabControl))
                return;
            // Home is first reset to selected, and the branch below undoes that when a tab is
            // selected.
            this.InitSelected();
            string menuId = string.Empty;
            if (this.homeTab.SelectedIndex >= 0)
            {
                if (this.homeBorder != null)
                {
                    this.homeBorder.Opacity = 0.0;
                }
                this.homeBtn.IsChecked = new bool?(false);
                // Dropping HomeContent to 0 lets the tab control at 5 show on top.
                Panel.SetZIndex(this.HomeContent, 0);
            }
            else
            {
                // With no tab selected, the checked HomeMenuButton's command runs again, and its
                // parameter becomes the published menu id ("" if none is checked).
                HomeMenuButton homeMenu32_Current = this.menuPanel.ChildrenOfType<HomeMenuButton>().FirstOrDefault<HomeMenuButton>(T => T.IsChecked.Value);
                homeMenu32_Current?.Command?.Execute(homeMenu32_Current.CommandParameter);
                menuId = homeMenu32_Current?.CommandParameter?.ToString() ?? "";
            }
            //处理打开情报(版本标题隐藏) 
            this.txtVerson.Visibility = Visibility.Visible;
            // Source stays null while home is shown. The version text is visible only in that
            // case.
            string selectedTabItemid = null;
            if (homeTab.SelectedItem != null)
            {
                this.txtVerson.Visibility = Visibility.Collapsed;
                selectedTabItemid = (homeTab.SelectedItem as HTabItem).Id;
            }
            MessageEventBus.Instance.Publish(MessageTokens.ViewShowChangedEvent, this, 
                new MessageEventArgs() { Argument = menuId, Source = selectedTabItemid });
        }
        private void homeBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Setting -1 raises SelectionChanged, whose else branch restores home and reruns the
            // checked menu command.
            this.homeTab.SelectedIndex = -1;
            if (this.homeBorder != null)
            {
                this.homeBorder.Opacity = 0.14;
            }
        }

        /// <summary>遮罩层</summary>
        private void ShowMaskEventHandler(object sender, MessageEventArgs args)
        {
            // A non-null Argument becomes the overlay content, and a null one hides the overlay.
            if (args?.Argument != null)
            {
                this.gridMask.Visibility = Visibility.Visible;
                this.ccMask.Content = args.Argument;
            }
            else
            {
                this.gridMask.Visibility = Visibility.Collapsed;
            }
        }

        private void gridMask_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.gridMask.Visibility = Visibility.Collapsed;
            // Clicking the overlay dismisses it and drops its content.
            this.ccMask.Content = null;
        }

        private void homeBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover highlight changes only while a tab is selected. When home is selected, its
            // highlight stays at 0.14.
            if (this.homeTab.SelectedIndex >= 0 && this.homeBorder != null)
            {
                this.homeBorder.Opacity = 0.14;
            }
        }

        private void homeBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.homeTab.SelectedIndex >= 0 && this.homeBorder != null)
            {
                this.homeBorder.Opacity = 0.0;
            }
        }
    }
}
