/*
 * Holds one time record as read back: an ID, the user, comments, from and to dates and an Active
 * value. Every member is a string, and each setter raises PropertyChanged with a literal name on
 * every assignment.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorTimeManagementGet : INotifyPropertyChanged
    {
        /// <summary>
        /// ID is text, so sorting by it orders as text: "10" comes before "9".
        /// </summary>
        private string _id;
        /// <summary>
        /// User holds whatever text identifies the user; nothing here ties it to brivoNorUser.
        /// </summary>
        private string _user;
        private string _comments;
        private string _fromDate;
        private string _toDate;
        /// <summary>
        /// Active is a string, not a bool, so the reader decides which texts mean active; nothing
        /// here restricts the values.
        /// </summary>
        private string _active;

        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                NotifyPropertyChanged("ID");
            }
        }

        public string User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                NotifyPropertyChanged("User");
            }
        }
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
        /// FromDate and ToDate are text, as in brivoNorTimeManagement. This record has no time fields,
        /// and it uses Comments where that one uses Reason.
        /// </summary>
        public string FromDate
        {
            get
            {
                return _fromDate;
            }
            set
            {
                _fromDate = value;
                NotifyPropertyChanged("FromDate");
            }
        }
        public string ToDate
        {
            get
            {
                return _toDate;
            }
            set
            {
                _toDate = value;
                NotifyPropertyChanged("ToDate");
            }
        }
        public string Active
        {
            get
            {
                return _active;
            }
            set
            {
                _active = value;
                NotifyPropertyChanged("Active");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Private, so only the setters above raise the event; copying the handler first avoids a
        /// null call if the last subscriber leaves between the check and the call.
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
