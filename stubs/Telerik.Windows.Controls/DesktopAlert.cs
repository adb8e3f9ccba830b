// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): desktop alert (toast) and its manager; the alert is shown in a plain window.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}

namespace Telerik.Windows.Controls
{
    public enum AlertScreenPosition
    {
        BottomRight
    }

    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);

    /// <summary>A toast; Click is raised on a left click, Closed when the manager closes it.</summary>
    public class RadDesktopAlert : ContentControl
    {
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(nameof(Click), RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadDesktopAlert));
        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent(nameof(Closed), RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadDesktopAlert));

        /// <summary>Milliseconds the manager keeps the alert open.</summary>
        public int ShowDuration { get; set; } = 5000;

        internal System.Windows.Threading.DispatcherTimer CloseTimer { get; set; }

        public event RadRoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        public event RadRoutedEventHandler Closed
        {
            add { AddHandler(ClosedEvent, value); }
            remove { RemoveHandler(ClosedEvent, value); }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            RaiseEvent(new RadRoutedEventArgs(ClickEvent, this));
        }

        internal void RaiseClosed()
        {
            RaiseEvent(new RadRoutedEventArgs(ClosedEvent, this));
        }
    }

    /// <summary>Shows alerts in a borderless topmost window at the bottom right of the work area.</summary>
    public class RadDesktopAlertManager
    {
        private readonly double distance;

        public RadDesktopAlertManager(AlertScreenPosition position, double distanceBetweenAlerts)
        {
            distance = distanceBetweenAlerts;
        }

        public void ShowAlert(RadDesktopAlert alert, bool useAnimation)
        {
            alert.CloseTimer?.Stop();
            alert.CloseTimer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(alert.ShowDuration) };
            alert.CloseTimer.Tick += (s, e) => CloseAlert(alert, useAnimation);
            alert.CloseTimer.Start();
            if (Window.GetWindow(alert) != null)
                return;
            var area = SystemParameters.WorkArea;
            double width = double.IsNaN(alert.Width) ? 360 : alert.Width, height = double.IsNaN(alert.Height) ? 200 : alert.Height;
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Width = width,
                Height = height,
                Left = area.Right - width - distance,
                Top = area.Bottom - height - distance,
                Content = alert
            };
            window.Show();
        }

        public void CloseAlert(RadDesktopAlert alert, bool useAnimation)
        {
            alert.CloseTimer?.Stop();
            var window = Window.GetWindow(alert);
            // Closed is raised once, for an alert that was showing: 016 closes the alert again from its Closed handler.
            if (window != null)
            {
                window.Content = null;
                window.Close();
                alert.RaiseClosed();
            }
        }
    }
}
