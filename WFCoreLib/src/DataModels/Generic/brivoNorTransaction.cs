/*
 * Bundles everything about one workflow transaction: its routing data, the form being edited, its
 * attachments, the next activities, the activity actions and the action bar entries. Every setter
 * except ActivityActions uses the static Equals to skip assigning the same object again, and
 * otherwise raises PropertyChanged named after the property. ActivityActions stores its value with
 * no event, so replacing that collection does not refresh bindings.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace WFCoreLib.DataModels.Generic {
    public class brivoNorTransaction : INotifyPropertyChanged {
        private brivoNorRoutingData _routingData;
        private ObservableCollection<brivoNorAttachmentList> _attachmentList;
        private BrivoNorFormObject _form;
        private ObservableCollection<brivoNorNextActivities> _nextActivities;
        private ObservableCollection<RoutingAction> _activityActions;
        private ObservableCollection<brivoNorActionBarList> _actionBarList;

        public brivoNorRoutingData RoutingData {
            get { return _routingData; }
            set {
                // brivoNorRoutingData does not override Equals, so only assigning the very same
                // instance is skipped.
                if (Equals(value, _routingData)) return;
                _routingData = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<brivoNorAttachmentList> AttachmentList {
            get { return _attachmentList; }
            set {
                // ObservableCollection compares by reference, so a fresh collection with identical
                // items still counts as a change. Edits inside the current collection raise only
                // its own CollectionChanged.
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

        public ObservableCollection<brivoNorNextActivities> NextActivities
        {
            get { return _nextActivities; }
            set {
                if (Equals(value, _nextActivities)) return;
                _nextActivities = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<RoutingAction> ActivityActions
        {
            get { return _activityActions; }
            set { _activityActions = value; }
        }

        public ObservableCollection<brivoNorActionBarList> ActionBarList
        {
            get { return _actionBarList; }
            set
            {
                if (Equals(value, _actionBarList)) return;
                _actionBarList = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the setter's name, so the event always reports the property
        /// that called it.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
