/*
 * Holds the definition of one form field as a set of independent values: its identity and position
 * (FieldID, FieldCode, FieldOrder, BlockID), the column it maps to, its data and control type,
 * display flags, validation bounds, finder and relation settings, currency conversion and a
 * calculation formula. Each property simply wraps a backing field, so nothing is validated,
 * converted or cross-checked when a value is assigned. No setter raises PropertyChanged.
 * OnPropertyChanged is the only path to the event and is left for derived classes to call. The
 * internal block field lets code in the same assembly reach the owning block object.
 */
using System.ComponentModel;

namespace WFCoreLib.DataModels.Generic
{
    public class BrivoNorFieldObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Reference to the owning block, and only code inside this assembly can assign it. No
        /// member here reads or sets it, so it is null until other code links it.
        /// </summary>
        internal brivoNorBlockObject block;

        /// <summary>
        /// Starts true, while every other bool in this class starts false, so a new field counts as
        /// valid until something marks it otherwise.
        /// </summary>
        private bool _isValid = true;

        /// <summary>
        /// The three device flags are independent auto-properties. Nothing here requires any one of
        /// them to be true or stops all three from being false.
        /// </summary>
        public bool PhoneField { get; set; }
        public bool TabletField { get; set; }
        public bool WebField { get; set; }

        /// <summary>
        /// Like every property below, the setter only copies the value into its backing field, with
        /// no equality check and no change event, so bound views are not refreshed by assignments
        /// made through these properties.
        /// </summary>
        public int FieldID
        {
            get { return _fieldID; }
            set
            {
                _fieldID = value;
            }
        }

        public string FieldCode
        {
            get { return _fieldCode; }
            set
            {
                _fieldCode = value;
            }
        }

        public int FieldOrder
        {
            get { return _fieldOrder; }
            set
            {
                _fieldOrder = value;
            }
        }

        public int BlockID
        {
            get { return _blockID; }
            set
            {
                _blockID = value;
            }
        }

        public string ColumnName
        {
            get { return _columnName; }
            set
            {
                _columnName = value;
            }
        }

        public string FieldDesc
        {
            get { return _fieldDesc; }
            set
            {
                _fieldDesc = value;
            }
        }

        public string SelectorColumn
        {
            get { return _selectorColumn; }
            set
            {
                _selectorColumn = value;
            }
        }

        /// <summary>
        /// FieldType and CtlType are not checked against each other, so any control type can be
        /// paired with any data type.
        /// </summary>
        public FieldAttributes.DataType FieldType
        {
            get { return _fieldType; }
            set
            {
                _fieldType = value;
            }
        }

        public FieldAttributes.ControlType CtlType
        {
            get { return _ctlType; }
            set
            {
                _ctlType = value;
            }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                _isReadOnly = value;
            }
        }

        public bool IsHidden
        {
            get { return _isHidden; }
            set
            {
                _isHidden = value;
            }
        }

        public bool HasTotal
        {
            get { return _hasTotal; }
            set
            {
                _hasTotal = value;
            }
        }

        public bool IsRequired
        {
            get { return _isRequired; }
            set
            {
                _isRequired = value;
            }
        }

        /// <summary>
        /// DefaultValue is a raw string, stored without checking it against FieldType, MinValue or
        /// MaxValue.
        /// </summary>
        public string DefaultValue
        {
            get { return _defaultValue; }
            set
            {
                _defaultValue = value;
            }
        }

        /// <summary>
        /// MinValue and MaxValue stay strings whatever FieldType says, so any numeric or date
        /// comparison must parse them first. Nothing checks that MinValue is not greater than
        /// MaxValue.
        /// </summary>
        public string MinValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
            }
        }

        public string MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
            }
        }

        public string FinderDataBase
        {
            get { return _finderDataBase; }
            set
            {
                _finderDataBase = value;
            }
        }

        public string FinderQueryRef
        {
            get { return _finderQueryRef; }
            set
            {
                _finderQueryRef = value;
            }
        }

        public bool Use2FieldForText
        {
            get { return _Use2FieldForText; }
            set
            {
                _Use2FieldForText = value;
            }
        }

        /// <summary>
        /// The setter stores the array reference itself, so later changes to elements of the
        /// caller's array are visible through this property, and the other way round.
        /// </summary>
        public string[] RelationParameters
        {
            get { return _relationParameters; }
            set
            {
                _relationParameters = value;
            }
        }

        public string RelationshipField
        {
            get { return _relationshipField; }
            set
            {
                _relationshipField = value;
            }
        }

        public string RelationGetValue
        {
            get { return _relationGetValue; }
            set
            {
                _relationGetValue = value;
            }
        }

        public bool ValidateFinderValue
        {
            get { return _validateFinderValue; }
            set
            {
                _validateFinderValue = value;
            }
        }

        public bool OverWriteFinderRelatedValues
        {
            get { return _overWriteFinderRelatedValues; }
            set
            {
                _overWriteFinderRelatedValues = value;
            }
        }

        public string RecordLevelSecurityFilter
        {
            get { return _recordLevelSecurityFilter; }
            set
            {
                _recordLevelSecurityFilter = value;
            }
        }

        public string FilterColumn
        {
            get { return _filterColumn; }
            set
            {
                _filterColumn = value;
            }
        }

        public bool ConvertFuncCurrency
        {
            get { return _convertFuncCurrency; }
            set
            {
                _convertFuncCurrency = value;
            }
        }

        public string CurrencyField
        {
            get { return _currencyField; }
            set
            {
                _currencyField = value;
            }
        }

        public string CalcFormula
        {
            get { return _calcFormula; }
            set
            {
                _calcFormula = value;
            }
        }

        public string FieldDescLoc
        {
            get { return _fieldDescLoc; }
            set
            {
                _fieldDescLoc = value;
            }
        }

        /// <summary>
        /// Plain setter with no equality check or event, unlike IsValid on BrivoNorFormObject.
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the event to a local before testing it, so a handler removed on another thread
        /// between the test and the call cannot cause a null invocation. CallerMemberName fills
        /// propertyName with the calling member's name when none is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Private Properties

        /// <summary>
        /// The backing fields start at their type defaults: 0 for ints, false for bools, null for
        /// strings and the array, and the zero value for the two enum types.
        /// </summary>
        private int _fieldID;
        private string _fieldCode;
        private int _fieldOrder;
        private int _blockID;
        private string _columnName;
        private string _fieldDesc;
        private string _selectorColumn;
        private FieldAttributes.DataType _fieldType;
        private FieldAttributes.ControlType _ctlType;
        private bool _isReadOnly;
        private bool _isHidden;
        private bool _hasTotal;
        private bool _isRequired;
        private string _defaultValue;
        private string _minValue;
        private string _maxValue;
        private string _finderDataBase;
        private string _finderQueryRef;
        private bool _Use2FieldForText;
        private string[] _relationParameters;
        private string _relationshipField;
        private string _relationGetValue;
        private bool _validateFinderValue;
        private bool _overWriteFinderRelatedValues;
        private string _recordLevelSecurityFilter;
        private string _filterColumn;
        private bool _convertFuncCurrency;
        private string _currencyField;
        private string _calcFormula;
        private string _fieldDescLoc;

        #endregion
    }
}
