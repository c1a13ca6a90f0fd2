/*
 * Holds a user's profile: a unique id, user id, Fname, Sname and a separate FullName, picture,
 * email, department, location, extension, fax number, two phone numbers and a Facebook value.
 * Every member is a string, and each setter stores the value and raises PropertyChanged with a
 * literal name, without comparing to the old value.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorUser : INotifyPropertyChanged
    {
        private string _uniqueid;
        /// <summary>
        /// UniqueID is a string here but an int on brivoNorRoutingHistory, so it cannot be assigned
        /// across without conversion.
        /// </summary>
        public string UniqueID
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
        /// UserID and UniqueID are separate values; nothing here keeps them related.
        /// </summary>
        private string _userid;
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

        /// <summary>
        /// Fname, Sname and FullName are stored independently. After Fname and Sname are set,
        /// FullName still holds its old value (null on a new object) until it is assigned too.
        /// </summary>
        private string _fname;
        public string Fname
        {
            get
            {
                return _fname;
            }
            set
            {
                _fname = value;
                NotifyPropertyChanged("Fname");
            }
        }
        private string _sname;
        public string Sname
        {
            get
            {
                return _sname;
            }
            set
            {
                _sname = value;
                NotifyPropertyChanged("Sname");
            }
        }

        /// <summary>
        /// Picture is a string whose format is not defined here; nothing loads or checks it.
        /// </summary>
        private string _picture;
        public string Picture
        {
            get
            {
                return _picture;
            }
            set
            {
                _picture = value;
                NotifyPropertyChanged("Picture");
            }
        }

        /// <summary>
        /// Email is stored as given, with no format check.
        /// </summary>
        private string _email;
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                NotifyPropertyChanged("Email");
            }
        }

        /// <summary>
        /// Department and Location are plain text, not references to other records.
        /// </summary>
        private string _department;
        public string Department
        {
            get
            {
                return _department;
            }
            set
            {
                _department = value;
                NotifyPropertyChanged("Department");
            }
        }

        private string _location;
        public string Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
                NotifyPropertyChanged("Location");
            }
        }

        private string _extension;
        public string Extension
        {
            get
            {
                return _extension;
            }
            set
            {
                _extension = value;
                NotifyPropertyChanged("Extension");
            }
        }
        /// <summary>
        /// Fax, extension and phone values are strings, so leading zeros and a leading + survive;
        /// stored as an int, "0123" would become 123.
        /// </summary>
        private string _faxnumber;
        public string FaxNumber
        {
            get
            {
                return _faxnumber;
            }
            set
            {
                _faxnumber = value;
                NotifyPropertyChanged("FaxNumber");
            }
        }

        private string _phone1;
        public string Phone1
        {
            get
            {
                return _phone1;
            }
            set
            {
                _phone1 = value;
                NotifyPropertyChanged("Phone1");
            }
        }
        private string _phone2;
        public string Phone2
        {
            get
            {
                return _phone2;
            }
            set
            {
                _phone2 = value;
                NotifyPropertyChanged("Phone2");
            }
        }
        /// <summary>
        /// The backing field is named _facebookId, but the property and its event name are
        /// Facebook.
        /// </summary>
        private string _facebookId;
        public string Facebook
        {
            get
            {
                return _facebookId;
            }
            set
            {
                _facebookId = value;
                NotifyPropertyChanged("Facebook");
            }
        }
        private string _fullname;
        public string FullName
        {
            get
            {
                return _fullname;
            }
            set
            {
                _fullname = value;
                NotifyPropertyChanged("FullName");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber removed between
        /// the check and the call cannot cause a null dereference; the method is private, so only
        /// this class raises the event.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }                
    }
}
