/*
 * Base class for view models: it raises PropertyChanged for a property name, with
 * RaisePropertyChanged filling in the caller's member name, runs actions on the WPF application's
 * dispatcher thread, and provides the Dispose pattern with an empty virtual hook for subclasses.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

using System.Windows.Threading;

namespace Miverio.IA.Client.Common
{
    public class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region 属性改变后通知
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged([CallerMemberName] string property = null)
        {
            this.OnPropertyChanged(property);
        }

        public void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region Thread
        public static void InvokeOnUIThread(Action action)
        {
            Dispatcher dispatcher = Application.Current.Dispatcher;
            // On the UI thread the action runs at once; elsewhere BeginInvoke queues it and
            // returns without waiting, so callers cannot assume it has run.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
        #endregion

        #region IDispose
        public void Dispose()
        {
            this.Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion
    }
}
