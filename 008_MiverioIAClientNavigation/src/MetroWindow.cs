using System.Windows;
using System.Windows.Media;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// The client's window: a Window with the title-bar and caption-button settings its windows set.
    /// </summary>
    public class MetroWindow : Window
    {
        /// <summary>
        /// Without content of its own the window shows its DataContext, the view model that
        /// NavigationService opens it for, through the DataTemplate registered for that model.
        /// </summary>
        public MetroWindow()
        {
            SetBinding(ContentProperty, new System.Windows.Data.Binding());
        }

        /// <summary>
        /// A model with AllowCloseWindow false is closed only through its Windowbase.Close.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DataContext is HViewModelBase model && !model.AllowCloseWindow && !model.Windowbase.IsClosing)
            {
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        public bool CanShowMinButton { get; set; } = true;

        public bool CanShowRestoreButton { get; set; } = true;

        public Visibility ShowTitle { get; set; } = Visibility.Visible;

        public Brush TitleBarBackground { get; set; }

        public Brush TitleBarForeground { get; set; }

        public Brush CloseButtonBackground { get; set; }

        public Brush CloseButtonForeground { get; set; }

        public Brush CloseButtonHoverBackground { get; set; }

        public Brush CloseButtonHoverForeground { get; set; }
    }
}
