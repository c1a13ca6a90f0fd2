/*
 * Builds the header tab of a transaction screen by picking the header blocks out of the current
 * transaction's form, ordering them by grid position and inflating one card per block that holds a
 * label and value line per visible field. OnActivityCreated drives a fixed order of load, sort,
 * format and then build. The three flags stop the first three steps from repeating on the same
 * fragment instance, while BuildUI runs on every call. Each value is read from the block's first
 * row, by column name with a fallback to the field description, and is rendered according to the
 * field's control type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Newtonsoft.Json;
using WFAndroidMobile.Activities;
using WFAndroidMobile.Helpers;

using WFCoreLib;
using WFCoreLib.DataModels.Generic;

namespace WFAndroidMobile.Fragments
{
    /// <summary>
    /// Shows a transaction's header blocks as label and value pairs, taken from each block's first
    /// row.
    /// </summary>
    public class DocumentHeaderFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Set in OnCreateView from the newly inflated layout, so BuildUI must run after
        /// OnCreateView or the cards have nowhere to go.
        /// </summary>
        LinearLayout _llHeaderBlocks;
        /// <summary>
        /// Only a starting value; LoadFormattingOptions replaces it with the small or medium
        /// appearance before any view is built.
        /// </summary>
        int _textAppearance = 16843087;
        
        /// <summary>
        /// Filled once by LoadBlockData and kept across view rebuilds, so later changes to the
        /// form's blocks are not picked up while _isLoaded is true.
        /// </summary>
        List<brivoNorBlockObject> _headerblockList;
        bool _isLoaded = false;
        bool _isSorted = false;
        bool _isFormatted = false;

        /// <summary>
        /// Used here only to choose the text size; unlike detail blocks, header fields are not
        /// filtered by their phone or tablet flags.
        /// </summary>
        FormFactor _formFactor;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            Context wrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            View root = inflator.CloneInContext(wrapper)
                        .Inflate(Resource.Layout.tabtrandocumentheader, container, false);
            _llHeaderBlocks = root.FindViewById<LinearLayout>(Resource.Id.llHeaderBlocks);
            return root;
        }

        /// <summary>
        /// LoadBlockData must run before the sort check, since that check reads
        /// _headerblockList.Count and the list is null until the first load.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The progress dialog wraps purely synchronous work; if any step throws,
            // HideProgressDialog below is not reached.
            GlobalHelper.ShowProgressDialog(Activity);
            if (!_isLoaded)
            {
                LoadBlockData();
            }

            // A list of zero or one block is left as it is, and _isSorted stays false, so the
            // check simply repeats on the next call.
            if (!_isSorted && _headerblockList.Count > 1)
            {
                SortHeaderBlockList();
            }

            if (!_isFormatted)
            {
                LoadFormattingOptions();
            }

            BuildUI();
            GlobalHelper.HideProgressDialog();
        }

        #region "Load Data and Format"
        /// <summary>
        /// Only HeaderList and HeaderReport blocks are kept, in the order the form lists them,
        /// until the sort runs.
        /// </summary>
        private void LoadBlockData()
        {
            if (_headerblockList == null)
            {
                _headerblockList = new List<brivoNorBlockObject>();
            }
            foreach (brivoNorBlockObject blk in WorkflowBase.ViewModel_WFTransaction.Transaction.Form.Blocks)
            {
                if (blk.blockType == BlockAttributes.BlockType.HeaderList
                    || blk.blockType == BlockAttributes.BlockType.HeaderReport)
                {
                    _headerblockList.Add(blk);
                }
            }
            _isLoaded = true;
        }

        private void SortHeaderBlockList()
        {
            // The list is rebuilt sorted by row and then column, and replaces the old list instead
            // of changing it in place.
            _headerblockList = _headerblockList.OrderBy(b => b.RowPosition).ThenBy(b => b.ColumnPosition).ToList();
            _isSorted = true;
        }

        private void LoadFormattingOptions()
        {
            _formFactor = GlobalHelper.GetFormFactor(Activity);

            // Any form factor other than phone, tablet included, gets the medium text appearance.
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

        #endregion

        #region "UI"

        private void BuildUI()
        {
            foreach (brivoNorBlockObject block in _headerblockList)
            {
                BuildBlock(block);
            }
        }

        void BuildBlock(brivoNorBlockObject block)
        {

            LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            Context wrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            // Inflated with attachToRoot false, so the card joins _llHeaderBlocks only through the
            // explicit AddView further down.
            View blockView = inflater.CloneInContext(wrapper)
                        .Inflate(Resource.Layout.itemheaderblock, _llHeaderBlocks, false);

            TextView txtBlockName = blockView.FindViewById<TextView>(Resource.Id.txtBlockName);
            if (block.ShowInUI)
            {
                txtBlockName.Text = block.BlockNameLoc;
            }
            else
            {
                txtBlockName.Text = "";
                txtBlockName.Visibility = ViewStates.Gone;
            }

            // Field lines go into this container, not into _llHeaderBlocks directly.
            LinearLayout llItems = blockView.FindViewById<LinearLayout>(Resource.Id.llBlockItems);

            // A freshly inflated layout is normally empty. The block is added to the screen only
            // inside this branch.
            if (llItems.ChildCount == 0)
            {
                int itemCount = 0;
                foreach (BrivoNorFieldObject field in block.Fields)
                {
                    // A hidden field adds no line at all, so the visible fields close up with no
                    // gaps.
                    if (!field.IsHidden)
                    {

                        LinearLayout llField = new LinearLayout(Activity);
                        TextView lblField = new TextView(Activity);
                        lblField.Gravity = GravityFlags.Left;
                        lblField.SetTextAppearance(Activity, _textAppearance);
                        lblField.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                        lblField.Text = field.FieldDescLoc;
                        // The vertical padding is 20 dp converted to pixels for the screen, while
                        // the horizontal padding of 2 is passed as raw pixels.
                        int paddingPixel = GlobalHelper.ConvertDpToPixels(20);
                        lblField.SetPadding(2, paddingPixel, 2, paddingPixel);
                        // The 0.6 and 0.4 weights split the line so the label takes 60% and the
                        // value 40%.
                        LinearLayout.LayoutParams labelParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                                ViewGroup.LayoutParams.WrapContent, 0.6f);
                        // width, height, weight
                        llField.AddView(lblField, labelParam);

                        LinearLayout.LayoutParams fieldParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                                    ViewGroup.LayoutParams.WrapContent, 0.4f);
                        // BuildField reads the value itself; a null return leaves the label on its
                        // own in the line.
                        View fieldView = BuildField(block, field);
                        if (fieldView != null)
                        {
                            llField.AddView(fieldView, fieldParam);
                        }
                        itemCount++;
                        llItems.AddView(llField);

                    }
                }
                // The card is added after its fields are built, so a block whose fields are all
                // hidden still shows a card holding only its name, if ShowInUI is set.
                _llHeaderBlocks.AddView(blockView);
            }
        }

        View BuildField(brivoNorBlockObject block, BrivoNorFieldObject field)
        {
            // The value comes from the first row. For example, if checkKeyValue returns an empty
            // value for ColumnName, getKeyValue is called with FieldDesc as the key instead.
            string value = "";
            // Header blocks read only Rows[0]. A block with no rows throws here.
            if (string.IsNullOrEmpty(block.Rows[0].checkKeyValue(field.ColumnName)))
            {
                value = block.Rows[0].getKeyValue(field.FieldDesc);
            }
            else
            {
                value = block.Rows[0].getKeyValue(field.ColumnName);
            }

            switch (field.CtlType)
            {
                case FieldAttributes.ControlType.ctTextBox:
                case FieldAttributes.ControlType.ctMemo:
                case FieldAttributes.ControlType.ctDatePicker:
                case FieldAttributes.ControlType.ctFinder:
                case FieldAttributes.ControlType.ctDropDown:
                    TextView txtText = new TextView(Activity);
                    txtText.Gravity = GravityFlags.Left;
                    txtText.SetTextAppearance(Activity, _textAppearance);
                    txtText.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                    txtText.SetSingleLine(false);
                    txtText.SetEms(10);
                    DateTime dateValue;
                    // A date field that parses is shown as a short date in the current culture.
                    // Unlike the detail view, other values are shown as stored, with no
                    // comma-to-dot change for numbers.
                    if (field.FieldType == FieldAttributes.DataType.dtDate && DateTime.TryParse(value, out dateValue))
                    {
                        txtText.Text = dateValue.ToShortDateString();
                    }
                    else
                    {
                        txtText.Text = value;
                    }
                    
                    return txtText;
                case FieldAttributes.ControlType.ctCheckBox:
                    TextView txtCheckbox = new TextView(Activity);
                    txtCheckbox.Gravity = GravityFlags.Left;
                    txtCheckbox.SetTextAppearance(Activity, _textAppearance);
                    txtCheckbox.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                    txtCheckbox.SetSingleLine(false);
                    txtCheckbox.SetEms(10);
                    // Boolean.TryParse accepts only "True" or "False", ignoring case and
                    // surrounding white space, so a value such as "1" or "Y" ends up false.
                    bool blnChecked = false;
                    // A value that fails to parse, null included, counts as unchecked.
                    Boolean.TryParse(value, out blnChecked);
                    if (blnChecked)
                    {
                        txtCheckbox.Text = "Yes";
                    }
                    else
                    {
                        txtCheckbox.Text = "No";
                    }
                    // This overwrites the Yes/No text above, so the label shows "True" or "False".
                    txtCheckbox.Text = blnChecked.ToString();
                   
                    return txtCheckbox;
                // A calculated field shows its stored text unchanged, even when its FieldType is a
                // date.
                case FieldAttributes.ControlType.ctCalculated:
                    TextView txtLabel = new TextView(Activity)
                    {
                        Gravity = GravityFlags.Left,
                    };
                    txtLabel.SetTextAppearance(Activity, _textAppearance);
                    txtLabel.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                    txtLabel.SetSingleLine(false);
                    txtLabel.SetEms(10);
                    txtLabel.Text = value;

                    return txtLabel;
                // Any other control type returns null, so only the field's caption is shown.
                default:
                    return null;
            }
        }
        #endregion
    }
}
