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

        public Window Current { get; set; }

        public void Close()
        {
            Current?.Close();
        }
    }
}
