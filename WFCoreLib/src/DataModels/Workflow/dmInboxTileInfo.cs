/*
 * Pairs a ProcessName with an int ProcessItemCount for display. Each setter stores its value and
 * raises PropertyChanged with its own name, so a bound view refreshes that field.
 */
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class dmInboxTileInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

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
        /// ProcessItemCount is stored as given: zero or negative values are accepted and announced
        /// without any check.
        /// </summary>
        private int _processItemCount;
        public int ProcessItemCount
        {
            get { return _processItemCount; }
            set
            {
                _processItemCount = value;
                NotifyPropertyChanged("ProcessItemCount");
            }
        }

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
