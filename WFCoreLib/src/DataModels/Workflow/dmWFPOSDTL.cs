/*
 * Holds one detail line of a document: LNCNT as text, LNNUM as a double, ITEMNO, ITEMDESC and
 * ORDERUNIT as text, OQORDERED, UNITCOST and EXTENDED as decimals, and GLACEXPENS as text. Each
 * setter raises PropertyChanged with the upper-case property name on every assignment.
 * brivoNorFormData keeps a collection of these in POSDET.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class dmWFPOSDTL : INotifyPropertyChanged
    {
        /// <summary>
        /// LNCNT is a string while LNNUM is a double; nothing here converts between them or keeps
        /// them consistent.
        /// </summary>
        private string _lncnt;
        /// <summary>
        /// A double, so it can hold a fractional value such as 1.5, and equality tests on computed
        /// values may miss by rounding.
        /// </summary>
        private double _lnnum;
        private string _itemno;
        private string _itemdesc;
        private string _orderUnit;
        /// <summary>
        /// The quantity and amounts are decimal, so base-ten values such as 0.10 are held exactly.
        /// </summary>
        private decimal _oqordered;
        private decimal _unitcost;
        /// <summary>
        /// EXTENDED is stored, not computed. With OQORDERED 3 and UNITCOST 2.50 it reads 7.50 only
        /// if the caller sets it, and changing either input leaves it as it was.
        /// </summary>
        private decimal _extended;
        private string _glacexpens;

        public string LNCNT
        {
            get
            {
                return _lncnt;
            }
            set
            {
                _lncnt = value;
                NotifyPropertyChanged("LNCNT");
            }
        }
        public double LNNUM
        {
            get
            {
                return _lnnum;
            }
            set
            {
                _lnnum = value;
                NotifyPropertyChanged("LNNUM");
            }
        }
        public string ITEMNO
        {
            get
            {
                return _itemno;
            }
            set
            {
                _itemno = value;
                NotifyPropertyChanged("ITEMNO");
            }
        }

        public string ITEMDESC
        {
            get
            {
                return _itemdesc;
            }
            set
            {
                _itemdesc = value;
                NotifyPropertyChanged("ITEMDESC");
            }                
        }
        public string ORDERUNIT
        {
            get
            {
                return _orderUnit;
            }
            set
            {
                _orderUnit = value;
                NotifyPropertyChanged("ORDERUNIT");
            }
        }
        public decimal OQORDERED
        {
            get
            {
                return _oqordered;
            }
            set
            {
                _oqordered = value;
                NotifyPropertyChanged("OQORDERED");
            }
        }
        public decimal UNITCOST
        {
            get
            {
                return _unitcost;
            }
            set
            {
                _unitcost = value;
                NotifyPropertyChanged("UNITCOST");
            }
        }

        public decimal EXTENDED
        {
            get
            {
                return _extended;
            }
            set
            {
                _extended = value;
                NotifyPropertyChanged("EXTENDED");
            }
        }

        public string GLACEXPENS
        {
            get
            {
                return _glacexpens;
            }
            set
            {
                _glacexpens = value;
                NotifyPropertyChanged("GLACEXPENS");
            }
        }





        #region Binding Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised on every assignment, even of an unchanged value.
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
