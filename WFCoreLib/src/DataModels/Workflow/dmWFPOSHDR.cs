/*
 * Holds a document header: DOCNO, REQDATE, VDCODE, VDNAME and CURRENCY as strings and FCAMOUNT as
 * a decimal. Each setter raises PropertyChanged with the upper-case property name on every
 * assignment. brivoNorFormData keeps a collection of these in POSHDR.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic; // List<> class

namespace WFCoreLib.DataModels.Workflow
{
    public class dmWFPOSHDR : INotifyPropertyChanged
    {
        private string _docNo;
        /// <summary>
        /// REQDATE is text: no date parsing or format check happens here, so any string, including
        /// one in no date format, is stored.
        /// </summary>
        private string _reqdate;
        private string _vdcode;
        private string _vdname;
        /// <summary>
        /// CURRENCY and FCAMOUNT are independent; nothing here links the amount to the currency
        /// text or converts it.
        /// </summary>
        private string _currency;
        /// <summary>
        /// Decimal keeps base-ten amounts exact, so 0.10 + 0.20 gives exactly 0.30.
        /// </summary>
        private decimal _fcamount;

        public string DOCNO
        {
            get
            {
                return _docNo;
            }
            set
            {
                _docNo = value;
                NotifyPropertyChanged("DOCNO");
            }
        }
        public string REQDATE
        {
            get
            {
                return _reqdate;
            }
            set
            {
                _reqdate = value;
                NotifyPropertyChanged("REQDATE");
            }
        }
        public string VDCODE
        {
            get
            {
                return _vdcode;
            }
            set
            {
                _vdcode = value;
                NotifyPropertyChanged("VDCODE");
            }
        }
        public string VDNAME
        {
            get
            {
                return _vdname;
            }
            set
            {
                _vdname = value;
                NotifyPropertyChanged("VDNAME");
            }
        }
        public string CURRENCY
        {
            get
            {
                return _currency;
            }
            set
            {
                _currency = value;
                NotifyPropertyChanged("CURRENCY");
            }
        }
        public decimal FCAMOUNT
        {
            get
            {
                return _fcamount;
            }
            set
            {
                _fcamount = value;
                NotifyPropertyChanged("FCAMOUNT");
            }
        }

        #region Binding Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler first avoids a null call if the last subscriber leaves between the
        /// check and the call.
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
