/*
 * Holds one routing history entry: when it was routed, the activity (id and description), the
 * acting user (id, login name, full name, picture, device), the document action as an int with its
 * description, comments, and a flag for showing system activities. Each setter stores the value
 * and raises PropertyChanged with a literal name, without comparing to the old value, so assigning
 * the same value again still notifies. Because the names are literals, renaming a property means
 * editing its string by hand, and listeners receive whatever the string says.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorRoutingHistory : INotifyPropertyChanged
    {
        private int _uniqueid;
        public int UniqueID
        {
            get
            {
                return _uniqueid;
            }
            set
            {
                _uniqueid = value;
                NotifyPropertyChanged("UniqueID");
            }
        }
        /// <summary>
        /// A non-nullable DateTime, so an entry that has never been assigned a date reads
        /// DateTime.MinValue rather than null.
        /// </summary>
        private DateTime _routedDate;
        public DateTime RoutedDate
        {
            get
            {
                return _routedDate;
            }
            set
            {
                _routedDate = value;
                NotifyPropertyChanged("RoutedDate");
            }
        }

        private string _activityDescription;
        public string ActivityDescription
        {
            get
            {
                return _activityDescription;
            }
            set
            {
                _activityDescription = value;
                NotifyPropertyChanged("ActivityDescription");
            }
        }

        /// <summary>
        /// UserName and UserFullName are separate strings; setting one does not derive or change
        /// the other.
        /// </summary>
        private string _username;
        public string UserName
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                NotifyPropertyChanged("UserName");
            }
        }

        private string _userFullName;
        public string UserFullName
        {
            get
            {
                return _userFullName;
            }
            set
            {
                _userFullName = value;
                NotifyPropertyChanged("FullName");
            }
        }

        private string _userid;
        /// <summary>
        /// UserID is a string here, while brivoNorUserCredentials holds its user id as an int. A value
        /// moving between them needs converting.
        /// </summary>
        public string UserID
        {
            get
            {
                return _userid;
            }
            set
            {
                _userid = value;
                NotifyPropertyChanged("UserID");
            }
        }

        private string _documentActionDescription;
        public string DocumentActionDescription
        {
            get
            {
                return _documentActionDescription;
            }
            set
            {
                _documentActionDescription = value;
                NotifyPropertyChanged("DocumentActionDescription");
            }
        }

        private string _comments;
        public string Comments
        {
            get
            {
                return _comments;
            }
            set
            {
                _comments = value;
                NotifyPropertyChanged("Comments");
            }
        }

        /// <summary>
        /// Defaults to false. The flag sits on each history entry rather than on a shared object,
        /// so each entry carries its own copy.
        /// </summary>
        private bool _showsysactivities;
        public bool ShowSystemActivities
        {
            get
            {
                return _showsysactivities;
            }
            set
            {
                _showsysactivities = value;
                NotifyPropertyChanged("ShowSysActivities");
            }
        }
        /// <summary>
        /// Stored as a string whose format this class does not define; nothing here loads or checks
        /// it.
        /// </summary>
        private string _userPicture;
        public string UserPicture
        {
            get
            {
                return _userPicture;
            }
            set
            {
                _userPicture = value;
                NotifyPropertyChanged("UserPicture");
            }
        }
        private string _userDevice;
        public string UserDevice
        {
            get
            {
                return _userDevice;
            }
            set
            {
                _userDevice = value;
                NotifyPropertyChanged("UserDevice");
            }
        }
        /// <summary>
        /// An int code beside DocumentActionDescription; nothing here keeps the code and its
        /// description consistent, so callers set both.
        /// </summary>
        private int _documentAction;
        public int DocumentAction
        {
            get
            {
                return _documentAction;
            }
            set
            {
                _documentAction = value;
                NotifyPropertyChanged("DocumentAction");
            }
        }
        /// <summary>
        /// ActivityID pairs with ActivityDescription the same way: the two are set independently.
        /// </summary>
        private int _activityID;
        public int ActivityID
        {
            get
            {
                return _activityID;
            }
            set
            {
                _activityID = value;
                NotifyPropertyChanged("ActivityID");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Private, so only this class's setters raise the event; the handler is copied to a local
        /// so an unsubscribe between the check and the call cannot leave it null.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }        
    }
}
