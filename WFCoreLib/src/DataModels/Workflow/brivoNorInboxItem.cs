/*
 * Describes one process as an inbox entry: its ProcessID, its ProcessName and three int values,
 * Low, Medium and High. Each setter stores the value and raises PropertyChanged with that
 * property's name, even for an unchanged value, so bound views refresh field by field.
 */
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorInboxItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int _processID;
        public int ProcessID
        {
            get { return _processID; }
            set
            {
                _processID = value;
                NotifyPropertyChanged("ProcessID");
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

        /// <summary>
        /// Low, Medium and High are set independently. Nothing here checks their range or relates
        /// them, so a combined figure such as 2 + 5 + 1 = 8 must be worked out by the caller.
        /// </summary>
        private int _low;
        public int Low
        {
            get { return _low; }
            set
            {
                _low = value;
                NotifyPropertyChanged("Low");
            }
        }

        private int _medium;
        public int Medium
        {
            get { return _medium; }
            set
            {
                _medium = value;
                NotifyPropertyChanged("Medium");
            }
        }

        private int _high;
        public int High
        {
            get { return _high; }
            set
            {
                _high = value;
                NotifyPropertyChanged("High");
            }
        }

        /// <summary>
        /// The local copy of the handler guards against it being removed between the null check and
        /// the call.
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
