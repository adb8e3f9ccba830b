/*
 * Login screen view model with command slots for opening the main view, exiting, auto-login and
 * data loading, plus a change-notifying Version.
 */
using System;

namespace Miverio.IA.Client.Common
{
   public class LoginViewModelBase:ViewModelBase
    {
        private string _version;


       public HCommand OpenMainViewCommand { get; set; }
        public HCommand ExitAppCommand { get; set; }
        public HCommand AutoLoginCommand { get; set; }
        public HCommand InitDataCommand { get; set; }

        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                // The literal must match the property name or bound views won't refresh.
                OnPropertyChanged("Version");
            }
        }

    }
}
