/*
 * Mirrors brivoNorTransaction's RoutingData, AttachmentList and Form setters. Each skips an
 * assignment of the same instance and otherwise raises PropertyChanged under its own name through
 * CallerMemberName.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace WFCoreLib.DataModels.Generic {
    /// <summary>
    /// Carries routing data, form and attachments together with SaveAction, without the action
    /// lists held by brivoNorTransaction.
    /// </summary>
    public class brivoNorTransactionNew : INotifyPropertyChanged {
        private brivoNorRoutingData _routingData;
        private ObservableCollection<brivoNorAttachmentList> _attachmentList;
        private BrivoNorFormObject _form;


        public brivoNorRoutingData RoutingData {
            get { return _routingData; }
            set {
                // brivoNorRoutingData does not override Equals, so only assigning the same instance is
                // skipped.
                if (Equals(value, _routingData)) return;
                _routingData = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An auto-property, so setting it raises no PropertyChanged and accepts any int; a bound
        /// view will not see changes to it.
        /// </summary>
        public int SaveAction { get; set; }

        public ObservableCollection<brivoNorAttachmentList> AttachmentList {
            get { return _attachmentList; }
            set {
                // A reference comparison: assigning a new collection raises the event even when
                // its items match, and changes made inside the current collection are not reported
                // here.
                if (Equals(value, _attachmentList)) return;
                _attachmentList = value;
                OnPropertyChanged();
            }
        }

        public BrivoNorFormObject Form {
            get { return _form; }
            set {
                if (Equals(value, _form)) return;
                _form = value;
                OnPropertyChanged();
            }
        }



        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null) {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
