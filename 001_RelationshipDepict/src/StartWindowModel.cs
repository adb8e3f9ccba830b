/*
 * Holds two bindable status strings, Msg and DBMsg. Each setter stores the value and then raises a
 * change notification under the property's name, so bound views refresh.
 */
using Miverio.IA.Client.Navigation;

namespace RelationshipDepict
{
    public class StartWindowModel : HViewModelBase
    {
        private string msg;
        private string dbMsg;

        public string Msg
        {
            get { return this.msg; }
            set { this.msg = value; this.RaisePropertyChanged(nameof(Msg)); }
        }

        public string DBMsg
        {
            get { return this.dbMsg; }
            set { this.dbMsg = value; this.RaisePropertyChanged(nameof(DBMsg)); }
        }

    }

}
