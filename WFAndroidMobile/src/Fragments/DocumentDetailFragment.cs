/*
 * Shows the detail sections of the current workflow transaction as read-only lists of rows.
 * OnActivityCreated runs the steps in order: LoadBlockData copies the detail-type blocks from
 * WorkflowBase.ViewModel_WFTransaction.Transaction.Form, SortDetailBlockList orders them,
 * LoadFormattingOptions picks text sizes and border width for phone or tablet, and BuildUI
 * inflates one view per block into _llDetailBlocks. BuildBlock adds a numbered card for each row,
 * with a label and value per field, then running totals for fields marked HasTotal. BuildField
 * turns one value into a text view or check box according to its control type. The _is flags let
 * the same instance skip steps it has already done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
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
    public class DocumentDetailFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Container from the tabtransactiondetails layout; BuildBlock appends one inflated block
        /// view to it per detail block, in list order.
        /// </summary>
        LinearLayout _llDetailBlocks;
        /// <summary>
        /// Starting text appearance; LoadFormattingOptions replaces it and _textAppearanceBig
        /// before BuildUI first runs, so these starting values are not used on the first build.
        /// </summary>
        int _textAppearance = 16843087;
        int _textAppearanceBig = Android.Resource.Attribute.TextAppearanceLarge;
        
        /// <summary>
        /// Detail blocks to render, filled by LoadBlockData and reordered in place by
        /// SortDetailBlockList.
        /// </summary>
        List<brivoNorBlockObject> _detailBlockList;
        /// <summary>
        /// These flags live on the fragment instance, so a later OnActivityCreated on the same
        /// instance skips loading, sorting and formatting but still rebuilds the UI into the new
        /// view. Without _isLoaded the list would grow, because LoadBlockData appends without
        /// clearing.
        /// </summary>
        bool _isLoaded = false;
        bool _isSorted = false;
        bool _isFormatted = false;

        /// <summary>
        /// Set by LoadFormattingOptions; used as padding for the block details, each row card, the
        /// row number and each total line.
        /// </summary>
        int _borderWidth = 0;
        int _itemPadding = 0;

        /// <summary>
        /// Phone or tablet; decides the text sizes and whether PhoneField or TabletField selects
        /// the fields shown.
        /// </summary>
        FormFactor _formFactor;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating through a clone bound to this themed wrapper applies the theme from
            // GlobalThemeHelper to the tab layout, as BuildBlock also does for each block.
            Context wrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            View root = inflator.CloneInContext(wrapper)
                        .Inflate(Resource.Layout.tabtransactiondetails, container, false);
            _llDetailBlocks = root.FindViewById<LinearLayout>(Resource.Id.llDetailBlocks);
            return root;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The progress dialog stays up while loading, sorting, formatting and building run
            // synchronously, and is hidden after BuildUI.
            GlobalHelper.ShowProgressDialog(Activity);
            if (!_isLoaded)
            {
                LoadBlockData();
            }

            // Sorting is skipped for zero or one block, since the order cannot change;
            // _detailBlockList is non-null here because LoadBlockData ran on this call or an
            // earlier one.
            if (!_isSorted && _detailBlockList.Count > 1)
            {
                SortDetailBlockList();
            }

            if (!_isFormatted)
            {
                LoadFormattingOptions();
            }

            BuildUI();
            GlobalHelper.HideProgressDialog();
        }

        #region "Load Data and Format"
        private void LoadBlockData()
        {
            if (_detailBlockList == null)
            {
                _detailBlockList = new List<brivoNorBlockObject>();
            }
            // Only the four detail block types are kept; every other block of the form is ignored,
            // and form order is kept until sorting.
            foreach (brivoNorBlockObject blk in WorkflowBase.ViewModel_WFTransaction.Transaction.Form.Blocks)
            {
                if (blk.blockType == BlockAttributes.BlockType.DetailGrid 
                    || blk.blockType == BlockAttributes.BlockType.DetailReport
                    || blk.blockType == BlockAttributes.BlockType.DetailList
                    || blk.blockType == BlockAttributes.BlockType.DetailSelectionGrid)
                {
                    _detailBlockList.Add(blk);
                }
            }
            _isLoaded = true;
        }


        private void SortDetailBlockList()
        {
            // Blocks with TabIndex 0 come first, ordered by RowPosition then ColumnPosition,
            // followed by blocks with TabIndex above 0, ordered by TabIndex alone. Example: A (tab
            // 0, row 2), B (tab 2), C (tab 0, row 1), D (tab 1) becomes C, A, D, B. A block with a
            // negative TabIndex matches neither query and is left out of the list.
            var untabbedBlocks = _detailBlockList.OrderBy(b => b.RowPosition).ThenBy(b => b.ColumnPosition).Where(b => b.TabIndex == 0).ToList();
            var tabbedBlocks = _detailBlockList.Where(b => b.TabIndex > 0).OrderBy(b => b.TabIndex).ToList();
            // Both queries were materialized with ToList before this, so clearing the source list
            // does not empty them.
            _detailBlockList.Clear();
            if (untabbedBlocks.Count > 0)
            {
                _detailBlockList.AddRange(untabbedBlocks);
            }
            if (tabbedBlocks.Count > 0)
            {
                _detailBlockList.AddRange(tabbedBlocks);
            }
            _isSorted = true;
        }


        private void LoadFormattingOptions()
        {
            _itemPadding = GlobalHelper.ConvertDpToPixels(20);
            _formFactor = GlobalHelper.GetFormFactor(Activity);

            // Phone gets small text with medium headers and a border of ConvertPixelsToDp(5); any
            // other form factor gets medium text with large headers and ConvertPixelsToDp(10).
            if (_formFactor == FormFactor.FORM_FACTOR_PHONE)
            {
                _textAppearance = Android.Resource.Attribute.TextAppearanceSmall;
                _textAppearanceBig = Android.Resource.Attribute.TextAppearanceMedium;
                _borderWidth = GlobalHelper.ConvertPixelsToDp(5);
            }
            else
            {
                _textAppearance = Android.Resource.Attribute.TextAppearanceMedium;
                _textAppearanceBig = Android.Resource.Attribute.TextAppearanceLarge;
                _borderWidth = GlobalHelper.ConvertPixelsToDp(10);
            }
            _isFormatted = true;
        }

        #endregion

        #region "UI"

        private void BuildUI()
        {
            foreach (brivoNorBlockObject block in _detailBlockList)
            {
                BuildBlock(block);
            }
        }

        void BuildBlock(brivoNorBlockObject block)
        {

            // The block view is inflated with attachToRoot false and is added to _llDetailBlocks
            // only at the end, after its rows and totals are filled in.
            LayoutInflater inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
            Context wrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            View blockView = inflater.CloneInContext(wrapper)
                        .Inflate(Resource.Layout.itemdetailblock, _llDetailBlocks, false);

            TextView txtBlockName = blockView.FindViewById<TextView>(Resource.Id.txtBlockName);
            // When the block is not shown in the UI, its name is cleared and the header set to
            // Gone, so it takes no space and the rows start at the top of the block.
            if (block.ShowInUI)
            {
                txtBlockName.Text = block.BlockNameLoc;
            }
            else
            {
                txtBlockName.Text = "";
                txtBlockName.Visibility = ViewStates.Gone;
            }

            LinearLayout llDetails = blockView.FindViewById<LinearLayout>(Resource.Id.llBlockDetails);
            llDetails.SetPadding(0, _borderWidth, 0, _borderWidth);

            // rowIndex numbers the row cards from 1 after the title string. totalValues sums, per
            // localized field caption, the numeric values of HasTotal fields over all rows of this
            // block.
            int rowIndex = 1;
            int fieldCount = 0;
            Dictionary<string, double> totalValues = new System.Collections.Generic.Dictionary<string, double>();
            double tempTotal = 0;
            foreach (brivoNorBlockRow row in block.Rows)
            {
                fieldCount = 0;
                LinearLayout llRow = new LinearLayout(Activity);
                LinearLayout.LayoutParams llRowParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                                        ViewGroup.LayoutParams.WrapContent);
                llRow.LayoutParameters = llRowParams;
                llRow.SetPadding(_borderWidth, _borderWidth, _borderWidth, _borderWidth);
                llRow.SetBackgroundDrawable(Activity.Resources.GetDrawable(Resource.Drawable.borderStyle1));
                llRow.Orientation = Android.Widget.Orientation.Vertical;

                TextView txtSeqNum = new TextView(Activity);
                txtSeqNum.Gravity = GravityFlags.Left;
                txtSeqNum.SetTextAppearance(Activity, _textAppearanceBig);
                txtSeqNum.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                txtSeqNum.SetPadding(_borderWidth, _borderWidth, _borderWidth, _borderWidth);
                txtSeqNum.Text = Activity.Resources.GetString(Resource.String.iosTransactionDetailFormatTitle) + rowIndex.ToString();
                llRow.AddView(txtSeqNum);
                rowIndex++;

                // Every field of the block is visited for each row. llField is added to the row
                // even when the field is skipped, leaving an empty horizontal layout in its place.
                foreach (BrivoNorFieldObject _field in block.Fields)
                {
                    LinearLayout llField = new LinearLayout(Activity);
                    llField.Orientation = Android.Widget.Orientation.Horizontal;
                    // A field is shown only when it is flagged for the current form factor and is
                    // not hidden; if _formFactor is neither phone nor tablet, no field is shown.
                    if ((_formFactor == FormFactor.FORM_FACTOR_PHONE && _field.PhoneField) ||
                        (_formFactor == FormFactor.FORM_FACTOR_TABLET && _field.TabletField))
                    {
                        if (!_field.IsHidden)
                        {
                            string fieldValue = "";
                            // The value is read by ColumnName when checkKeyValue returns non-empty
                            // text for it, and otherwise by FieldDesc.
                            if (string.IsNullOrEmpty(row.checkKeyValue(_field.ColumnName)))
                            {
                                fieldValue = row.getKeyValue(_field.FieldDesc);
                            }
                            else
                            {
                                fieldValue = row.getKeyValue(_field.ColumnName);
                            }

                            // Values that Double.TryParse rejects under the current culture, empty
                            // ones included, add nothing to the total. Totals are keyed by
                            // FieldDescLoc, so two fields with the same localized caption share
                            // one sum. Example: values 2.5 and 4 over two rows give 6.5.
                            if (_field.HasTotal)
                            {
                                tempTotal = 0;
                                if (Double.TryParse(fieldValue, out tempTotal))
                                {
                                    if (totalValues.ContainsKey(_field.FieldDescLoc))
                                    {
                                        totalValues[_field.FieldDescLoc] += tempTotal;
                                    }
                                    else
                                    {
                                        totalValues.Add(_field.FieldDescLoc, tempTotal);
                                    }
                                }
                            }
                            fieldCount++;
                            TextView lblField = new TextView(Activity);
                            lblField.Id = Resource.Id.txtLabel;
                            lblField.Gravity = GravityFlags.Left;
                            lblField.SetTextAppearance(Activity, _textAppearance);
                            lblField.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                            lblField.SetEms(10);
                            lblField.Text = _field.FieldDescLoc;
                            // Each label gets 20 dp of vertical padding, converted to pixels, and
                            // 2 pixels at each side.
                            int paddingPixel = GlobalHelper.ConvertDpToPixels(20);
                            lblField.SetPadding(2, paddingPixel, 2, paddingPixel);
                            // The label takes weight 0.6 and the value view weight 0.4 in the
                            // horizontal field row.
                            LinearLayout.LayoutParams labelParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                                        ViewGroup.LayoutParams.WrapContent, 0.6f);
                            // width, height, weight
                            llField.AddView(lblField, labelParam);

                            LinearLayout.LayoutParams fieldParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                                                                        ViewGroup.LayoutParams.WrapContent, 0.4f);
                            View fieldView = BuildField(block, _field, fieldValue);
                            // BuildField returns null for control types it does not render, and
                            // then the label stands alone.
                            if (fieldView != null)
                            {
                                llField.AddView(fieldView, fieldParam);
                            }
                        }
                    }
                    llRow.AddView(llField);
                }
                llDetails.AddView(llRow);
            }

            //Add Totals onto detail blocks
            foreach (string fieldCaption in totalValues.Keys)
            {
                // One total line per caption goes after all the row cards, in the order the
                // dictionary enumerates its keys.
                TextView txtTotal = new TextView(Activity);
                txtTotal.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent,
                                                                                         ViewGroup.LayoutParams.WrapContent);
                txtTotal.Gravity = GravityFlags.Left;
                txtTotal.SetTextAppearance(Activity, _textAppearanceBig);
                txtTotal.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.blue));
                txtTotal.SetPadding(_borderWidth, _borderWidth, _borderWidth, _borderWidth);
                // Commas in the formatted sum become dots, so a culture that writes 6,5 still
                // shows 6.5.
                txtTotal.Text = fieldCaption + " " + Activity.Resources.GetString(Resource.String.iosTransactionDetailTotalTitle) 
                                + totalValues[fieldCaption].ToString().Replace(",", ".");
                llDetails.AddView(txtTotal);
            }

            _llDetailBlocks.AddView(blockView);
        }

        View BuildField(brivoNorBlockObject block, BrivoNorFieldObject field, string stringValue)
        {
            // Text-like controls, check boxes and calculated fields each get their own kind of
            // view, and every view gets the id txtText.
            switch (field.CtlType)
            {
                case FieldAttributes.ControlType.ctTextBox:
                case FieldAttributes.ControlType.ctMemo:
                case FieldAttributes.ControlType.ctDatePicker:
                case FieldAttributes.ControlType.ctFinder:
                case FieldAttributes.ControlType.ctDropDown:
                    TextView txtValue = new TextView(Activity);
                    txtValue.Id = Resource.Id.txtText;
                    txtValue.Gravity = GravityFlags.Left;
                    txtValue.SetTextAppearance(Activity, _textAppearance);
                    txtValue.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                    txtValue.SetSingleLine(false);

                    DateTime dateValue;
                    // Only dtDate values that DateTime.TryParse accepts under the current culture
                    // are reformatted, using that culture's short date pattern.
                    if (field.FieldType == FieldAttributes.DataType.dtDate && DateTime.TryParse(stringValue, out dateValue))
                    {
                        // A date value that does not parse, an empty one included, is shown as it
                        // is by the last branch.
                        txtValue.Text = dateValue.ToShortDateString();
                    }
                    else if (field.FieldType == FieldAttributes.DataType.dtDouble)
                    {
                        // Comma decimal separators become dots, so 12,50 shows as 12.50; the rest
                        // of the string is unchanged.
                        txtValue.Text = stringValue.Replace(",", ".");
                    }
                    else
                    {
                        txtValue.Text = stringValue;
                    }

                    return txtValue;
                case FieldAttributes.ControlType.ctCheckBox:
                    CheckBox chkField = new CheckBox(Activity);
                    chkField.Id = Resource.Id.txtText;
                    chkField.Text = "";
                    // Null or empty means unchecked. Any other text goes to Convert.ToBoolean,
                    // which accepts true or false in any letter case and throws FormatException
                    // for anything else.
                    if(string.IsNullOrEmpty(stringValue))
                    {
                        chkField.Checked = false;
                    }
                    else
                    {
                        chkField.Checked = Convert.ToBoolean(stringValue);
                    }
                    
                    return chkField;
                case FieldAttributes.ControlType.ctCalculated:
                    TextView txtLabel = new TextView(Activity)
                    {
                        Id = Resource.Id.txtText,
                        Gravity = GravityFlags.Left,
                    };
                    txtLabel.SetTextAppearance(Activity, _textAppearance);
                    txtLabel.SetTextColor(Activity.Resources.GetColorStateList(Resource.Color.black));
                    txtLabel.SetSingleLine(false);

                    // Calculated fields show the stored value as it is, with no date or number
                    // reformatting.
                    txtLabel.Text = stringValue;

                    return txtLabel;

                default:
                    // For other control types this returns null, and the field shows its label
                    // alone.
                    return null;
            }
        }
        #endregion
    }
}
