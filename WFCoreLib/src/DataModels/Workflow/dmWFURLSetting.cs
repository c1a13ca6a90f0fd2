/*
 * Holds connection settings: a base URL, a multi-install URL and a multi-install id. Each setter
 * raises PropertyChanged with a literal name on every assignment, without comparing to the old
 * value.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class dmWFURLSetting : INotifyPropertyChanged
    {
        private string _baseurl;
        /// <summary>
        /// The two URLs are stored separately. Nothing here chooses between them or builds one from
        /// the other, and neither is checked for URL format.
        /// </summary>
        private string _multiInstallUrl;
        private short _multiInstallId;

        public string BaseUrl
        {
            get
            {
                return _baseurl;
            }
            set
            {
                _baseurl = value;
                NotifyPropertyChanged("BaseUrl");
            }
        }
        public string MultiInstallUrl
        {
            get { return _multiInstallUrl; }
            set
            {
                _multiInstallUrl = value;
                NotifyPropertyChanged("MultiInstallUrl");
            }
        }

        /// <summary>
        /// short, so the id must fit -32768 to 32767. It has the same type as MultiInstallationID
        /// on brivoNorUserCredentials.
        /// </summary>
        public short MultiInstallId
        {
            get { return _multiInstallId; }
            set
            {
                _multiInstallId = value;
                NotifyPropertyChanged("MultiInstallId");
            }
        }




        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe from another
        /// thread cannot make it null.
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
