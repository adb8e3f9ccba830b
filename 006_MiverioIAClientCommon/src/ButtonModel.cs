/*
 * Holds bindable button state: text, visibility and command. Each setter stores the value and
 * calls OnPropertyChanged with the property's name only when the value differs, so assigning the
 * same value again raises no notification.
 */
using System.Windows;
using System.Windows.Input;

namespace Miverio.IA.Client.Common
{
    /// <summary>
    /// 按钮模型
    /// </summary>
    public class ButtonModel : ViewModelBase
    {
        private string _text = string.Empty;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (value != this._text)
                {
                    this._text = value;
                    OnPropertyChanged("Text");
                }
            }
        }
        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, until a value is assigned.
        /// </summary>
        private Visibility _visibility;

        public Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            set
            {
                if (value != this._visibility)
                {
                    this._visibility = value;
                    OnPropertyChanged("Visibility");
                }
            }
        }

        private ICommand _command;
        public ICommand Command
        {
            get
            {
                return _command;
            }
            set
            {
                // ICommand is an interface with no equality operator, so this compares references:
                // any new instance notifies, even one that behaves identically.
                if (value != this._command)
                {
                    this._command = value;
                    OnPropertyChanged("Command");
                }
            }
        }

    }
}
