/*
 * Holds the snapshot that the auth controls read: permission entries keyed by AuthKey, plus the
 * active batch. AuthBatchViewModel raises property changes, so a binding to its BatchId, like the
 * one AuthButton makes, sees when the batch changes.
 */
using Miverio.IA.Client.Common;
using System.Collections.Generic;

namespace Miverio.IA.Client.Auth
{
    public class FuncAuthViewModel
    {
        public AuthBatchViewModel BatchModel { get; set; }
        /// <summary>
        /// AuthButton takes the first entry of a list as the role holder through its Self value.
        /// </summary>
        public Dictionary<string, List<ClientAuthModel>> authDic = new();
        /// <summary>
        /// When true, the menu controls return without reading entries.
        /// </summary>
        public bool IsEmpty = false;
    }

    public class AuthBatchViewModel : ViewModelBase
    {
        private string _MasterId;
        private string _BatchId;

        public string MasterId
        {
            get { return _MasterId; }
            set
            {
                _MasterId = value;
                OnPropertyChanged("MasterId");
            }
        }
        public string BatchId
        {
            get { return _BatchId; }
            set
            {
                _BatchId = value;
                OnPropertyChanged("BatchId");
            }
        }
    }
}
