/*
 * Wraps one brivoNorDocumentHeaderData as Transaction. Assigning it stores the reference and
 * raises PropertyChanged for Transaction, while edits made inside that object are announced only
 * by its own PropertyChanged event, not by this wrapper.
 */
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorDocumentHeader : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private brivoNorDocumentHeaderData _transaction;
        public brivoNorDocumentHeaderData Transaction
        {
            get
            {
                return _transaction;
            }
            set
            {
                _transaction = value;
                NotifyPropertyChanged("Transaction");
            }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
