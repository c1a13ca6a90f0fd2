/*
 * Carries a user's credential and device registration data: a numeric user id, username, password,
 * device id, name and type, a push URL, a token, error text and a multi-installation id. Each
 * setter stores the value and raises PropertyChanged with a literal name. Only System is imported,
 * so the ComponentModel types are written with their full namespace.
 */
using System;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorUserCredentials : System.ComponentModel.INotifyPropertyChanged
    {
        private int _userID;
        /// <summary>
        /// userid is an int, unlike the string UserID on brivoNorUser and brivoNorRoutingHistory.
        /// </summary>
        public int userid
        {
            get
            {
                return _userID;
            }
            set
            {
                _userID = value;
                NotifyPropertyChanged("UserID");
            }
        }

        /// <summary>
        /// These properties use lower-case names, so bindings and any code that looks them up by
        /// name must use that exact spelling, for example username, not UserName.
        /// </summary>
        private string _username;
        public string username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
                NotifyPropertyChanged("username");
            }
        }

        private string _password;
        public string password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                NotifyPropertyChanged("password");
            }
        }

        private string _deviceid;
        public string deviceid
        {
            get
            {
                return _deviceid;
            }
            set
            {
                _deviceid = value;
                NotifyPropertyChanged("deviceid");
            }
        }

        /// <summary>
        /// Device id, name and type are three independent strings; devicetype is text, not an enum,
        /// so any value is accepted.
        /// </summary>
        private string _devicename;
        public string devicename
        {
            get
            {
                return _devicename;
            }
            set
            {
                _devicename = value;
                NotifyPropertyChanged("devicename");
            }
        }

        /// <summary>
        /// Stored as given, with no check that it is a well-formed URL.
        /// </summary>
        private string _pushUrl;
        public string pushUrl
        {
            get
            {
                return _pushUrl;
            }
            set
            {
                _pushUrl = value;
                NotifyPropertyChanged("pushUrl");
            }
        }

        private string _devicetype;
        public string devicetype
        {
            get
            {
                return _devicetype;
            }
            set
            {
                _devicetype = value;
                NotifyPropertyChanged("devicetype");
            }
        }

        private string _token;
        public string token
        {
            get
            {
                return _token;
            }
            set
            {
                _token = value;
                NotifyPropertyChanged("token");
            }
        }

        /// <summary>
        /// The error text sits on the same object as the other fields, so a caller reads it
        /// alongside them; nothing here clears it when other fields change.
        /// </summary>
        private string _error;
        public string error
        {
            get
            {
                return _error;
            }
            set
            {
                _error = value;
                NotifyPropertyChanged("error");
            }
        }

        /// <summary>
        /// Defaults to 0 until assigned.
        /// </summary>
        private short _multiInstallationID;
        public short MultiInstallationID
        {
            get
            {
                return _multiInstallationID;
            }
            set
            {
                _multiInstallationID = value;
                NotifyPropertyChanged("MultiInstallationID");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler before the null check avoids calling a delegate whose last
        /// subscriber left in between.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        
    }
}
