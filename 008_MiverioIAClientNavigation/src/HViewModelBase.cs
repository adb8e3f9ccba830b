using Miverio.IA.Client.Common;
using System;
using System.Collections.Generic;

namespace Miverio.IA.Client.Navigation
{
    /// <summary>
    /// Base of every page and window model that NavigationService builds: identity, place in the
    /// navigation tree, window settings and the life-cycle hooks the service calls.
    /// </summary>
    public class HViewModelBase : ViewModelBase
    {
        private double _height = double.NaN;
        private double _width = double.NaN;
        private HViewModelBase _currentPage;

        public string Key { get; } = Guid.NewGuid().ToString();

        public virtual string Name { get; set; }

        public HViewModelBase Parent { get; set; }

        /// <summary>
        /// Present from construction: models set its commands before a window is opened for them.
        /// </summary>
        public WindowModelBase Windowbase { get; set; } = new WindowModelBase();

        public object Context { get; private set; }

        public Uri Url { get; set; }

        /// <summary>
        /// The data handed to Navigate/OpenWindow.
        /// </summary>
        public object ExtraData { get; set; }

        public Action GotoPage { get; set; }

        public bool DisposeState { get; set; }

        /// <summary>
        /// Registered with isStatic: one instance is kept and shown again.
        /// </summary>
        public bool IsStationary { get; set; }

        public bool IsShowTitle { get; set; } = true;

        /// <summary>
        /// True once Height or Width is set; otherwise a dialog sizes itself to its content.
        /// </summary>
        public bool HasSetSize { get; private set; }

        public double Height
        {
            get { return _height; }
            set { _height = value; HasSetSize = true; RaisePropertyChanged(); }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; HasSetSize = true; RaisePropertyChanged(); }
        }

        /// <summary>
        /// The page last navigated to inside this model.
        /// </summary>
        public HViewModelBase CurrentPage
        {
            get { return _currentPage; }
            private set { _currentPage = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// Opens windows and pages relative to this model.
        /// </summary>
        public NavigationService NavigationService => new NavigationService(Key);

        /// <summary>
        /// Queues the action on the UI thread and returns at once.
        /// </summary>
        public static void BeginInvokeOnUIThread(Action action)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(action);
        }

        public void SetContext(object context)
        {
            Context = context;
        }

        public virtual void InitParm(Dictionary<string, object> param = null)
        {
        }

        public virtual void Initialized()
        {
        }

        public virtual void InitStationaryContent()
        {
        }

        public virtual void Navigate(HViewModelBase model, string frameName)
        {
            CurrentPage = model;
        }

        /// <summary>
        /// Asked before this page is left; false keeps it.
        /// </summary>
        public virtual bool Navigated(HViewModelBase model)
        {
            return true;
        }

        public virtual void Clear()
        {
            CurrentPage = null;
        }

        private bool _isBusy;

        /// <summary>
        /// A long operation is running; views show it.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; RaisePropertyChanged(); }
        }

        /// <summary>
        /// False: the window's own close button does not close it (MetroWindow), only Windowbase.Close.
        /// </summary>
        public bool AllowCloseWindow { get; set; } = true;

        // Kept as an int so that loading this class needs no WPF assembly.
        private int _resizeMode = (int)System.Windows.ResizeMode.CanResize;

        public System.Windows.ResizeMode ResizeMode
        {
            get { return (System.Windows.ResizeMode)_resizeMode; }
            set { _resizeMode = (int)value; }
        }

        /// <summary>
        /// Shows the model registered under the name as this model's current page.
        /// </summary>
        public bool NavigateTo(string name)
        {
            return NavigationService.Navigate(new Uri("vta://" + name));
        }
    }
}
