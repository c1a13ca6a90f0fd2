/*
 * Represents a form instance: its identity, name and description, its active and valid flags, its
 * collection of blocks, and the document, process, ProID and user values it belongs to, on top of
 * what brivoNorBaseAudit supplies. Each setter compares the new value with the stored one and
 * returns early when they match. Otherwise it stores the value and raises PropertyChanged named
 * after the property, so bindings refresh only on real changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WFCoreLib.DataModels.Generic
{
    public class BrivoNorFormObject : brivoNorBaseAudit, INotifyPropertyChanged
    {
        private int _formId;
        private string _formName;
        private string _formDesc;
        private bool? _inActive;
        private bool _isValid;
        private ObservableCollection<brivoNorBlockObject> _blocks;
        private int _documentNumber;
        /// <summary>
        /// ProcessID is short here but int on brivoNorRoutingData, so copying it from there needs an
        /// explicit cast.
        /// </summary>
        private short _processId;
        private string _proId;
        private string _userId;

        public int FormID
        {
            get { return _formId; }
            set
            {
                // Because the method returns before the assignment, setting FormID to its current
                // value (for example 0 on a fresh object) raises no event.
                if (value == _formId) return;
                _formId = value;

                OnPropertyChanged();
            }
        }

        public string FormName
        {
            get { return _formName; }
            set
            {
                // String == compares contents ordinally, so assigning an equal but distinct string
                // instance counts as no change.
                if (value == _formName) return;
                _formName = value;
                OnPropertyChanged();
            }
        }

        public string FormDesc
        {
            get { return _formDesc; }
            set
            {
                if (value == _formDesc) return;
                _formDesc = value;
                OnPropertyChanged();
            }
        }

        public bool? InActive
        {
            get
            {
                return _inActive;
            }
            set
            {
                // Nullable Equals copes with null on both sides without throwing. A null value
                // against a null _inActive gives true and no event, while null against false gives
                // false, so the change is stored and notified.
                if (value.Equals(_inActive)) return;
                _inActive = value;
                OnPropertyChanged();
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                if (value.Equals(_isValid)) return;
                _isValid = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<brivoNorBlockObject> Blocks
        {
            get
            {
                return _blocks;
            }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check. A
                // new collection with the same items still raises the event. Adding or removing
                // items in the current collection raises only that collection's CollectionChanged,
                // not PropertyChanged here.
                if (Equals(value, _blocks)) return;
                _blocks = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// DocumentNumber is an int here, while brivoNorRoutingData.DocNumber is a string.
        /// </summary>
        public int DocumentNumber
        {
            get
            {
                return _documentNumber;
            }
            set
            {
                if (value == _documentNumber) return;
                _documentNumber = value;
                OnPropertyChanged();
            }
        }

        public short ProcessID
        {
            get { return _processId; }
            set
            {
                if (value == _processId) return;
                _processId = value;
                OnPropertyChanged();
            }
        }

        public string ProID
        {
            get
            {
                return _proId;
            }
            set
            {
                if (value == _proId) return;
                _proId = value;
                OnPropertyChanged();
            }
        }

        public string UserID
        {
            get
            {
                return _userId;
            }
            set
            {
                if (value == _userId) return;
                _userId = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling setter's name, so each setter calls this with no
        /// argument and the event still reports the right property.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
