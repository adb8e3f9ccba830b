using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// What navigation asks of the user and how it names an opened outside program.
    /// </summary>
    public interface INavigationBehavior
    {
        /// <summary>
        /// The default behaviour returns true only for the Yes answer.
        /// </summary>
        bool Confirm(string title, string message);

        void Alert(string message);

        string CreateToken();
    }

    public static class NavigationConfig
    {
        /// <summary>
        /// Settable, so the message boxes can be swapped out; one static instance serves every
        /// caller.
        /// </summary>
        public static INavigationBehavior NavigationBehavior { get; set; } = new MessageBoxNavigationBehavior();

        private class MessageBoxNavigationBehavior : INavigationBehavior
        {
            public bool Confirm(string title, string message) => MessageBox.Show(message, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes;

            public void Alert(string message) => MessageBox.Show(message);

            /// <summary>
            /// The "N" format gives 32 hex digits with no hyphens.
            /// </summary>
            public string CreateToken() => Guid.NewGuid().ToString("N");
        }
    }

    public static class WindowHelper
    {
        /// <summary>
        /// nCmdShow takes the Win32 SW_ show-state values.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
