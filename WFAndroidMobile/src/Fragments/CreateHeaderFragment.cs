/*
 * Builds a header data-entry screen from the transaction's header blocks. Each block becomes a
 * card, and each visible field becomes a labelled row whose input control depends on the field's
 * control type. Every control's view id is _baseId plus its field id, and the handlers subtract
 * _baseId to find the field in TrxHelper's transaction again. Edits go back through
 * TrxHelper.UpdateFieldValue when a text field loses focus, a switch toggles or a date is picked,
 * and calculated fields are then re-read into their views. Finder fields open a popup through
 * InitiateFinder, and SelectFinderItem writes the chosen value back and updates related values.
 */
using WFAndroidMobile.Helpers;
using Android.Content;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using System;
using WFCoreLib.DataModels;
using WFCoreLib.DataModels.Generic;
using System.Linq;

namespace WFAndroidMobile.Fragments
{
    public class CreateHeaderFragment : Fragment
    {
        /// <summary>
        /// Holds every block card. RefreshCalculatedFields and SelectFinderItem search it for field
        /// views by id, and InitiateFinder anchors the finder popup to it.
        /// </summary>
        private LinearLayout _llHeaderBlocks;
        /// <summary>
        /// Text appearance applied to every label and control. LoadFormattingOptions replaces this
        /// starting value with the small appearance on phones and the medium appearance on other
        /// form factors.
        /// </summary>
        private int _textAppearance = 16843087;
        private FormFactor _formFactor;
        /// <summary>
        /// Offset added to a field id to form its control's view id. For example, field 12 gets
        /// view id 812, and the handlers compute 812 - 800 = 12.
        /// </summary>
        private int _baseId = 800;
        /// <summary>
        /// Lets LoadFormattingOptions run only once per fragment instance.
        /// </summary>
        private bool _isFormatted = false;
        /// <summary>
        /// True while a date picker opened by this fragment is showing, so a second picker is not
        /// opened for the same gesture.
        /// </summary>
        private bool _isCalendarOpen = false;
        /// <summary>
        /// True from OnActivityCreated until the first call to OnFocusChange, which only clears it.
        /// </summary>
        private bool _isInitialLoad;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Registers the fragment for the host's options menu.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            var contextThemeWrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            inflator.CloneInContext(contextThemeWrapper);

            // The layout is not attached here (attachToRoot is false), because the framework adds
            // the returned view to the container itself.
            var view = inflator.Inflate(Resource.Layout.CreateHeaderLayout, container, false);
            _llHeaderBlocks = view.FindViewById<LinearLayout>(Resource.Id.llHeaderBlocks);
      
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            // Set before the build so that OnFocusChange ignores the focus event raised while the
            // new controls load.
            _isInitialLoad = true;
            base.OnActivityCreated(savedInstanceState);

            GlobalHelper.ShowProgressDialog(Activity);

            // The text appearance is chosen once and then reused for every later build.
            if (!_isFormatted)
            {
                LoadFormattingOptions();
            }
            BuildUI();

            GlobalHelper.HideProgressDialog();
        }

        private void LoadFormattingOptions()
        {
            _formFactor = GlobalHelper.GetFormFactor(Activity);
            if (_formFactor == FormFactor.FORM_FACTOR_PHONE)
            {
                _textAppearance = Android.Resource.Attribute.TextAppearanceSmall;
            }
            else
            {
                _textAppearance = Android.Resource.Attribute.TextAppearanceMedium;
            }

            _isFormatted = true;
        }

        private void BuildUI()
        {
            // Builds one card per block, in the order GetHeaderBlockList returns them.
            foreach (brivoNorBlockObject dmBlock in TrxHelper.GetHeaderBlockList())
            {
                BuildBlock(dmBlock);
            }
        }
        private void BuildBlock(brivoNorBlockObject block)
        {
            var inflater = Activity.GetSystemService(Context.LayoutInflaterService) as LayoutInflater;
            var contextThemeWrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));

            var localInflater = inflater.CloneInContext(contextThemeWrapper);
            // Inflated with attachToRoot false so the card can be filled with rows before it is
            // added to _llHeaderBlocks.
            var blockView = localInflater.Inflate(Resource.Layout.FormCardViewLayout, _llHeaderBlocks, false);
            var txtBlockName = blockView.FindViewById<TextView>(Resource.Id.txtFormCardViewLabel);
            // A block with ShowInUI false still gets its field rows, but its title label is
            // removed from the layout.
            if (block.ShowInUI)
            {
                txtBlockName.Text = block.BlockNameLoc;
            }
            else
            {
                txtBlockName.Text = ""; //make invisible if block.showInUI = false
                txtBlockName.Visibility = ViewStates.Gone;
            }

            var llContainer = blockView.FindViewById<LinearLayout>(Resource.Id.llFormCardViewContainer);

            // Field rows are added only when the new card's container starts empty, and the card
            // itself is added to _llHeaderBlocks only in that case.
            if (llContainer.ChildCount == 0)
            {
                foreach (BrivoNorFieldObject field in block.Fields)
                {
                    // Hidden fields get no row and no view, so later lookups by view id find
                    // nothing for them.
                    if (!field.IsHidden)
                    {
                        LinearLayout llRow = new LinearLayout(Activity);

                        var lbl = new TextView(Activity);
                        lbl.Gravity = GravityFlags.Left;
                        lbl.SetTextAppearance(Activity, _textAppearance);
                        // Required fields are cherry red and all others blue gray, the same rule
                        // BuildField uses for the control, so a label and its value match.
                        if (field.IsRequired)
                        {
                            lbl.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.cherry_red));
                        }
                        else
                        {
                            lbl.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.blue_gray));
                        }
                        lbl.Text = field.FieldDescLoc;

                        // The 20 dp vertical padding is converted to pixels. The 2 on each side is
                        // in raw pixels.
                        int margins = GlobalHelper.ConvertDpToPixels(20);
                        lbl.SetPadding(2, margins, 2, margins);
                        // In the row, the label has a weight of 0.5 and the value control a weight
                        // of 0.4.
                        LinearLayout.LayoutParams labelParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 0.5f);
                        llRow.AddView(lbl, labelParams);

                        // BuildField also seeds the transaction with the field's initial value, so
                        // every visible field is written once while the card is built.
                        View view = BuildField(block, field);
                        LinearLayout.LayoutParams valueParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 0.4f);
                        llRow.AddView(view, valueParams);

                        if (field.IsHidden)
                        {
                            llRow.Visibility = ViewStates.Gone;
                            llContainer.AddView(llRow, new LinearLayout.LayoutParams(0, 0));
                        }
                        else
                        {
                            llContainer.AddView(llRow, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1f));
                        }
                    }

                }

                _llHeaderBlocks.AddView(blockView);
            }


        }
        private View BuildField(brivoNorBlockObject block, BrivoNorFieldObject field)
        {
            InputTypes inputType;
            // Maps the data type to a keyboard type. Dates use the date variation, doubles the
            // decimal flag, integers the number class, and strings and unknown types the
            // auto-complete flag. Only text boxes and date pickers use this value, because the
            // other controls set their own input type.
            switch (field.FieldType)
            {
                case WFCoreLib.DataModels.Generic.FieldAttributes.DataType.dtDate:
                    inputType = InputTypes.DatetimeVariationDate;
                    break;
                case WFCoreLib.DataModels.Generic.FieldAttributes.DataType.dtDouble:
                    inputType = InputTypes.NumberFlagDecimal;
                    break;
                case WFCoreLib.DataModels.Generic.FieldAttributes.DataType.dtInteger:
                    inputType = InputTypes.ClassNumber;
                    break;
                case WFCoreLib.DataModels.Generic.FieldAttributes.DataType.dtString:
                    inputType = InputTypes.TextFlagAutoComplete;
                    break;
                default:
                    inputType = InputTypes.TextFlagAutoComplete;
                    break;

            }

            var newclr = Activity.Resources.GetColorStateList(Resource.Color.blue_gray);

            if (field.IsRequired)
            {
                newclr = Activity.Resources.GetColorStateList(Resource.Color.cherry_red);
            }

            // The row-0 initial value is written back before the control exists, so the
            // transaction already holds the shown value even if the user never edits it. The
            // result of UpdateFieldValue is not checked here.
            var valueField = TrxHelper.GetInitialFieldValue(field, 0);
            TrxHelper.UpdateFieldValue(field.FieldID, valueField);

            //From back office using Data controls module
            switch (field.CtlType)
            {
                case WFCoreLib.DataModels.Generic.FieldAttributes.ControlType.ctTextBox:
                    EditText txtText = new EditText(Activity);
                    // This id is the only link from the view back to its field, and every handler
                    // relies on it.
                    txtText.Id = _baseId + field.FieldID;
                    // Read-only fields are disabled and get no hint text.
                    txtText.Enabled = !field.IsReadOnly;
                    txtText.Text = valueField;
                    txtText.Gravity = GravityFlags.Left;
                    txtText.SetTextAppearance(Activity, _textAppearance);
                    txtText.SetTextColor(newclr);
                    txtText.SetSingleLine(false);
                    txtText.Selected = false;
                    txtText.SetEms(10);

                    if (!field.IsReadOnly)
                    {
                        txtText.Hint = "Enter Value";
                    }

                    txtText.InputType = inputType;
                    txtText.Focusable = true;
                    txtText.FocusableInTouchMode = true;
                    txtText.Clickable = true;

                    // Text-box edits are saved only when the field loses focus, through
                    // OnFocusChange, and not on each keystroke.
                    txtText.FocusChange += OnFocusChange;

                    return txtText;
                case WFCoreLib.DataModels.Generic.FieldAttributes.ControlType.ctDatePicker:
                    EditText txtCalendar = new EditText(Activity);
                    txtCalendar.Id = _baseId + field.FieldID;
                    txtCalendar.Enabled = !field.IsReadOnly;

                    DateTime dtOut = System.DateTime.Now;
                    // When valueField does not parse as a date, the text is left empty rather than
                    // showing the current time from dtOut's starting value.
                    if (DateTime.TryParse(valueField, out dtOut))
                    {
                        // Uses the same yyyy/MM/dd layout that Calendar_DateSelected writes after
                        // a pick.
                        txtCalendar.Text = dtOut.ToString("yyyy/MM/dd");
                    }

                    txtCalendar.Gravity = GravityFlags.Left;
                    txtCalendar.SetTextAppearance(Activity, _textAppearance);
                    txtCalendar.SetTextColor(newclr);
                    txtCalendar.SetSingleLine(false);
                    txtCalendar.Selected = false;
                    txtCalendar.SetEms(10);

                    if (!field.IsReadOnly)
                    {
                        txtCalendar.Hint = "Enter Date";
                    }

                    txtCalendar.InputType = inputType;
                    // Both a click and gaining focus can open the picker, and _isCalendarOpen
                    // keeps this to one picker.
                    txtCalendar.Click += CalendarText_Click;
                    txtCalendar.FocusChange += CalendarText_FocusChange;

                    txtCalendar.Focusable = true;
                    txtCalendar.FocusableInTouchMode = true;
                    txtCalendar.Clickable = true;

                    // This is a second focus handler on the same view. Gaining focus opens only
                    // the picker here, and losing focus saves the text and refreshes calculated
                    // fields.
                    txtCalendar.FocusChange += OnFocusChange;

                    return txtCalendar;
                case WFCoreLib.DataModels.Generic.FieldAttributes.ControlType.ctDropDown:
                case WFCoreLib.DataModels.Generic.FieldAttributes.ControlType.ctFinder:
                    EditText txtFinder = new EditText(Activity);

                    // The finder is loaded with the current value before the control is built.
                    // This four-argument call differs from the one in InitiateFinder, which also
                    // passes this fragment and the view.
                    TrxHelper.LoadFinder(block.BlockID, field.FieldID, 0, valueField);
                    txtFinder.Id = _baseId + field.FieldID;
                    txtFinder.Enabled = !field.IsReadOnly;

                    txtFinder.Text = valueField;
                    txtFinder.Gravity = GravityFlags.Left;
                    txtFinder.SetTextAppearance(Activity, _textAppearance);
                    txtFinder.SetTextColor(newclr);
                    txtFinder.SetSingleLine(false);
                    txtFinder.Selected = false;
                    txtFinder.SetEms(10);
                    if (!field.IsReadOnly)
                    {
                        txtFinder.Hint = "Enter Value";
                    }

                    // With no input type, the keyboard cannot change the value, so it changes only
                    // through SelectFinderItem.
                    txtFinder.InputType = InputTypes.Null; //make it read only
                    txtFinder.Focusable = true;
                    txtFinder.FocusableInTouchMode = true;
                    txtFinder.Clickable = true;

                    txtFinder.FocusChange += OnFocusChange;
                    // Both a click and gaining focus reach InitiateFinder, each only if
                    // TrxHelper.IsFinderField confirms the field id.
                    txtFinder.Click += OnClick;

                    return txtFinder;
                case WFCoreLib.DataModels.Generic.FieldAttributes.ControlType.ctCalculated:
                    // Calculated fields are always disabled and have no handlers. Their text is
                    // set only here and in RefreshCalculatedFields.
                    EditText txtCalculated = new EditText(Activity)
                    {
                        Id = _baseId + field.FieldID,
                        Enabled = false,
                        Text = valueField,
                        Gravity = GravityFlags.Left,
                    };

                    txtCalculated.SetTextAppearance(Activity, _textAppearance);
                    txtCalculated.SetTextColor(newclr);
                    txtCalculated.SetSingleLine(false);
                    txtCalculated.Selected = false;
                    txtCalculated.SetEms(10);

                    return txtCalculated;
                case WFCoreLib.DataModels.Generic.FieldAttributes.ControlType.ctCheckBox:
                    Switch swBooleanField = new Switch(Activity);
                    swBooleanField.Id = _baseId + field.FieldID;

                    // The switch label stays empty unless the field is required, in which case it
                    // shows "*" in the required colour.
                    swBooleanField.Text = "";
                    swBooleanField.TextOn = GetString(Resource.String.DataControlYes);
                    swBooleanField.TextOff = GetString(Resource.String.DataControlNo);
                    bool boolVal = false;
                    // The switch starts from the field's default value; valueField below then
                    // sets it. Text that cannot be parsed, or an empty value, leaves the switch
                    // off.
                    if (!string.IsNullOrEmpty(field.DefaultValue))
                    {
                        bool.TryParse(field.DefaultValue, out boolVal);
                    }

                    swBooleanField.Checked = boolVal;
                    swBooleanField.ContentDescription = field.FieldDescLoc;
                    swBooleanField.Focusable = true;

                    if (field.IsRequired)
                    {
                        swBooleanField.SetTextColor(newclr);
                        swBooleanField.Text = "*";
                    }

                    swBooleanField.FocusableInTouchMode = true;
                    swBooleanField.Clickable = true;

                    bool boolStartingValue = false;
                    if (!string.IsNullOrEmpty(valueField))
                    {
                        if (!bool.TryParse(valueField, out boolStartingValue))
                        {
                            boolStartingValue = false;
                        }

                    }

                    // The stored starting value, or else the default, is what the switch shows.
                    swBooleanField.Checked = boolStartingValue;

                    // Attached after Checked is set, so setting the starting state does not fire
                    // CheckBox_CheckedChange or write a value back.
                    swBooleanField.CheckedChange += CheckBox_CheckedChange;

                    return swBooleanField;
                case WFCoreLib.DataModels.Generic.FieldAttributes.ControlType.ctMemo:
                    EditText txtMultiLine = new EditText(Activity);
                    txtMultiLine.Id = _baseId + field.FieldID;
                    txtMultiLine.Enabled = !field.IsReadOnly;
                    txtMultiLine.Text = valueField;
                    txtMultiLine.Gravity = GravityFlags.Left;
                    txtMultiLine.SetTextAppearance(Activity, _textAppearance);
                    txtMultiLine.SetTextColor(newclr);
                    txtMultiLine.SetSingleLine(false);
                    // Memo fields show at least three lines and accept multi-line text.
                    txtMultiLine.SetMinLines(3);
                    txtMultiLine.SetEms(10);
                    if (!field.IsReadOnly)
                    {
                        txtMultiLine.Hint = "Enter Value";
                    }

                    txtMultiLine.InputType = InputTypes.TextFlagMultiLine;
                    txtMultiLine.Focusable = true;
                    txtMultiLine.FocusableInTouchMode = true;
                    txtMultiLine.Clickable = true;


                    txtMultiLine.FocusChange += OnFocusChange;

                    return txtMultiLine;
            }

            // Any control type not handled above yields null.
            return null;
        }

        /// <summary>
        /// Re-reads every calculated field from the transaction after an edit. It scans all
        /// HeaderList and HeaderReport blocks in TrxHelper._trx.Form, not only the blocks
        /// GetHeaderBlockList returned.
        /// </summary>
        private void RefreshCalculatedFields()
        {
            try
            {
                string sFieldName = "";
                // Calculated values are read back from row 0 of each HeaderList or HeaderReport block.
                // The column name is used as the key, with FieldDesc as the fallback when it is
                // empty.
                foreach (brivoNorBlockObject bl in TrxHelper._trx.Form.Blocks.Where(b => b.blockType == BlockAttributes.BlockType.HeaderList
                                                                             || b.blockType == BlockAttributes.BlockType.HeaderReport))
                {
                    foreach (BrivoNorFieldObject field in bl.Fields.Where(f => f.CtlType == FieldAttributes.ControlType.ctCalculated))
                    {
                        // For example, a field with an empty ColumnName and the FieldDesc "Total"
                        // is read from row 0 under the key "Total".
                        sFieldName = field.ColumnName;
                        if (string.IsNullOrEmpty(sFieldName))
                        {
                            sFieldName = field.FieldDesc;
                        }

                        // A calculated field with no view in this layout (a hidden field) is
                        // skipped, and the fields that follow it are still refreshed.
                        EditText txtCalculated = _llHeaderBlocks.FindViewById<EditText>(_baseId + field.FieldID);
                        if (txtCalculated != null)
                        {
                            // Only row 0 is read, the same row the controls were seeded from in
                            // BuildField.
                            txtCalculated.Text = bl.Rows[0].getKeyValue(sFieldName);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Click handler for finder and drop-down text boxes. It opens the finder only for fields
        /// TrxHelper reports as finders. Other clicks and any exception are ignored.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            try
            {
                EditText txt = ((EditText)sender);
                int fieldId = txt.Id - _baseId;
                if (TrxHelper.IsFinderField(fieldId))
                {
                    InitiateFinder(fieldId, txt);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Shared focus handler for text, date, finder and memo controls. Gaining focus opens a
        /// finder for finder fields. Losing focus saves the text and then refreshes calculated
        /// fields.
        /// </summary>
        private void OnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            try
            {
                // The flag is shared by all fields, so the first focus event after a load is
                // dropped whichever field raises it, whether focus is gained or lost.
                if (_isInitialLoad)
                {
                    //prevent the call below from calling control change on first pass as it fires off onload.
                    _isInitialLoad = false;
                }
                else
                {
                    EditText txt = ((EditText)sender);
                    int fieldId = txt.Id - _baseId;
                    if (e.HasFocus)
                    {
                        if (TrxHelper.IsFinderField(fieldId))
                        {
                            InitiateFinder(fieldId, txt);
                        }
                    }
                    else
                    {
                        // For a finder field, losing focus also saves the text currently shown,
                        // which SelectFinderItem has set.
                        if (!TrxHelper.UpdateFieldValue(fieldId, txt.Text))
                        {
                            // When the update fails, TrxHelper's error message is rethrown so that
                            // the catch below can show it in the error dialog.
                            throw new Exception(TrxHelper._errorMessage);
                        }

                        //refresh calculated fields
                        this.RefreshCalculatedFields();
                    }
                }
            }
            catch (Exception ex)
            {
                // This handler appends to _lastErrorMessage rather than replacing it, then shows
                // the activity's error dialog.
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage += ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        /// <summary>
        /// Saves a switch change as the bool's string form, "True" or "False", which bool.TryParse
        /// reads back in BuildField. The result of UpdateFieldValue is not checked here.
        /// </summary>
        private void CheckBox_CheckedChange(Object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                Switch swBooleanField = (Switch)sender;
                TrxHelper.UpdateFieldValue(swBooleanField.Id - _baseId, swBooleanField.Checked.ToString());
                //refresh calculated fields
                this.RefreshCalculatedFields();

            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                // Here the last error message is replaced, not appended to.
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        private void CalendarText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // _isCalendarOpen stops a focus change and a click on the same field from opening two
            // pickers. It is reset when a date is chosen or the picker is cancelled.
            if (e.HasFocus && !_isCalendarOpen)
            {
                //calendar onfocus
                try
                {
                    _isCalendarOpen = true;

                    // The flag is already set, so a click arriving while this picker shows opens
                    // nothing.
                    WFAndroidMobile.Dialogs.DatePickerFragment dateFrag = new WFAndroidMobile.Dialogs.DatePickerFragment();
                    dateFrag.DateSelected += Calendar_DateSelected;
                    dateFrag.Cancelled += (s, a) => _isCalendarOpen = false;
                    // This picker cannot be dismissed with the back key or by touching outside it.
                    // The click path leaves its picker cancelable.
                    dateFrag.Cancelable = false;
                    // Passes the field's view id so Calendar_DateSelected can find the field
                    // again.
                    dateFrag._callerId = ((EditText)sender).Id;

                    FragmentManager frgMgr = Activity.SupportFragmentManager;

                    dateFrag.Show(frgMgr, "datePicker");
                }
                catch (Exception)
                {
                    //no implementation needed
                }
            }
        }
        /// <summary>
        /// Click path for date fields, guarded by the same _isCalendarOpen flag as the focus path.
        /// </summary>
        private void CalendarText_Click(object sender, EventArgs e)
        {
            if (!_isCalendarOpen)
            {
                _isCalendarOpen = true;
                WFAndroidMobile.Dialogs.DatePickerFragment dateFrag = new WFAndroidMobile.Dialogs.DatePickerFragment();
                dateFrag.DateSelected += Calendar_DateSelected;
                dateFrag.Cancelled += (s, a) => _isCalendarOpen = false;

                dateFrag._callerId = ((EditText)sender).Id;

                FragmentManager frgMgr = Activity.SupportFragmentManager;

                dateFrag.Show(frgMgr, "datePicker");
            }

        }
        /// <summary>
        /// Finds the target field by the id carried in the sender's Tag, searching the whole
        /// activity rather than only _llHeaderBlocks.
        /// </summary>
        private void Calendar_DateSelected(object sender, DateSelectedEventArgs e)
        {

            var txtDate = Activity.FindViewById<EditText>(Convert.ToInt32(((DatePicker)sender).Tag));
            // Month is raised by one and the parts are zero-padded. For example, year 2, month 0
            // and day 5 become "0002/01/05".
            txtDate.Text = ConvertToString(e.Year, 4) + "/" + ConvertToString(e.Month + 1, 2) + "/" + ConvertToString(e.Day, 2);

            // The saved text has the same yyyy/MM/dd layout BuildField shows for parsed dates.
            TrxHelper.UpdateFieldValue(txtDate.Id - _baseId, txtDate.Text);

            //refresh calculated fields
            this.RefreshCalculatedFields();

            // Lets a later click or focus open a new picker.
            this._isCalendarOpen = false;
        }

        /// <summary>
        /// Left-pads with zeros up to minLength and never truncates. ConvertToString(7, 2) gives
        /// "07", and (123, 2) gives "123". A minLength of zero or less adds nothing.
        /// </summary>
        private string ConvertToString(int value, int minLength)
        {
            string sRet = "";
            sRet = value.ToString();
            while (sRet.Length < minLength)
            {
                sRet = "0" + sRet;
            }

            return sRet;
        }

        /// <summary>
        /// Reads the field id from a tag such as "btn12", giving 12. That number is used as a field
        /// id directly, with no _baseId offset. A tag that is not numeric after "btn" is removed
        /// makes Convert.ToInt32 throw.
        /// </summary>
        private void finderButtonClick(Object sender, EventArgs e)
        {
            int fieldId = Convert.ToInt32(((ImageView)sender).Tag.ToString().Replace("btn", ""));
            InitiateFinder(fieldId, (ImageView)sender);
        }

        /// <summary>
        /// Opens the finder popup for a field id, passing this fragment and the requesting view to
        /// TrxHelper.LoadFinder. A progress dialog shows while the popup loads.
        /// </summary>
        public void InitiateFinder(int fieldID, View txtBox)
        {
            try
            {
                GlobalHelper.ShowProgressDialog(Activity);
                bool bFound = false;
                // Searches every block of the form, not only header blocks, and the first field
                // with a matching id wins.
                foreach (brivoNorBlockObject headerBlock in TrxHelper._trx.Form.Blocks)
                {
                    foreach (BrivoNorFieldObject field in headerBlock.Fields)
                    {
                        if (field.FieldID == fieldID)

                        {
                            TrxHelper.LoadFinder(headerBlock.BlockID, fieldID, 0, this, txtBox);
                            // The popup is centred over the header layout, shifted 16 down.
                            TrxHelper._finderPopup.ShowAtLocation(this._llHeaderBlocks, GravityFlags.Center, 0, 16);
                            bFound = true;
                            break;

                        }
                    }

                    // Leaves the outer loop after the first match. When no field matches, nothing
                    // is shown.
                    if (bFound)
                    {
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                // On failure, the progress dialog is hidden, the error is appended to the last
                // error message, and the error dialog is shown.
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage += ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }

            // Also runs after the catch, so the progress dialog is hidden on every path.
            GlobalHelper.HideProgressDialog();
        }
        /// <summary>
        /// Applies the item chosen in the finder popup. It uses TrxHelper._finderFieldID to find
        /// the control, shows the item's first property value, saves it and updates related field
        /// values in row 0.
        /// </summary>
        public void SelectFinderItem()
        {
            try
            {
                EditText txtFinder = _llHeaderBlocks.FindViewById<EditText>(_baseId + TrxHelper._finderFieldID);
                // Only the first property of the selected item becomes the field's value.
                txtFinder.Text = TrxHelper._finderSelectedItem.properties.First().Value;
                TrxHelper.UpdateFieldValue(TrxHelper._finderFieldID, txtFinder.Text);
                // Receives the layout and _baseId so related fields can be located by the same id
                // offset.
                TrxHelper.UpdateRelationalValues(this._llHeaderBlocks, _baseId, 0);
                TrxHelper._finderPopup.Dismiss();
                // Cleared last, because the lines above read _finderFieldID and
                // _finderSelectedItem.
                TrxHelper.ClearFinder();

            }
            catch (Exception ex)
            {
                // Errors here are written to the TrxHelper log and not shown to the user. If an
                // earlier step throws, the popup is not dismissed.
                string sMsg = ex.Message;
                if (ex.InnerException != null)
                {
                    sMsg = sMsg + "Inner: " + ex.InnerException.Message;
                }
                TrxHelper.AddToLog("Function SelectFinderItem - Error: " + sMsg);
                sMsg = TrxHelper.ReadFromLog();
            }
        }
    }
}
