/*
 * Holds a version-mapping result: an information message, an error message, a success flag and a
 * DeviceOSCompatibility status. A new object starts with both messages empty, Success true and
 * status Unknown, and each setter raises PropertyChanged with a literal name.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorVersionMapping : INotifyPropertyChanged
    {
        /// <summary>
        /// Initialized to "" rather than left null, so readers can call string members on either
        /// message before any assignment; a later null assignment removes that guarantee.
        /// </summary>
        private string _errorMesssage = "";

        private string _informationMessage = "";

        /// <summary>
        /// Starts true, so code that reports a failure must set Success to false explicitly;
        /// setting ErrorMessage alone leaves Success true.
        /// </summary>
        private bool _success = true;

        private DeviceOSCompatibility _compatibleStatus = DeviceOSCompatibility.Unknown;


        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public string InformationMessage
        {
            get
            {
                return _informationMessage;
            }
            set
            {
                _informationMessage = value;
                NotifyPropertyChanged("InformationMessage");
            }
        }


        public string ErrorMessage
        {
            get
            {
                return _errorMesssage;
            }
            set
            {
                _errorMesssage = value;
                NotifyPropertyChanged("ErrorMessage");
            }
        }


        public bool Success
        {
            get
            {
                return _success;
            }
            set
            {
                _success = value;
                NotifyPropertyChanged("Success");
            }
        }


        public DeviceOSCompatibility CompatibleStatus
        {
            get
            {
                return _compatibleStatus;
            }
            set
            {
                _compatibleStatus = value;
                NotifyPropertyChanged("CompatibleStatus");
            }
        }

    }
}
