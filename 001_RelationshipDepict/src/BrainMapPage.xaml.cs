/*
 * Code-behind for a page with a task list and a left panel, Border_Today, that can be collapsed
 * and whose width follows the main window. When the list loads, the panel starts collapsed with
 * chkShow checked, and the page starts listening to the main window's size changes. Clicking
 * chkShow animates the panel closed or open and records that the user has chosen. Each bound
 * BrainMapPageViewModel raises DataSourceChanged, which scrolls the list to the top and, until the
 * user has touched the toggle, opens the panel when there is data. Combo box selections and the
 * Enter key are passed on to the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Common;

namespace RelationshipDepict
{
    /// <summary>    /// BrainMapPage.xaml 的交互逻辑    /// </summary>
    public partial class BrainMapPage : UserControl
    {
        /// <summary>
        /// Scroll viewer named sv_Body inside the task list's template. It is looked up on the
        /// first data change and then reused.
        /// </summary>
        public ScrollViewer svBody;
        public BrainMapPage()
        {
            InitializeComponent();
            this.DataContextChanged += BrainMapPage_DataContextChanged;
        }

        private void BrainMapPage_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The view is kept while each visit of the home page brings a new view model: the
            // one it replaces is unhooked, and the new one gets the scroll reset and the panel opening.
            if (e.OldValue is BrainMapPageViewModel old)
            {
                // Unhooking the replaced view model stops its data changes from scrolling or
                // expanding this page.
                old.DataSourceChanged -= Vm_DataSourceChanged;
            }

            var vm = this.DataContext as BrainMapPageViewModel;
            if (vm != null)
            {
                vm.DataSourceChanged += Vm_DataSourceChanged;
            }
        }

        private void Vm_DataSourceChanged()
        {
            if (svBody == null)
            {
                // The scroll viewer belongs to the control template, so it can only be found once
                // the template is applied.
                svBody = (ScrollViewer)BrainMapTaskList.Template.FindName("sv_Body", BrainMapTaskList);
            }

            if (svBody != null)
            {
                svBody.ScrollToTop();
            }

            // A checked chkShow means the panel is collapsed. The page opens it here only while
            // the user has never clicked the toggle and the view model reports data.
            if (!UserHaveCheckedLeftPanelButton)
            {
                var vm = this.DataContext as BrainMapPageViewModel;
                if (vm != null && vm.HasData)
                {
                    if (chkShow.IsChecked.Value)
                    {
                        ExpLeftPanle(false);
                        chkShow.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 16% of ActualWidth with a floor of 210, for example 1000 gives 160, which is
        /// raised to 210, and 1500 gives 240. It returns 0 while the panel's width is 0, unless
        /// IsNoZero forces the computed width.
        /// </summary>
        private double GetBwidth(bool IsNoZero=false)
        {
            double w = Border_Today.Width;
            if (IsNoZero)
            {
                w = 1;
            }
            if (w != 0)
            {
                w = this.ActualWidth * 0.16;
                if (w < 210)
                {
                    w = 210;
                }
            }
            return w;
        }

        /// <summary>
        /// Because GetBwidth returns 0 for a collapsed panel, resizing the window keeps a collapsed
        /// panel closed.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                Border_Today.Width = GetBwidth();
            }
        }

        /// <summary>
        /// Set once the user clicks chkShow and never cleared here. After that, data changes no
        /// longer open the panel on their own.
        /// </summary>
        public bool UserHaveCheckedLeftPanelButton;
        private void BrainMapTaskList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var vm = this.DataContext as BrainMapPageViewModel;
                if (vm != null)
                {
                    // Enter runs the view model's open-archive command for the current task.
                    vm.OpenArchiveCommand.Execute(vm.CurrentTaskModel);
                }
            }
        }

        private void chkShow_Click(object sender, RoutedEventArgs e)
        {
            ExpLeftPanle(chkShow.IsChecked.Value);
            UserHaveCheckedLeftPanelButton = true;
            // The null check lets the method be called without event args. Marking the click
            // handled stops it from routing further.
            if (e != null)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 收起或展开左侧历史列表
        /// </summary>
        void ExpLeftPanle(bool collapse)
        {
            // True animates the width from its computed value down to 0, and false animates it
            // from 0 up to the computed value.
            if (collapse)
            {
                Storyboard storyboard = new Storyboard();
                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = GetBwidth();
                doubleAnimation.To = 0;
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                Storyboard.SetTarget(doubleAnimation, Border_Today);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Width"));
                storyboard.Children.Add(doubleAnimation);
                // FillBehavior.Stop releases the animated value when the 300 ms run ends, so the
                // local Width set right after Begin is what stays.
                storyboard.FillBehavior = FillBehavior.Stop;
                storyboard.Begin();
                Border_Today.Width = 0;
            }
            else
            {
                Storyboard storyboard = new Storyboard();
                DoubleAnimation doubleAnimation = new DoubleAnimation();
                doubleAnimation.From = 0;
                // The width is 0 while collapsed, so IsNoZero is needed to get the computed width
                // instead of 0.
                doubleAnimation.To = GetBwidth(true);
                doubleAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                Storyboard.SetTarget(doubleAnimation, Border_Today);
                Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Width"));
                storyboard.Children.Add(doubleAnimation);
                storyboard.FillBehavior = FillBehavior.Stop;
                storyboard.Begin();
                Border_Today.Width = GetBwidth(true);
            }
        }

        private void border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                Border border = sender as Border;
                if (border!=null)
                {
                    // Keeps each such border at a 276:184 aspect ratio, for example a width of 138
                    // gives a height of 92.
                    border.Height = e.NewSize.Width * 184 / 276;
                }
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            if (box!=null)
            {
                var vm = this.DataContext as BrainMapPageViewModel;
                if (vm != null)
                {
                    // The sort choice is passed as the displayed text of the selected
                    // ComboBoxItem.
                    vm.SortTypeSelected = (box.SelectedItem as ComboBoxItem).Content.ToString();
                }
            }
        }

        private void ComboBox_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            if (box != null)
            {
                var vm = this.DataContext as BrainMapPageViewModel;
                if (vm != null)
                {
                    var i = box.SelectedItem as ComboBoxItem;
                    // Tag holds the numeric screen type, converted with Convert.ToInt32, while the
                    // item's text goes to TypeSelected.
                    vm.ScreenType = Convert.ToInt32(i.Tag);
                    vm.TypeSelected = i.Content.ToString();
                }
            }
        }

        private void BrainMapTaskList_Loaded(object sender, RoutedEventArgs e)
        {
            // Checked toggle and zero width together put the panel in its collapsed state at
            // start.
            chkShow.IsChecked = true;
            Border_Today.Width = 0;
            SystemContext.MainWindow.SizeChanged += MainWindow_SizeChanged;
        }

        private void BrainMapTaskList_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focusing the list on any mouse press lets its Enter key handler receive later key
            // presses.
            Keyboard.Focus(BrainMapTaskList);
        }
    }
}
