/*
 * Holds one setting, TilePeriodicTaskEnabled, as a bool that raises PropertyChanged on every
 * assignment, even when the value is unchanged.
 */
using System.ComponentModel;
using System;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// No initializer, so the setting reads false until something assigns it.
        /// </summary>
        private bool _TilePeriodicTaskEnabled;
        public bool TilePeriodicTaskEnabled
        {
            get
            {
                return _TilePeriodicTaskEnabled;
            }
            set
            {
                _TilePeriodicTaskEnabled = value;
                NotifyPropertyChanged("TilePeriodicTaskEnabled");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check.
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
