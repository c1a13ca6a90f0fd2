/*
 * Carries form data as two observable collections, header records of dmWFPOSHDR in POSHDR and
 * detail records of dmWFPOSDTL in POSDET. Replacing either collection raises PropertyChanged with
 * a literal name; item changes inside a collection are signalled by that collection's own
 * CollectionChanged.
 */
using System;
using System.ComponentModel;
using WFCoreLib.DataModels.Generic;
using System.Collections.ObjectModel; // ObservableCollection class

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorFormData : System.ComponentModel.INotifyPropertyChanged
    {
        private ObservableCollection<dmWFPOSHDR> _poshdr;
        private ObservableCollection<dmWFPOSDTL> _posdet;

        public ObservableCollection<dmWFPOSHDR> POSHDR
        {
            get
            {
                return _poshdr;
            }
            // There is no comparison, so assigning the same collection again still raises the
            // event; both collections are null until set.
            set
            {
                _poshdr = value;
                NotifyPropertyChanged("POSHDR");
            }
        }

        public ObservableCollection<dmWFPOSDTL> POSDET
        {
            get
            {
                return _posdet;
            }
            set
            {
                _posdet = value;
                NotifyPropertyChanged("POSDET");
            }
        }

        #region Binding Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;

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
