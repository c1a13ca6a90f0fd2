/*
 * Bundles one brivoNorInboxItem, an observable collection of brivoNorDocumentHeaderData records
 * and an int PID into one object. Each setter stores the value and raises PropertyChanged with the
 * property's name as a literal, without comparing to the old value, so reassigning the same value
 * notifies again. The backing fields are declared at the end of the class.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;


namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorOfflineDataCache : System.ComponentModel.INotifyPropertyChanged
    {
        public brivoNorInboxItem InboxItem
        {
            get { return _InboxItem; }
            set
            {
                _InboxItem = value;
                NotifyPropertyChanged("InboxItem");
            }
        }
        /// <summary>
        /// Replacing the collection raises this event; adding or removing headers inside it raises
        /// the collection's CollectionChanged instead.
        /// </summary>
        public ObservableCollection<brivoNorDocumentHeaderData> InboxItemDocHeaders
        {
            get { return _InboxItemDocHeaders; }
            set
            {
                _InboxItemDocHeaders = value;
                NotifyPropertyChanged("InboxItemDocHeaders");
            }
        }

        public int PID
        {
            get { return _PID; }
            set
            {
                _PID = value;
                NotifyPropertyChanged("PID");
            }
        }

        #region Binding Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region Private Variable Declarations
        /// <summary>
        /// The fields start as null, null and 0, since the class sets no defaults.
        /// </summary>
        private brivoNorInboxItem _InboxItem;
        private ObservableCollection<brivoNorDocumentHeaderData> _InboxItemDocHeaders;
        private int _PID;
        #endregion

        #region Public Variable Declarations
        #endregion
    }
}
