/*
 * Shows the rows of one detail block from TrxHelper as read-only cards and lets the user add or
 * edit a row in a popup form. BuildDisplayRows builds the cards from the block's Rows and Fields.
 * Tapping a card or the add menu action sets _rowID and calls ShowAddForm, which builds or refills
 * the popup. Edits are written to TrxHelper as each control loses focus, a switch changes, or a
 * date or finder item is picked, and calculated fields are re-read after each write. Save
 * validates the row through TrxHelper and rebuilds the cards; cancel removes a new row or restores
 * the saved copy of an edited one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using WFCoreLib.DataModels.Generic;
using AndroidX.Fragment.App;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using Android.Text;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.Dialogs;
using WFAndroidMobile.Events;
using WFCoreLib.HelpersandExtensions;

namespace WFAndroidMobile.Fragments
{
    public class CreateDetailFragment : Fragment
    {
        /// <summary>
        /// Set to true by the edit handlers after a value is written to the row, and reset to false
        /// each time the popup is shown.
        /// </summary>
        private bool _inputIsDirty = false;
        /// <summary>
        /// True while the popup is editing a row created for it. btnCancelPopup_Click uses it to
        /// choose between removing the row and restoring its saved values.
        /// </summary>
        private bool _isNewRow = false;
        private LinearLayout _llDetailBlocks;
        private LinearLayout _llDetailCapFields;
        /// <summary>
        /// Guards LoadFormattingOptions so that sizes and text styles are computed only once per
        /// fragment instance.
        /// </summary>
        private bool _isFormatted = false;
        private bool _isCalendarOpen = false;
        private FormFactor _formFactor;
        private int _borderWidth = 0;
        private int _itemPadding = 0;
        /// <summary>
        /// The add/edit popup. BuildInputRow creates it, and it is reused when existing rows are
        /// opened. Adding a new row always builds a fresh one.
        /// </summary>
        private PopupWindow _detailCapPopup;
        /// <summary>
        /// Index into the detail block's Rows for the row being edited. A value of -1 means the
        /// next ShowAddForm call creates a new row.
        /// </summary>
        private int _rowID = -1;
        /// <summary>
        /// Copy of an existing row's properties, taken when the row is opened and put back on
        /// cancel. It is a separate dictionary, so writes into the row's own dictionary do not
        /// reach it.
        /// </summary>
        private Dictionary<string, object> _rowValuesWhenOpened;
        private int _popupWidth = 0;
        private int _popupHeight = 0;
        /// <summary>
        /// Offset added to FieldID to form each popup control's view Id. Handlers subtract it to
        /// get the field back: FieldID 12 gives Id 4060, and 4060 - 4048 gives 12.
        /// </summary>
        private int _baseId = 4048;

        /// <summary>
        /// The last edit control that took focus or was clicked. btnSave_Click uses it to push a
        /// pending edit into the row before validation.
        /// </summary>
        private EditText _currentFocusedControl;

        /// <summary>
        /// Starting text style attributes. LoadFormattingOptions replaces both on first activity
        /// creation, based on the form factor.
        /// </summary>
        private int _textAppearance = 16843087;
        private int _textAppearanceBig = Android.Resource.Attribute.TextAppearanceLarge;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Needed for OnCreateOptionsMenu to be called, so that the add action appears.
            HasOptionsMenu = true;
        }
        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            // Create the input view
            Android.Content.Context contextThemeWrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            LayoutInflater localInflater = inflator.CloneInContext(contextThemeWrapper);
            View view = inflator.Inflate(Resource.Layout.fragDetailBlock, container, false);

            // Only the llDetailBlocks container is kept from this layout. BuildDisplayRows fills
            // it with one card per row, and popups are positioned over it.
            _llDetailBlocks = (LinearLayout)view.FindViewById(Resource.Id.llDetailBlocks);

            return view;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            //Mobile form formatting variables
            GlobalHelper.ShowProgressDialog(Activity);

            // Formatting values must be set before BuildUI, because card padding, text styles and
            // popup size all read them.
            if (!_isFormatted)
            {
                LoadFormattingOptions();
            }

            // Marks the state as new-row before any popup opens. ShowAddForm sets the flag again
            // on each open.
            _isNewRow = true;

            BuildUI();

            GlobalHelper.HideProgressDialog();

        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.detail_menu, menu);

            base.OnCreateOptionsMenu(menu, inflater);
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The add action clears _rowID to -1, so ShowAddForm creates a row instead of
            // reopening the last edited one. The method returns false after handling it.
            if (item.ItemId == Resource.Id.detailActionAdd)
            {
                _rowID=-1;
                ShowAddForm();
                return false;
            }
            else
            {
                return base.OnOptionsItemSelected(item);
            }
        }

        /// <summary>
        /// Computes padding, border width, text styles and popup size from the device form factor.
        /// Any form factor other than phone gets the larger text and border and the fixed popup
        /// size.
        /// </summary>
        private void LoadFormattingOptions()
        {
            _itemPadding = GlobalHelper.ConvertDpToPixels(20);

            //Get the device form factor
            _formFactor = GlobalHelper.GetFormFactor(Activity);

            //Apply styling based on form factor
            if (_formFactor == FormFactor.FORM_FACTOR_PHONE)
            {
                _textAppearance = Android.Resource.Attribute.TextAppearanceSmall;
                _textAppearanceBig = Android.Resource.Attribute.TextAppearanceMedium;
                _borderWidth = GlobalHelper.ConvertPixelsToDp(5);

                DisplayMetrics displaymetrics = Activity.Resources.DisplayMetrics;

                // On phones the popup nearly fills the screen: a 1080 x 2340 pixel display gives a
                // 1066 x 2290 popup.
                _popupWidth = displaymetrics.WidthPixels - 14;
                _popupHeight = displaymetrics.HeightPixels - 50;
            }
            else
            {
                _textAppearance = Android.Resource.Attribute.TextAppearanceMedium;
                _textAppearanceBig = Android.Resource.Attribute.TextAppearanceLarge;
                _borderWidth = GlobalHelper.ConvertPixelsToDp(10);

                // Other form factors use a fixed popup size. PopupWindow takes these values as
                // pixels.
                _popupWidth = 480;
                _popupHeight = 640;
            }

            _isFormatted = true;
        }

        /// <summary>
        /// Draws the cards only when the block and its field list both exist; otherwise the
        /// container stays empty.
        /// </summary>
        private void BuildUI()
        {
            brivoNorBlockObject block = TrxHelper.GetDetailBlock();
            if (block != null && block.Fields != null)
            {
                BuildDisplayRows();
            }

            return;
        }
        /// <summary>
        /// Rebuilds the read-only card list. It clears _llDetailBlocks, adds one card per row with
        /// a label/value line for each visible field, then adds one total line per totalled field.
        /// It runs on start and after every successful save.
        /// </summary>
        private void BuildDisplayRows()
        {
            try
            {
                Android.Content.Context contextThemeWrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
                LayoutInflater localInflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
                localInflater = localInflater.CloneInContext(contextThemeWrapper);
                View view = localInflater.Inflate(Resource.Layout.grdDetailBlocks, _llDetailBlocks, false);

                // Clearing first lets this method run again after a save without duplicating
                // cards.
                if (_llDetailBlocks.ChildCount > 0)
                {
                    _llDetailBlocks.RemoveAllViews();
                }

                TextView txtBlockHeader = view.FindViewById<TextView>(Resource.Id.txtvBlockName1);
                brivoNorBlockObject block = TrxHelper.GetDetailBlock();
                if (block.ShowInUI)
                {
                    txtBlockHeader.Text = block.BlockNameLoc;
                }
                else
                {
                    txtBlockHeader.Text = "";
                    txtBlockHeader.Visibility = ViewStates.Gone;
                }

                // rowNo numbers the card headers starting from 1. ind is the zero-based row index
                // stored in each card's Tag for llRecordContainer_Click.
                int rowNo = 1;
                int ind = 0;
                // Keyed by the localized field label, so two totalled fields that share a label
                // also share one sum.
                Dictionary<string, double> totalFields = new Dictionary<string, double>();
                double dTotal = 0;

                foreach (brivoNorBlockRow row in block.Rows)
                {
                    LinearLayout llRecordContainer = new LinearLayout(Activity);
                    LinearLayout.LayoutParams lpR = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                    llRecordContainer.LayoutParameters = lpR;
                    llRecordContainer.SetPadding(_borderWidth, _borderWidth, _borderWidth, _borderWidth);
                    llRecordContainer.SetBackgroundDrawable(Activity.Resources.GetDrawable(Resource.Drawable.border));
                    llRecordContainer.Orientation = Android.Widget.Orientation.Vertical;

                    TextView tvHeader = new TextView(Activity);
                    tvHeader.Gravity = GravityFlags.Left;
                    tvHeader.SetTextAppearance(Activity, _textAppearanceBig);
                    tvHeader.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.goblue));
                    tvHeader.SetPadding(_borderWidth, _borderWidth, _borderWidth, _borderWidth);
                    // The header is the localized details string followed by the row number; the
                    // second row gets the suffix 2.
                    tvHeader.Text = Activity.Resources.GetString(Resource.String.details) + rowNo.ToString();
                    llRecordContainer.AddView(tvHeader);

                    rowNo++;

                    foreach (BrivoNorFieldObject field in block.Fields)
                    {
                        LinearLayout ll = new LinearLayout(Activity);
                        ll.Orientation = Android.Widget.Orientation.Horizontal;

                        // A field is shown only if it is flagged for the current form factor and
                        // is not hidden. With a form factor that is neither phone nor tablet, no
                        // field passes this check.
                        if ((_formFactor == FormFactor.FORM_FACTOR_PHONE && field.PhoneField) || (_formFactor == FormFactor.FORM_FACTOR_TABLET && field.TabletField))
                        {
                            if (!field.IsHidden)
                            {
                                string strVal = "";
                                string colName = field.ColumnName;
                                // Fields without a ColumnName are stored in the row under their
                                // FieldDesc, so that is the key used to look them up.
                                if (string.IsNullOrEmpty(colName))
                                {
                                    colName = field.FieldDesc;
                                }

                                // checkKeyValue is tested first, so a missing or empty key leaves
                                // strVal as an empty string.
                                if (!string.IsNullOrEmpty(row.checkKeyValue(colName)))
                                {
                                    strVal = row.getKeyValue(colName);
                                }

                                // Only values that parse as a double add to the total. For
                                // example, rows holding "3", "4.5" and "" give a total of 7.5 for
                                // that field.
                                if (field.HasTotal)
                                {
                                    dTotal = 0;                                    
                                    if (double.TryParse(strVal, out dTotal))
                                    {
                                        if (totalFields.ContainsKey(field.FieldDescLoc))
                                        {
                                            totalFields[field.FieldDescLoc] += dTotal;
                                        }
                                        else
                                        {
                                            totalFields.Add(field.FieldDescLoc, dTotal);
                                        }
                                    }
                                }

                                // In each line the label gets weight 0.6 and the value view gets
                                // 0.4.
                                TextView tv = new TextView(Activity);
                                tv.Id = Resource.Id.txtvFieldTitle;
                                tv.Gravity = GravityFlags.Left;
                                tv.SetTextAppearance(Activity, _textAppearance);
                                tv.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.goblue));
                                tv.SetEms(10);
                                tv.Text = field.FieldDescLoc;
                                int padding = GlobalHelper.ConvertDpToPixels(20);
                                tv.SetPadding(2, padding, 2, padding);
                                LinearLayout.LayoutParams labelParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 0.6f);
                                ll.AddView(tv, labelParams);

                                LinearLayout.LayoutParams valueParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 0.4f);
                                View view_field = this.BuildField(block, field, strVal);
                                if (view_field != null)
                                {
                                    ll.AddView(view_field, valueParams);
                                }
                                else
                                {
                                    // A field that BuildField cannot render, whether from an
                                    // unknown control type or a failed conversion, stops the whole
                                    // build. The catch below reports the message.
                                    throw new Exception("Edit field could not be added to input block - Field: " + colName + " Value: " + strVal);
                                }

                            }
                        }
                        llRecordContainer.AddView(ll);
                    }
                    // The Tag holds the row index as text, so the click handler can find the row
                    // in block.Rows.
                    llRecordContainer.Tag = ind.ToString();
                    llRecordContainer.Clickable = true;
                    llRecordContainer.Click += new EventHandler(llRecordContainer_Click);
                    _llDetailBlocks.AddView(llRecordContainer);

                    ind++;
                }

                // Totals are appended after all the cards, one line per label, in the dictionary's
                // enumeration order.
                foreach (string key in totalFields.Keys)
                {
                    TextView tvTotal = new TextView(Activity);
                    tvTotal.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
                    tvTotal.Gravity = GravityFlags.Left;
                    tvTotal.SetTextAppearance(Activity, _textAppearanceBig);
                    tvTotal.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.goorange));
                    tvTotal.SetPadding(_borderWidth, _borderWidth, _borderWidth, _borderWidth);
                    tvTotal.Text = key + " " + Activity.Resources.GetString(Resource.String.totalColonActual) + totalFields[key].ToString();
                    _llDetailBlocks.AddView(tvTotal);
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the cards is shown through the activity's error dialog,
                // with the message left in GlobalHelper._lastErrorMessage.
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }
        /// <summary>
        /// Populates the cap row on the pop window with the data found in the selected record
        /// </summary>
        private void LoadRowDataIntoPopup()
        {
            brivoNorBlockObject block = TrxHelper.GetDetailBlock();
            // _rowID must be a valid index into Rows. If it is not, nothing is loaded, and on a
            // first open the popup stays unbuilt.
            if (block != null && block.Rows != null && block.Rows.Count > _rowID)
            {
                brivoNorBlockRow row = block.Rows.ElementAt(_rowID);

                // The controls are looked up by _baseId + FieldID inside the existing popup, so
                // a popup not built yet is built here by BuildInputRow.
                if (_detailCapPopup == null)
                {
                    BuildInputRow();
                }
                
                View view = _detailCapPopup.ContentView;

                // Every field is refilled, hidden or not. This works because BuildInputRow creates
                // a control for each field.
                foreach (BrivoNorFieldObject field in block.Fields)
                {
                    string strVal = "";

                    //Field values not always consistently populated using ColumnNames - hence the check for description
                    if (string.IsNullOrEmpty(row.checkKeyValue(field.ColumnName)))
                    {
                        strVal = row.getKeyValue(field.FieldDesc);
                    }
                    else
                    {
                        strVal = row.getKeyValue(field.ColumnName);
                    }

                    // Empty values clear the control too, so no text is left from the row the
                    // popup showed before.
                    if (field.CtlType == FieldAttributes.ControlType.ctCheckBox)
                    {
                        Android.Widget.Switch control = view.FindViewById<Android.Widget.Switch>(_baseId + field.FieldID);
                        bool bVal = false;
                        // Any value other than "true" or "false" (case-insensitive) leaves the
                        // switch off.
                        if (!bool.TryParse(strVal, out bVal))
                        {
                            bVal = false;
                        }
                        control.Checked = bVal;
                    }
                    else
                    {
                        TextView control = view.FindViewById<EditText>(_baseId + field.FieldID);
                        control.Text = strVal;
                    }
                    // setting values in TrxHelper
                    TrxHelper.UpdateFieldValue(field.FieldID, strVal, _rowID);
                }
            }
        }
        /// <summary>
        /// Builds the read-only display view for a field
        /// </summary>
        /// <param name="block"></param>
        /// <param name="field"></param>
        /// <param name="stringValue"></param>
        /// <returns></returns>
        private View BuildField(brivoNorBlockObject block, BrivoNorFieldObject field, string stringValue)
        {
            try
            {
                // Text box, dropdown, date, calculated and finder fields are shown as a plain
                // TextView, checkboxes as a Switch, and memos as a multi-line TextView. Any other
                // control type returns null.
                switch (field.CtlType)
                {
                    case FieldAttributes.ControlType.ctTextBox:
                    case FieldAttributes.ControlType.ctDropDown:
                    case FieldAttributes.ControlType.ctDatePicker:
                    case FieldAttributes.ControlType.ctCalculated:
                    case FieldAttributes.ControlType.ctFinder:
                        var lbl = new TextView(Activity);
                        // Every value view in every card shares this Id, so the Id cannot identify
                        // a single field.
                        lbl.Id = Resource.Id.txtvFieldValue;
                        lbl.Gravity = GravityFlags.Left;
                        lbl.SetTextAppearance(Activity, _textAppearance);
                        lbl.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.goblue));
                        lbl.SetSingleLine(false);
                        // Date values are parsed with the current culture and shown as a short
                        // date; an empty value is shown empty.
                        if (field.FieldType == FieldAttributes.DataType.dtDate && !string.IsNullOrEmpty(stringValue))
                        {
                            // A value that does not parse as a date throws, and the catch turns
                            // that into a null return.
                            lbl.Text = Convert.ToDateTime(stringValue).ToShortDateString();
                        }
                        else
                        {
                            lbl.Text = stringValue;
                        }
                        return lbl;
                    case FieldAttributes.ControlType.ctCheckBox:
                        var cbx = new Android.Widget.Switch(Activity);
                        cbx.Id = Resource.Id.txtvFieldValue;
                        cbx.TextOn = Activity.Resources.GetString(Resource.String.yes);
                        cbx.TextOff = Activity.Resources.GetString(Resource.String.no);
                        cbx.Text = "";
                        
                        if (string.IsNullOrEmpty(stringValue))
                        {
                            cbx.Checked = false;
                        }
                        else
                        {
                            // Convert.ToBoolean throws on any string other than a boolean literal,
                            // and the catch then returns null.
                            cbx.Checked = Convert.ToBoolean(stringValue);
                        }
                        return cbx;
                    case FieldAttributes.ControlType.ctMemo:
                        var txtMemo = new TextView(Activity) { Id = Resource.Id.txtvFieldValue, Gravity = GravityFlags.Left };
                        txtMemo.SetTextAppearance(Activity, _textAppearance);
                        txtMemo.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.goblue));
                        txtMemo.SetSingleLine(false);
                        txtMemo.Text = stringValue;
                        return txtMemo;
                    default:
                        return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Opens the popup for the tapped card. Only LinearLayout senders whose Tag is an integer
        /// are handled, and that Tag becomes _rowID.
        /// </summary>
        private void llRecordContainer_Click(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(LinearLayout))
            {
                if (GenralHelpers.IsInteger(((LinearLayout)sender).Tag.ToString()))
                {
                    _rowID = Convert.ToInt32(((LinearLayout)sender).Tag.ToString());
                    ShowAddForm();
                }
            }
        }
        /// <summary>
        /// Creates a new popup containing a label and an input control for each field of the detail
        /// block, and wires both save buttons and both cancel buttons. It does not show the popup;
        /// ShowAddForm shows it and hides the progress dialog started here.
        /// </summary>
        private void BuildInputRow()
        {
            GlobalHelper.ShowProgressDialog(Activity);
            
            // Create the input view
            Android.Content.Context contextThemeWrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Android.Content.Context.LayoutInflaterService);
            LayoutInflater localInflater = inflater.CloneInContext(contextThemeWrapper);
            // The final true makes the popup focusable, so its EditTexts can receive keyboard
            // input.
            _detailCapPopup = new PopupWindow(localInflater.Inflate(Resource.Layout.popupDetail, null, false), _popupWidth, _popupHeight, true);

            View popupView = _detailCapPopup.ContentView;

            //Set up event actions
            ImageButton btnPopupSave1 = popupView.FindViewById<ImageButton>(Resource.Id.btnSaveDetailUpper);
            ImageButton btnPopupSave2 = popupView.FindViewById<ImageButton>(Resource.Id.btnSaveDetailLower);
            btnPopupSave1.Click += new EventHandler(btnSave_Click);
            btnPopupSave2.Click += new EventHandler(btnSave_Click);
            ImageButton btnPopupCancel1 = popupView.FindViewById<ImageButton>(Resource.Id.btnCancelDetailUpper);
            ImageButton btnPopupCancel2 = popupView.FindViewById<ImageButton>(Resource.Id.btnCancelDetailLower);
            btnPopupCancel1.Click += new EventHandler(btnCancelPopup_Click);
            btnPopupCancel2.Click += new EventHandler(btnCancelPopup_Click);

            //Set the block header text
            TextView tvBlockHeader = popupView.FindViewById<TextView>(Resource.Id.txtvBlockName2);
            brivoNorBlockObject block = TrxHelper.GetDetailBlock();
            if (block.ShowInUI)
            {
                tvBlockHeader.Text = block.BlockNameLoc;
            }
            else
            {
                tvBlockHeader.Text = "";
                tvBlockHeader.Visibility = ViewStates.Gone;
            }

            _llDetailCapFields = popupView.FindViewById<LinearLayout>(Resource.Id.llDetailCapFields);
            if (_llDetailCapFields.ChildCount > 0)
            {
                _llDetailCapFields.RemoveAllViews();
            }

            if (_llDetailCapFields.ChildCount == 0)
            {
                int rownum = 0;
                foreach (BrivoNorFieldObject field in block.Fields)
                {
                    LinearLayout ll = new LinearLayout(Activity);
                    TextView lbl = new TextView(Activity);
                    lbl.Gravity = GravityFlags.Left;
                    lbl.SetTextAppearance(Activity, _textAppearance);

                    // Required fields get an orange label. BuildInputField colours their control
                    // text the same way.
                    if (field.IsRequired)
                    {
                        lbl.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.goorange));
                    }
                    else
                    {
                        lbl.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.goblue));
                    }
                    
                    lbl.Text = field.FieldDescLoc;
                    int padding = GlobalHelper.ConvertDpToPixels(20);
                    lbl.SetPadding(2, padding, 2, padding);
                    LinearLayout.LayoutParams labelParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 0.5f);
                    ll.AddView(lbl, labelParams);
                    // BuildInputField reads block.Rows[_rowID], so _rowID must already point at
                    // the row being edited.
                    View view = this.BuildInputField(block, field);
                    LinearLayout.LayoutParams valueParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 0.4f);
                    ll.AddView(view, valueParams);

                    // Hidden fields still get a control, kept at zero size and Gone. This lets
                    // lookups by _baseId + FieldID in LoadRowDataIntoPopup and SelectFinderItem
                    // find them.
                    if (field.IsHidden)
                    {
                        ll.Visibility = ViewStates.Gone;
                        _llDetailCapFields.AddView(ll, new LinearLayout.LayoutParams(0, 0));
                    }
                    else
                    {
                        _llDetailCapFields.AddView(ll, new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent, 1.0f));
                    }
                    rownum++;
                }
                //Add some empty rows for better visibility when placed above a keyboard
                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));

                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));
                _llDetailCapFields.AddView(new TextView(Activity));
            }
        }
        /// <summary>
        /// Creates the edit control for one field, choosing the widget from CtlType and the
        /// keyboard type from FieldType. If the row has no value for the field yet, an initial
        /// value is fetched and written to the row first, and the control starts with that value.
        /// </summary>
        private View BuildInputField(brivoNorBlockObject block, BrivoNorFieldObject field)
        {
            InputTypes inputType;

            // Dates get the date keyboard, booleans the decimal-number flag, doubles the number
            // class, and strings and any other type autocomplete text.
            switch (field.FieldType)
            {
                case (FieldAttributes.DataType.dtDate):
                    inputType = InputTypes.DatetimeVariationDate;
                    break;
                case (FieldAttributes.DataType.dtBoolean):
                    inputType = InputTypes.NumberFlagDecimal;
                    break;
                case (FieldAttributes.DataType.dtDouble):
                    inputType = InputTypes.ClassNumber;
                    break;
                case (FieldAttributes.DataType.dtString):
                    inputType = InputTypes.TextFlagAutoComplete;
                    break;
                default:
                    inputType = InputTypes.TextFlagAutoComplete;
                    break;
            }

            ColorStateList csl = Activity.Resources.GetColorStateList(Resource.Color.goblue);
            if (field.IsRequired)
            {
                csl = Activity.Resources.GetColorStateList(Resource.Color.goorange);
            }

            string preVal = "";
            string colName = field.ColumnName;
            if (string.IsNullOrEmpty(colName))
            {
                colName = field.FieldDesc;
            }

            // An initial value is fetched only when the key is both absent and empty. If the key
            // exists, preVal stays empty and the control starts blank. For existing rows,
            // LoadRowDataIntoPopup then sets the stored value.
            if (!block.Rows[_rowID].DoesKeyExist(colName) && string.IsNullOrEmpty(block.Rows[_rowID].checkKeyValue(colName)))
            {
                //set any initial values here
                preVal = TrxHelper.GetInitialFieldValue(field, _rowID);
                TrxHelper.UpdateFieldValue(field.FieldID, preVal, _rowID);
            }

            switch (field.CtlType)
            {
                case FieldAttributes.ControlType.ctTextBox:
                    var edText = new EditText(Activity);
                    // Handlers recover the field from this Id by subtracting _baseId.
                    edText.Id = _baseId + field.FieldID;
                    edText.Enabled = !field.IsReadOnly;
                    edText.Gravity = GravityFlags.Left;
                    edText.Text = preVal;
                    edText.SetTextAppearance(Activity, _textAppearance);
                    edText.SetTextColor(csl);
                    edText.SetSingleLine(false);
                    edText.Selected = false;
                    edText.SetEms(10);
                    if(!field.IsReadOnly) edText.Hint = "Enter Value";
                    edText.InputType = inputType;
                    edText.Focusable = true;
                    edText.FocusableInTouchMode = true;
                    edText.Clickable = true;
                    // Losing focus writes the text back to the row; see OnFocusChange.
                    edText.FocusChange += new EventHandler<View.FocusChangeEventArgs>(OnFocusChange);
                    return edText;

                case FieldAttributes.ControlType.ctDatePicker:
                    var edDateTime = new EditText(Activity);
                    edDateTime.Id = _baseId + field.FieldID;
                    edDateTime.Enabled = !field.IsReadOnly;
                    DateTime selectedDate = DateTime.Now;
                    // A preVal that does not parse as a date leaves the field's text empty. A
                    // parsed date is shown as year/month/day.
                    if (DateTime.TryParse(preVal, out selectedDate))
                    {
                        edDateTime.Text = selectedDate.ToString("yyyy/MM/dd");
                    }
                    edDateTime.Gravity = GravityFlags.Left;
                    edDateTime.SetTextAppearance(Activity, _textAppearance);
                    edDateTime.SetTextColor(csl);
                    edDateTime.SetSingleLine(false);
                    edDateTime.Selected = false;
                    edDateTime.SetEms(10);
                    if (!field.IsReadOnly) edDateTime.Hint = "Enter Date";
                    edDateTime.InputType = inputType;
                    // Two FocusChange handlers are attached: one opens the date picker, and the
                    // other writes the value back when focus is lost.
                    edDateTime.Click += new EventHandler(CalendarText_Click);
                    edDateTime.FocusChange += new EventHandler<View.FocusChangeEventArgs>(CalendarText_FocusChange);
                    edDateTime.Focusable = true;
                    edDateTime.FocusableInTouchMode = true;
                    edDateTime.Clickable = true;
                    edDateTime.FocusChange += new EventHandler<View.FocusChangeEventArgs>(OnFocusChange);
                    return edDateTime;

                case FieldAttributes.ControlType.ctDropDown:
                case FieldAttributes.ControlType.ctFinder:
                    var edField = new EditText(Activity);
                    edField.Id = _baseId + field.FieldID;
                    edField.Enabled = !field.IsReadOnly;
                    // Calls the LoadFinder overload that takes the preset value. InitiateFinder
                    // later uses the overload that takes this fragment and the target control.
                    TrxHelper.LoadFinder(block.BlockID, field.FieldID, _rowID, preVal);
                    edField.Text = preVal;
                    // The Tag marks the control as a finder field and carries its FieldID, for
                    // example "finder12".
                    edField.Tag = "finder" + field.FieldID.ToString();
                    edField.Gravity = GravityFlags.Left;
                    edField.SetTextAppearance(Activity, _textAppearance);
                    edField.SetTextColor(csl);
                    edField.SetSingleLine(false);
                    edField.Selected = false;
                    edField.SetEms(10);
                    if (!field.IsReadOnly) edField.Hint = "Enter Value";
                    // InputTypes.Null keeps the soft keyboard from typing into the control. Its
                    // value comes from the finder, which opens on click or on focus.
                    edField.InputType = InputTypes.Null;
                    edField.Focusable = true;
                    edField.FocusableInTouchMode = true;
                    edField.Clickable = true;
                    edField.FocusChange += new EventHandler<View.FocusChangeEventArgs>(OnFocusChange);
                    edField.Click += new EventHandler(OnClick);
                    return edField;

                case FieldAttributes.ControlType.ctCalculated:
                    // Calculated values are never typed. RefreshCalculatedFields rewrites this
                    // control after each edit.
                    var edLabel = new EditText(Activity) { Id = _baseId + field.FieldID, Enabled = false, Text = preVal, Gravity = GravityFlags.Left };
                    edLabel.SetTextAppearance(Activity, _textAppearance);
                    edLabel.SetTextColor(csl);
                    edLabel.SetSingleLine(false);
                    edLabel.Selected = false;
                    edLabel.SetEms(10);
                    return edLabel;

                case FieldAttributes.ControlType.ctCheckBox:
                    var swBoolean = new Android.Widget.Switch(Activity);
                    swBoolean.Id = _baseId + field.FieldID;
                    swBoolean.Text = "";
                    swBoolean.TextOn = Activity.GetString(Resource.String.yes);
                    swBoolean.TextOff = Activity.GetString(Resource.String.no);
                    
                    bool bVal = false;
                    // The initial Checked state comes from the field's DefaultValue. An empty or
                    // unparsable default leaves the switch off.
                    if (!string.IsNullOrEmpty(field.DefaultValue))
                    {
                        bool.TryParse(field.DefaultValue, out bVal);
                    }
                    swBoolean.Checked = bVal;

                    swBoolean.ContentDescription = field.FieldDescLoc;
                    swBoolean.Focusable = true;
                    if (field.IsRequired)
                    {
                        swBoolean.SetTextColor(csl);
                        // Required switches show an asterisk in the required colour as their text.
                        swBoolean.Text = "*";
                    }
                    swBoolean.FocusableInTouchMode = true;
                    swBoolean.Clickable = true;
                    // preVal sets only the Selected state, parsed the same way, with false when it
                    // is empty or not a boolean.
                    bool bSelectVal = false;
                    if (!string.IsNullOrEmpty(preVal))
                    {
                        if (!bool.TryParse(preVal, out bSelectVal))
                        {
                            bSelectVal = false;
                        }
                    }
                    swBoolean.Selected = bSelectVal;
                    // Each toggle writes "True" or "False" to the row through cbx_CheckedChange.
                    swBoolean.CheckedChange += new EventHandler<Android.Widget.CompoundButton.CheckedChangeEventArgs>(cbx_CheckedChange);
                    return swBoolean;

                case FieldAttributes.ControlType.ctMemo:
                    var edMemo = new EditText(Activity);
                    edMemo.Id = _baseId + field.FieldID;
                    edMemo.Enabled = !field.IsReadOnly;
                    edMemo.Text = preVal;
                    edMemo.Gravity = GravityFlags.Left;
                    edMemo.SetTextAppearance(Activity, _textAppearance);
                    edMemo.SetTextColor(csl);
                    edMemo.SetSingleLine(false);
                    // Memo boxes are at least three lines tall and accept multi-line text.
                    edMemo.SetMinLines(3);
                    edMemo.Selected = false;
                    edMemo.SetEms(10);
                    if (!field.IsReadOnly) edMemo.Hint = "Enter Value";
                    edMemo.InputType = InputTypes.TextFlagMultiLine;
                    edMemo.Focusable = true;
                    edMemo.FocusableInTouchMode = true;
                    edMemo.Clickable = true;
                    edMemo.FocusChange += new EventHandler<View.FocusChangeEventArgs>(OnFocusChange);
                    return edMemo;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Opens the popup for _rowID. With -1, it creates a new row in TrxHelper and builds a
        /// fresh popup. With any other index, it saves a copy of the row and refills the existing
        /// popup with its values. Errors go to the shared error dialog.
        /// </summary>
        private void ShowAddForm()
        {
            try
            {
                GlobalHelper.ShowProgressDialog(Activity);
                brivoNorBlockObject block = TrxHelper.GetDetailBlock();
                if (block != null && block.Fields != null)
                {
                    //Default _rowID is -1 - this tells the code that it is a new row and the data must be pulled from the actual field definition
                    if (_rowID == -1)
                    {
                        _isNewRow = true;

                        // The returned index replaces -1, so BuildInputField and all later writes
                        // target the new row.
                        _rowID = TrxHelper.InitializeNewRowAndReturnIndex(block.BlockID);
                        BuildInputRow();
                    }
                    else
                    {
                        _isNewRow = false;
                        // The copy is taken before LoadRowDataIntoPopup runs, because that method
                        // writes each value back through UpdateFieldValue.
                        _rowValuesWhenOpened = new Dictionary<string, object>(block.Rows[_rowID].properties);
                        //This will preset all the fields with their current value from the row
                        LoadRowDataIntoPopup();
                    }

                    // The popup is null only if BuildInputRow never ran, for example when an
                    // existing row's index failed the check in LoadRowDataIntoPopup on the first
                    // open.
                    if (_detailCapPopup != null)
                    {
                        GlobalHelper.ShowProgressDialog(Activity);
                        // Both are reset for each opening, so btnSave_Click never flushes a
                        // control left over from an earlier session.
                        _inputIsDirty = false;
                        _currentFocusedControl = null;
                        // Centred on the card list, shifted 16 pixels down.
                        _detailCapPopup.ShowAtLocation(_llDetailBlocks, GravityFlags.Center, 0, 16);
                        GlobalHelper.HideProgressDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
            GlobalHelper.HideProgressDialog();
        }
        /// <summary>
        /// Handles a click on a finder or dropdown control: records it as the focused control, then
        /// opens the finder if TrxHelper reports the field as a finder field. Exceptions are
        /// ignored.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                EditText edField = (EditText)sender;
                int fieldID = edField.Id - _baseId;
                _currentFocusedControl = edField;

                if (TrxHelper.IsFinderField(fieldID))
                {
                    InitiateFinder(fieldID, edField);
                }
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// The write-back point for text controls. On focus gain it records the control and opens
        /// the finder for finder fields. On focus loss it writes the text to the row, marks the
        /// input dirty and refreshes calculated fields.
        /// </summary>
        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            EditText edField = (EditText)sender;
            int fieldID = edField.Id - _baseId;

            if (e.HasFocus == true)
            {
                _currentFocusedControl = edField;

                if (TrxHelper.IsFinderField(fieldID))
                {
                    InitiateFinder(fieldID, edField);
                    // Finder fields return here, so gaining focus never writes a value.
                    return;
                }
            }
            else
            {
                // Typed text reaches the row only here, which is why btnSave_Click calls this
                // method before validating.
                TrxHelper.UpdateFieldValue(fieldID, edField.Text, _rowID);

                if (_inputIsDirty == false)
                {
                    _inputIsDirty = true;
                }

                RefreshCalculatedFields();
            }
        }

        /// <summary>
        /// Copies the stored value of each calculated field from the current row into its disabled
        /// EditText. The popup must exist and _rowID must be a valid index.
        /// </summary>
        private void RefreshCalculatedFields()
        {
            string col = "";
            brivoNorBlockObject block = TrxHelper.GetDetailBlock();

            View popupView = _detailCapPopup.ContentView;

            foreach (BrivoNorFieldObject field in block.Fields.Where(f => f.CtlType == FieldAttributes.ControlType.ctCalculated))
            {
                col = field.ColumnName;
                // The same ColumnName-to-FieldDesc fallback as when the cards were built.
                if (string.IsNullOrEmpty(col))
                {
                    col = field.FieldDesc;
                }

                EditText ed = popupView.FindViewById<EditText>(_baseId + field.FieldID);
                ed.Text = block.Rows[_rowID].getKeyValue(col);
            }

        }

        /// <summary>
        /// Both focus and click open the picker, and _isCalendarOpen keeps a second picker from
        /// opening while one is showing. The flag is cleared when a date is chosen or the picker
        /// is cancelled.
        /// </summary>
        private void CalendarText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus == true && (_isCalendarOpen == false))
            {
                try
                {
                    _isCalendarOpen = true;
                    DatePickerFragment frag = new DatePickerFragment();
                    frag.DateSelected += Calendar_DateSelected;
                    frag.Cancelled += (s, a) => _isCalendarOpen = false;
                    // The focus path makes the picker non-cancelable, so back or an outside touch
                    // does not dismiss it. The click path leaves the default.
                    frag.Cancelable = false;
                    // The caller's view Id goes with the picker, so the chosen date can be written
                    // into the right box.
                    frag._callerId = ((EditText)sender).Id;
                    FragmentManager fm = Activity.SupportFragmentManager;

                    frag.Show(fm, "datePicker");
                }
                catch (Exception)
                {
                }
            }

        }
        private void CalendarText_Click(object sender, EventArgs e)
        {
            if (_isCalendarOpen == false)
            {
                _isCalendarOpen = true;
                DatePickerFragment frag = new DatePickerFragment();
                frag.DateSelected += Calendar_DateSelected;
                frag.Cancelled += (s, a) => _isCalendarOpen = false;
                frag._callerId = ((EditText)sender).Id;
                FragmentManager fm = Activity.SupportFragmentManager;

                frag.Show(fm, "datePicker");
            }
        }

        private void Calendar_DateSelected(object sender, DateSelectedEventArgs e)
        {
            try
            {
                // The picker's Tag is converted to an int and used as the view Id of the date box
                // to fill.
                EditText fldEdit = _detailCapPopup.ContentView.FindViewById<EditText>(Convert.ToInt32(((DatePicker)sender).Tag));
                // Builds a year/month/day string with zero padding, adding one to Month: Month 0
                // and Day 5 become "01" and "05".
                fldEdit.Text = ConvertToString(e.Year, 4) + "/" + ConvertToString(e.Month + 1, 2) + "/" + ConvertToString(e.Day, 2);
                TrxHelper.UpdateFieldValue(fldEdit.Id - _baseId, fldEdit.Text, _rowID);

                RefreshCalculatedFields();

                _isCalendarOpen = false;
                if (_inputIsDirty == false)
                {
                    _inputIsDirty = true;
                }
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }
        /// <summary>
        /// Left-pads the number with zeros up to minLength. For example, (7, 2) gives "07", while
        /// (123, 2) gives "123" unchanged.
        /// </summary>
        private string ConvertToString(int value, int minLength)
        {
            string containerString = "";
            containerString = value.ToString();
            while (containerString.Length < minLength)
            {
                containerString = "0" + containerString;
            }
            return containerString;
        }
        /// <summary>
        /// Writes the switch state as bool.ToString(), which is "True" or "False".
        /// LoadRowDataIntoPopup reads this back with bool.TryParse.
        /// </summary>
        private void cbx_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                Android.Widget.Switch cbx = (Android.Widget.Switch)sender;
                TrxHelper.UpdateFieldValue(cbx.Id - _baseId, cbx.Checked.ToString(), _rowID);
                if (_inputIsDirty == false)
                {
                    _inputIsDirty = true;
                }

                RefreshCalculatedFields();
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        // Control button actions
        private void btnSave_Click(object sender, EventArgs e)
        {
            // Text edits reach the row only when a control loses focus. A simulated focus loss
            // flushes the last control's text before SaveInput validates the row.
            if (_currentFocusedControl != null)
            {
                View.FocusChangeEventArgs focusEvent = new View.FocusChangeEventArgs(false);
                this.OnFocusChange(_currentFocusedControl, focusEvent);
            }
            SaveInput();
        }
        private void btnCancelPopup_Click(object sender, EventArgs e)
        {
            // A row added by this popup is removed on cancel. Changes to an existing row were
            // written to TrxHelper as they were made, so the row gets back the values it had when
            // the popup opened.
            if (_isNewRow == true)
            {
                brivoNorBlockObject block = TrxHelper.GetDetailBlock();
                // The row is removed only while _rowID is still a valid index into Rows.
                if (block != null && (block.Rows.Count - 1 >= _rowID))
                {
                    block.Rows.RemoveAt(_rowID);
                }
            }
            else
            {
                // The saved copy itself becomes the row's properties dictionary.
                TrxHelper.GetDetailBlock().Rows[_rowID].properties = _rowValuesWhenOpened;
            }
            _detailCapPopup.Dismiss();
        }
        /// <summary>
        /// Validates the current row through TrxHelper. A non-blank message is thrown and shown,
        /// which leaves the popup open with the edits in place. On success the popup closes and the
        /// cards are rebuilt to show the row and updated totals.
        /// </summary>
        private void SaveInput()
        {
            try
            {
                GlobalHelper.ShowProgressDialog(Activity);
                // Cleared first, because the catch below appends to it.
                GlobalHelper._lastErrorMessage = "";

                string sValid = TrxHelper.ValidateRow(TrxHelper.GetDetailBlockID(), _rowID);

                if (sValid.Trim() != "")
                {
                    throw new Exception(sValid);
                }

                _detailCapPopup.Dismiss();

                BuildDisplayRows();

                GlobalHelper.HideProgressDialog();
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }
        /// <summary>
        /// Reads the FieldID from the image's Tag, which has the form "btn" followed by the id
        /// ("btn12" gives 12). It then opens the finder with the image as the target view.
        /// </summary>
        private void finderButtonClick(object sender, EventArgs e)
        {
            int fieldID = Convert.ToInt32(((ImageView)sender).Tag.ToString().Replace("btn", ""));
            this.InitiateFinder(fieldID, (ImageView)sender);
        }

        /// <summary>
        /// Looks up the field, has TrxHelper load the finder with this fragment and the target
        /// view, then shows TrxHelper._finderPopup centred on the card list. An unknown field id
        /// does nothing.
        /// </summary>
        public void InitiateFinder(int fieldID, View txtBox)
        {
            try
            {
                GlobalHelper.ShowProgressDialog(Activity);
                BrivoNorFieldObject field = TrxHelper.GetFieldByID(fieldID);
                if (field != null)
                {
                    TrxHelper.LoadFinder(field.BlockID, fieldID, _rowID, this, txtBox);
                    TrxHelper._finderPopup.ShowAtLocation(_llDetailBlocks, GravityFlags.Center, 0, 16);
                }
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                // Appends rather than replaces, so any text already in _lastErrorMessage stays in
                // the dialog.
                GlobalHelper._lastErrorMessage += ex.Message;
                if(ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
            GlobalHelper.HideProgressDialog();
        }

        /// <summary>
        /// Applies the finder's chosen item to the current row. This fragment is passed to
        /// TrxHelper.LoadFinder, and this method reads the field id and the selected item from
        /// TrxHelper's finder fields. Exceptions are ignored.
        /// </summary>
        public void SelectFinderItem()
        {
            try
            {
                EditText txtBox = _llDetailCapFields.FindViewById<EditText>(_baseId + TrxHelper._finderFieldID);
                // The value of the selected item's first property is taken as the field value.
                txtBox.Text = TrxHelper._finderSelectedItem.properties.First().Value;
                TrxHelper.UpdateFieldValue(TrxHelper._finderFieldID, txtBox.Text, _rowID);
                // Related values are then pushed into the popup controls, using the same Id offset
                // and row index.
                TrxHelper.UpdateRelationalValues(_llDetailCapFields, _baseId, _rowID);

                TrxHelper._finderPopup.Dismiss();
                // Finder state is cleared only after its popup has been dismissed.
                TrxHelper.ClearFinder();
            }
            catch (Exception)
            {

            }
        }
    }
}
