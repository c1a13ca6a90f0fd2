/*
 * Holds the definition of one form block: its field and row collections, identity (block and form
 * ids, name, code, type, table), grid placement and tab order, and query references,
 * parameter-field arrays and database names grouped under select, validation and info-field
 * settings. Identity and layout setters compare with the stored value and raise PropertyChanged
 * only on a real change, through OnPropertyChanged, which takes the property name from
 * CallerMemberName. blockType, the query and validation settings, BlockNameLoc and IsValid are
 * plain stores that raise nothing, so bound views see later changes to them only when they next
 * read them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WFCoreLib.DataModels.Generic;

namespace WFCoreLib.DataModels.Generic
{
    public class brivoNorBlockObject : INotifyPropertyChanged
    {
        #region Private Variable Declarations
        /// <summary>
        /// Fields and Rows start null because neither field has an initializer, so a caller must
        /// assign collections before adding items.
        /// </summary>
        private ObservableCollection<BrivoNorFieldObject> _fields;
        private ObservableCollection<brivoNorBlockRow> _rows;
        private int _blockID;
        private int _formID;
        private string _blockName;
        private string _blockCode;
        /// <summary>
        /// An enum field, so it holds the enum's zero value until blockType is assigned;
        /// _validAction below behaves the same way.
        /// </summary>
        private BlockAttributes.BlockType _blockType;
        private string _wfTable;
        private bool _showInUI;
        private int _rowPosition;
        private int _columnPosition;
        private int _rowspan;
        private int _columnSpan;
        private int _tabIndex;
        /// <summary>
        /// Starts true, so a new block counts as valid until something sets IsValid to false.
        /// </summary>
        private bool _isValid = true;
        
        # region Block Behaviour On Load Data Members
        private string _SelectQueryRef;
        /// <summary>
        /// The array setters keep the caller's array reference, so later edits to its elements show
        /// up here without any notification.
        /// </summary>
        private string[] _selectParamFields;
        private string _selectParamValues;
        private string _selectDatabase;
        /// <summary>
        /// Nullable, giving three states: true, false, and null when nothing has set it.
        /// </summary>
        private bool? _validateBlock;
        private string _validQueryRef;
        private string[] _validParamFields;
        private string _validDatabase;
        private BlockAttributes.ValidAction _validAction;
        private string _validGroupBy;
        private string _infoFieldQueryRef;
        private string[] _infoFieldParamFields;
        private string _infoFieldDatabase;
        private string[] _infoFieldLinkFields;
        #endregion
        private string _blockNameLoc;

        #endregion

        #region Getters and Setters
        public ObservableCollection<BrivoNorFieldObject> Fields
        {
            get
            {
                return _fields;
            }
            set
            {
                // object.Equals handles null on either side and, for ObservableCollection,
                // compares references: assigning the same instance is a no-op, while a different
                // collection with identical items still raises. Adding or removing items raises
                // the collection's own CollectionChanged, not this event.
                if (object.Equals(value, _fields))
                {
                    return;
                }
                _fields = value;
                // With no argument, CallerMemberName supplies "Fields" as the property name.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The same reference-equality rule as Fields applies to replacing the row collection.
        /// </summary>
        public ObservableCollection<brivoNorBlockRow> Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                if (object.Equals(value, _rows))
                {
                    return;
                }
                _rows = value;
                OnPropertyChanged();
            }
        }

        public int BlockID
        {
            get
            {
                return _blockID;
            }
            set
            {
                // Setting BlockID to its current value, for example 5 to 5, returns here before
                // any listener is told.
                if (value == _blockID)
                {
                    return;
                }
                _blockID = value;
                OnPropertyChanged();
            }
        }

        public int FormID
        {
            get
            {
                return _formID;
            }
            set
            {
                if (value == _formID)
                {
                    return;
                }
                _formID = value;
                OnPropertyChanged();
            }
        }

        public string BlockName
        {
            get
            {
                return _blockName;
            }
            set
            {
                // String == compares text, not references, so assigning an equal string, or null
                // over null, raises nothing.
                if (value == _blockName)
                {
                    return;
                }
                _blockName = value;
                OnPropertyChanged();
            }
        }

        public string BlockCode
        {
            get
            {
                return _blockCode;
            }
            set
            {
                if (value == _blockCode)
                {
                    return;
                }
                _blockCode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Lower-case name and, unlike its neighbours, no equality check or notification: the value
        /// is simply stored.
        /// </summary>
        public BlockAttributes.BlockType blockType
        {
            get
            {
                return _blockType;
            }
            set
            {
                _blockType = value;
            }
        }
        public string WFTable
        {
            get
            {
                return _wfTable;
            }
            set
            {
                if (value == _wfTable)
                {
                    return;
                }
                _wfTable = value;
                OnPropertyChanged();
            }
        }

        public bool ShowInUI
        {
            get
            {
                return _showInUI;
            }
            set
            {
                // bool.Equals gives the same result as ==, so false to false returns early.
                if (value.Equals(_showInUI))
                {
                    return;
                }
                _showInUI = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The grid values accept any int, including zero and negatives; no range is enforced here,
        /// so the layout code that reads them must handle such values.
        /// </summary>
        public int RowPosition
        {
            get
            {
                return _rowPosition;
            }
            set
            {
                if (value == _rowPosition)
                {
                    return;
                }
                _rowPosition = value;
                OnPropertyChanged();
            }
        }

        public int ColumnPosition
        {
            get
            {
                return _columnPosition;
            }
            set
            {
                if (value == _columnPosition)
                {
                    return;
                }
                _columnPosition = value;
                OnPropertyChanged();
            }
        }

        public int RowSpan
        {
            get
            {
                return this._rowspan;
            }
            set
            {
                if (value == _rowspan)
                {
                    return;
                }
                this._rowspan = value;
                OnPropertyChanged();
            }
        }

        public int ColumnSpan
        {
            get
            {
                return this._columnSpan;
            }
            set
            {
                if (value == _columnSpan)
                {
                    return;
                }
                this._columnSpan = value;
                OnPropertyChanged();
            }
        }

        public int TabIndex
        {
            get
            {
                return this._tabIndex;
            }
            set
            {
                if (value == _tabIndex)
                {
                    return;
                }
                this._tabIndex = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// From here to IsValid the setters store the value directly, with no comparison and no
        /// PropertyChanged.
        /// </summary>
        public string SelectQueryRef
        {
            get
            {
                return this._SelectQueryRef;
            }
            set
            {
                this._SelectQueryRef = value;
            }

        }

        /// <summary>
        /// A null array is stored as given, so readers must check before indexing.
        /// </summary>
        public string[] SelectParamFields
        {
            get
            {
                return this._selectParamFields;
            }
            set
            {
                this._selectParamFields = value;
            }
        }

        public string SelectParamValues
        {
            get
            {
                return this._selectParamValues;
            }
            set
            {
                this._selectParamValues = value;                
            }
        }

        public string SelectDatabase
        {
            get
            {
                return this._selectDatabase;
            }
            set
            {
                this._selectDatabase = value;               
            }
        }

        /// <summary>
        /// Passes null through unchanged, so readers must treat null as distinct from false.
        /// </summary>
        public bool? ValidateBlock
        {
            get
            {
                return this._validateBlock;
            }
            set
            {
                this._validateBlock = value;
            }
        }

        public string ValidQueryRef
        {
            get
            {
                return this._validQueryRef;
            }
            set
            {
                this._validQueryRef = value;
            }
        }

        public string[] ValidParamFields
        {
            get
            {
                return this._validParamFields;
            }
            set
            {
                this._validParamFields = value;
            }
        }

        public string ValidDatabase
        {
            get
            {
                return this._validDatabase;
            }
            set
            {
                this._validDatabase = value;
            }
        }

        public BlockAttributes.ValidAction ValidAction
        {
            get
            {
                return this._validAction;
            }
            set
            {
                this._validAction = value;
            }
        }

        public string ValidGroupBy
        {
            get
            {
                return this._validGroupBy;
            }
            set
            {
                this._validGroupBy = value;
            }
        }
        /// <summary>
        /// The info-field group mirrors the select group with a query reference, parameter fields
        /// and a database, and adds link fields.
        /// </summary>
        public string InfoFieldQueryRef
        {
            get
            {
                return this._infoFieldQueryRef;
            }
            set
            {
                this._infoFieldQueryRef = value;
            }
            
        }

        public string[] InfoFieldParamFields
        {
            get
            {
                return this._infoFieldParamFields;
            }
            set
            {
                this._infoFieldParamFields = value;
            }
        }
        public string InfoFieldDatabase
        {
            get
            {
                return this._infoFieldDatabase;
            }
            set
            {
                this._infoFieldDatabase = value;
            }
        }

        public string[] InfoFieldLinkFields
        {
            get
            {
                return this._infoFieldLinkFields;
            }
            set
            {
                this._infoFieldLinkFields = value;
            }
        }

        public string BlockNameLoc
        {
            get
            {
                return _blockNameLoc;
            }
            set
            {
                this._blockNameLoc = value;
            }
        }

        /// <summary>
        /// Changing IsValid raises no event, so UI bound to it does not refresh on its own.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            set
            {
                this._isValid = value;
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so subclasses can add work around the notification; copying the delegate to a
        /// local first means a handler removed between the null check and the call cannot cause a
        /// null dereference.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler ev = PropertyChanged;
            if (ev != null) // Event implementations
            {
                ev(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
