/*
 * Holds the header fields of one workflow document as bindable properties: routing and form
 * identifiers, urgency, process name, description, timing text, three label/value info pairs and a
 * collection of brivoNorActionBarList. Every setter except ActionBarList stores its value and then
 * raises PropertyChanged with its own name, even if the value is unchanged. ActionBarList assigns
 * only when the new collection differs, and it raises no event.
 */
using WFCoreLib.DataModels.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorDocumentHeaderData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Urgency and RoutingID are plain ints with no range check; a new instance reports zero
        /// until they are set.
        /// </summary>
        private int _urgency;
        public int Urgency
        {
            get { return _urgency; }
            set
            {
                _urgency = value;
                NotifyPropertyChanged("Urgency");
            }
        }
        private int _routingID;
        public int RoutingID
        {
            get { return _routingID; }
            set
            {
                _routingID = value;
                NotifyPropertyChanged("RoutingID");
            }
        }

        private string _processName;
        public string ProcessName
        {
            get { return _processName; }
            set
            {
                _processName = value;
                NotifyPropertyChanged("ProcessName");
            }
        }

        private int _formID;
        public int FormID
        {
            get { return _formID; }
            set
            {
                _formID = value;
                NotifyPropertyChanged("FormID");
            }
        }

        private string _docDesc;
        public string DocDesc
        {
            get { return _docDesc; }
            set
            {
                _docDesc = value;
                NotifyPropertyChanged("DocDesc");
            }
        }

        /// <summary>
        /// Created, Actioned and Duration are stored as text exactly as given. This class does no
        /// date or duration parsing, so their format is whatever the code that fills them supplies.
        /// </summary>
        private string _created;
        public string Created
        {
            get { return _created; }
            set
            {
                _created = value;
                NotifyPropertyChanged("Created");
            }
        }
        private string _actioned;
        public string Actioned
        {
            get { return _actioned; }
            set
            {
                _actioned = value;
                NotifyPropertyChanged("Actioned");
            }
        }
        private string _duration;
        public string Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                NotifyPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Info1 to Info3 each pair a Label with a Value. The two halves are set and announced
        /// separately, so a view sees one change per half, and nothing keeps a label and its value
        /// in step.
        /// </summary>
        private string _info1Label;
        public string Info1Label
        {
            get { return _info1Label; }
            set
            {
                _info1Label = value;
                NotifyPropertyChanged("Info1Label");
            }
        }
        private string _info1Value;
        public string Info1Value
        {
            get { return _info1Value; }
            set
            {
                _info1Value = value;
                NotifyPropertyChanged("Info1Value");
            }
        }

        private string _info2Label;
        public string Info2Label
        {
            get { return _info2Label; }
            set
            {
                _info2Label = value;
                NotifyPropertyChanged("Info2Label");
            }
        }
        private string _info2Value;
        public string Info2Value
        {
            get { return _info2Value; }
            set
            {
                _info2Value = value;
                NotifyPropertyChanged("Info2Value");
            }
        }

        private string _info3Label;
        public string Info3Label
        {
            get { return _info3Label; }
            set
            {
                _info3Label = value;
                NotifyPropertyChanged("Info3Label");
            }
        }
        private string _info3Value;
        public string Info3Value
        {
            get { return _info3Value; }
            set
            {
                _info3Value = value;
                NotifyPropertyChanged("Info3Value");
            }
        }

        private ObservableCollection<brivoNorActionBarList> _actionBarList;
        public ObservableCollection<brivoNorActionBarList> ActionBarList
        {
            get { return _actionBarList; }
            set
            {
                // Equals here is object.Equals, which is true when both are null or are the same
                // reference. Re-assigning the current collection is therefore a no-op, while a
                // different collection instance holding the same items is still assigned.
                if (Equals(value, _actionBarList))
                {
                    return;
                }
                // No PropertyChanged is raised here, so a binding on ActionBarList learns of a
                // replaced collection only when it reads the property again. Changes to items come
                // through the collection's own CollectionChanged.
                _actionBarList = value;
            }
        }

        /// <summary>
        /// Shared by all the setters above. It takes a local copy of the handler, so one removed
        /// between the null check and the call can't cause a null invocation.
        /// </summary>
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
