/*
 * View model for the progress dialog, registered against ShowProgressView. It exposes a progress
 * value, two message texts and handling/completed flags, and each of them raises a change
 * notification when set so bound controls refresh. The constructor wires ConfirmCommand to close
 * the window and sets AllowCloseWindow to false. ConfirmCommand closes the window directly through
 * Windowbase.Close.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict.View
{
    [RegisterViewModelUrl(typeof(ShowProgressView))]
    public class ShowProgressViewModel : HViewModelBase
    {
        private double progressValue;
        private string message;
        private string handingMessage;
        private bool isHandling;
        private bool isCompleted;


        /// <summary>
        /// No range is enforced; any assigned value is stored and announced as it is.
        /// </summary>
        public double ProgressValue
        {
            get => progressValue;
            set
            {
                progressValue = value;
                this.OnPropertyChanged("ProgressValue");
            }
        }

        public string Message
        {
            get => message;
            set
            {
                message = value;
                this.OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Notifies under the name "HandingMessage", so bindings must use that exact spelling.
        /// </summary>
        public string HandingMessage
        {
            get => handingMessage;
            set
            {
                handingMessage = value;
                this.OnPropertyChanged("HandingMessage");
            }
        }

        public HCommand CancelCommand { get; set; }

        public HCommand ConfirmCommand { get; set; }

        public bool IsHandling
        {
            get => isHandling;
            set
            {
                isHandling = value;
                this.OnPropertyChanged("IsHandling");
            }
        }

        public bool IsCompleted
        {
            get
            {
                return this.isCompleted;
            }
            set
            {
                this.isCompleted = value;
                this.OnPropertyChanged("IsCompleted");
            }
        }


        public ShowProgressViewModel()
        {
            ConfirmCommand = new HCommand(ConfirmCommandExecuted);
            AllowCloseWindow = false;
        }

        /// <summary>
        /// Closes unconditionally, whatever IsHandling or IsCompleted currently hold.
        /// </summary>
        private void ConfirmCommandExecuted(object obj)
        {
           Windowbase.Close();
        }


    }
}
