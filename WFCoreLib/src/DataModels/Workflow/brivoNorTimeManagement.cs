/*
 * Holds a time range with a reason: from and to dates, from and to times, and the reason text. All
 * five are strings, and each setter raises PropertyChanged with a literal name on every
 * assignment.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorTimeManagement : INotifyPropertyChanged
    {
        /// <summary>
        /// Values stay as text: nothing here parses them or checks their order, so a from date
        /// after the to date, or text in no date format, is stored as given.
        /// </summary>
        private string _fromDate;
        private string _toDate;
        /// <summary>
        /// Times are kept apart from dates, so code that combines them must pair FromDate with
        /// FromTime and ToDate with ToTime itself.
        /// </summary>
        private string _fromTime;
        private string _toTime;
        private string _reason;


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

        public string FromTime
        {
            get
            {
                return _fromTime;
            }
            set
            {
                _fromTime = value;
                NotifyPropertyChanged("FromTime");
            }
        }

        public string ToTime
        {
            get
            {
                return _toTime;
            }
            set
            {
                _toTime = value;
                NotifyPropertyChanged("ToTime");
            }
        }
        public string Reason
        {
            get
            {
                return _reason;
            }
            set
            {
                _reason = value;
                NotifyPropertyChanged("Reason");
            }
        }

        #region Binding Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised even when a value is reassigned unchanged.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
