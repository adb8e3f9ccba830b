using System.Windows;
using System.Windows.Input;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// The window a model was opened in, and the commands run when it is confirmed or closed.
    /// </summary>
    public class WindowModelBase
    {
        public string Header { get; set; }

        public ICommand ConfirmCommand { get; set; }

        public ICommand ClosedCommand { get; set; }

        public bool IsResize { get; set; }

        public bool IsShowDialog { get; set; }

        // Held as object, so that a model never shown in a window closes without loading WPF.
        private object _current;

        public Window Current
        {
            get { return (Window)_current; }
            set { _current = value; }
        }

        /// <summary>
        /// Closes the window the model was opened in; nothing when it has none.
        /// </summary>
        public void Close()
        {
            if (_current != null)
            {
                CloseCurrent();
            }
        }

        private void CloseCurrent()
        {
            IsClosing = true;
            Current.Close();
        }

        /// <summary>
        /// Close was asked for (the window's own close button is refused while the model disallows it).
        /// </summary>
        public bool IsClosing { get; private set; }
    }
}
