/*
 * Keeps one workflow transaction and the state of its lookup ("finder") popup in static fields
 * shared by every screen. LoadTrx copies the form, routing data and action lists from a service
 * transaction into these fields. Form fragments then read blocks and fields, write values into
 * block rows through UpdateFieldValue, which reruns formulas, and check them with ValidateInput,
 * ValidateRow and ValidateTransaction. LoadFinder fetches lookup data for a field and either
 * matches an initial value or builds a filterable popup whose selection calls back into the owning
 * fragment. RouteNewTransaction validates, enforces the comment, attachment and signature rules,
 * sends the transaction, clears the state and shows a status dialog. LoadTrx must run before the
 * form functions, and ClearTrx and ClearFinder reset the shared fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using WFAndroidMobile.Adapters;
using WFAndroidMobile.Fragments;
using WFCoreLib;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;
using WFCoreLib.ViewModels.Generic;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace WFAndroidMobile.Helpers
{
    /// <summary>
    /// All state is static, so it belongs to the process rather than to a screen. It lives until
    /// ClearTrx runs or a later LoadTrx overwrites it.
    /// </summary>
    public static class TrxHelper
    {
        #region Properties

        /// <summary>
        /// The transaction being built. It is set by LoadTrx and nulled by ClearTrx. The form and
        /// block methods read _trx.Form.Blocks without checking for null, so they need a loaded
        /// transaction.
        /// </summary>
        public static brivoNorTransactionNew _trx;

        /// <summary>
        /// Process ID of the loaded transaction. It is -1 after ClearTrx, and IsTrxLoaded requires
        /// it to be at least 1. It is also passed as text to the finder service.
        /// </summary>
        public static int _processID;
        /// <summary>
        /// Activity ID from LoadTrx. It is -1 after ClearTrx, and IsTrxLoaded requires it to be at
        /// least 1.
        /// </summary>
        public static int _activityID;
        /// <summary>
        /// Form ID from LoadTrx. It is -1 after ClearTrx, and IsTrxLoaded requires it to be at
        /// least 1.
        /// </summary>
        public static int _formID;
        /// <summary>
        /// Role passed to LoadTrx. It is sent to the finder service and returned for a "[roleid]"
        /// default value. It is empty after ClearTrx, which IsTrxLoaded treats as not loaded.
        /// </summary>
        public static string _role;

        /// <summary>
        /// Action bar entries taken from the source transaction. IsTrxLoaded needs at least one
        /// entry.
        /// </summary>
        public static ObservableCollection<brivoNorActionBarList> _actions;
        /// <summary>
        /// Routing rules of the current activity. RouteNewTransaction checks them for forced
        /// comments, attachments and signatures. When this is null, none of those rules are
        /// applied.
        /// </summary>
        public static ObservableCollection<RoutingAction> _routingActions;

        /// <summary>
        /// Plain-text trace built up by AddToLog. ClearTrx does not touch it, so it keeps growing
        /// across transactions.
        /// </summary>
        public static string _log;
        /// <summary>
        /// Failure text appended by the two update methods. Only ClearTrx resets it, so the
        /// messages from several failed updates run together.
        /// </summary>
        public static string _errorMessage;

        // Used for loading and displaying of Finders
        public static int _finderFieldID;
        /// <summary>
        /// Code of the field the finder was opened for. UpdateRelationalValues compares each
        /// field's RelationshipField against this value after trimming both.
        /// </summary>
        public static string _finderFieldCode;
        /// <summary>
        /// Block of the field the finder was opened for. It is -1 when no finder is active.
        /// </summary>
        public static int _finderBlockID;
        /// <summary>
        /// Finder view model. Its Finder collection keeps the full, unfiltered result list that the
        /// filter handler searches on each keystroke.
        /// </summary>
        public static vmWfFinderObject _finder;
        /// <summary>
        /// Reset to null by ClearTrx and ClearFinder.
        /// </summary>
        public static Dictionary<int, string> _finderRelations;
        /// <summary>
        /// Popup built by the interactive LoadFinder. The filter handler finds the list view
        /// through it, and the click handler dismisses it.
        /// </summary>
        public static PopupWindow _finderPopup;
        /// <summary>
        /// Item chosen in the finder. LoadFinder first sets it to an empty object, then replaces it
        /// on a match or a click. The relational updates read its properties by each field's
        /// RelationGetValue.
        /// </summary>
        public static brivoNorFinderObject _finderSelectedItem;
        /// <summary>
        /// Adapter currently attached to the finder list. The filter handler replaces it on every
        /// change, so click positions always index the list that is shown.
        /// </summary>
        static FinderArrayAdapter _finderAdapter;
        /// <summary>
        /// Fragment that opened the popup. The click handler calls SelectFinderItem on it when it
        /// is exactly a CreateHeaderFragment or a CreateDetailFragment.
        /// </summary>
        public static Fragment _finderFragment;
        /// <summary>
        /// Set to true when popup data arrives and to false once an item is clicked. ClearFinder
        /// and ClearTrx leave it unchanged.
        /// </summary>
        public static bool _finderIsNew;
        /// <summary>
        /// Activity of the opening fragment. It is used to inflate the popup, to build adapters and
        /// to show the error dialog.
        /// </summary>
        public static Context _finderContext;

        #endregion

        #region Transaction Type Functions

        /// <summary>
        /// Stores the IDs and role, then builds a new transaction that shares the source's
        /// RoutingData and Form objects by reference. Returns an empty string on success. On
        /// failure it returns the exception message with any inner message appended directly, with
        /// no separator, and also writes that text to the log.
        /// </summary>
        public static string LoadTrx(int processID, int activityID, int FormID, string Role, brivoNorTransaction trx)
        {
            string result = "";

            try
            {
                _processID = processID;
                _activityID = activityID;
                _formID = FormID;
                _role = Role;

                // A fresh object is built, so attachments on the source transaction are not
                // carried over. The attachment list always starts empty.
                _trx = new brivoNorTransactionNew();
                _trx.RoutingData = trx.RoutingData;
                _trx.Form = trx.Form;
                _trx.AttachmentList = new ObservableCollection<brivoNorAttachmentList>();

                _actions = trx.ActionBarList;
                _routingActions = trx.ActivityActions;

                // Every block is given a non-null Rows collection. Later code such as ValidateRow
                // and LoadFinder reads or indexes block.Rows without checking for null.
                foreach (brivoNorBlockObject block in _trx.Form.Blocks)
                {
                    if (block.Rows == null)
                    {
                        block.Rows = new ObservableCollection<brivoNorBlockRow>();
                    }
                }

            }
            catch (Exception ex)
            {
                result = ex.Message;
                if (ex.InnerException != null)
                {
                    result += ex.InnerException.Message;
                }

                AddToLog("Function LoadTrx - Error: " + result);
            }

            return result;
        }

        /// <summary>
        /// Resets all transaction and finder fields to -1, "" or null, after which IsTrxLoaded
        /// returns false. _log and _finderIsNew are kept. RouteNewTransaction calls this after a
        /// successful route.
        /// </summary>
        public static void ClearTrx()
        {
            _trx = null;
            _processID = -1;
            _activityID = -1;
            _formID = -1;
            _role = "";
            _actions = null;
            _routingActions = null;
            _errorMessage = "";
            _finder = null;
            _finderRelations = null;
            _finderPopup = null;
            _finderSelectedItem = null;
            _finderFieldID = -1;
            _finderBlockID = -1;
            _finderFieldCode = "";
            _finderAdapter = null;
            _finderFragment = null;
            _finderContext = null;

        }

        /// <summary>
        /// Resets only the finder fields and keeps the transaction. It runs at the start of each
        /// LoadFinder and after a finder item is picked.
        /// </summary>
        public static void ClearFinder()
        {
            _finder = null;
            _finderRelations = null;
            _finderPopup = null;
            _finderSelectedItem = null;
            _finderFieldID = -1;
            _finderBlockID = -1;
            _finderFieldCode = "";
            _finderAdapter = null;
            _finderFragment = null;
            _finderContext = null;
        }

        /// <summary>
        /// Returns true only when all three IDs are at least 1, the role is not blank, there is at
        /// least one action, and the transaction has routing data, a form with at least one block,
        /// and an attachment list. For example, after a successful LoadTrx(5, 2, 9, "R1", trx) with
        /// one action and one block it returns true. After ClearTrx the _processID of -1 fails the
        /// first range check.
        /// </summary>
        public static bool IsTrxLoaded()
        {
            if (GenralHelpers.IsInteger(_processID.ToString()) == false)
            {
                return false;
            }
            if (_processID < 1)
            {
                return false;
            }
            if (GenralHelpers.IsInteger(_activityID.ToString()) == false)
            {
                return false;
            }
            if (_activityID < 1)
            {
                return false;
            }
            if (GenralHelpers.IsInteger(_formID.ToString()) == false)
            {
                return false;
            }
            if (_formID < 1)
            {
                return false;
            }
            if (_role.Trim() == "")
            {
                return false;
            }
            if (_actions == null)
            {
                return false;
            }
            if (_actions.Count == 0)
            {
                return false;
            }
            if (_trx == null)
            {
                return false;
            }
            if (_trx.RoutingData == null)
            {
                return false;
            }
            if (_trx.Form == null)
            {
                return false;
            }
            if (_trx.Form.Blocks == null)
            {
                return false;
            }
            if (_trx.Form.Blocks.Count == 0)
            {
                return false;
            }
            if (_trx.AttachmentList == null)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Form Functions

        /// <summary>
        /// Returns the HeaderList and HeaderReport blocks in the order they appear in the form,
        /// without sorting.
        /// </summary>
        public static List<brivoNorBlockObject> GetHeaderBlockList()
        {
            AddToLog("Function GetHeaderBlockList - Start");
            List<brivoNorBlockObject> list = _trx.Form.Blocks.Where(b => b.blockType == BlockAttributes.BlockType.HeaderList || b.blockType == BlockAttributes.BlockType.HeaderReport).ToList();
            AddToLog("Function GetHeaderBlockList - End");

            return list;
        }

        /// <summary>
        /// Uses the same filter as GetHeaderBlockList. The row and column sort has no effect on the
        /// count that is returned.
        /// </summary>
        public static int GetHeaderBlockListCount()
        {
            AddToLog("Function GetHeaderBlockListCount - Start");
            List<brivoNorBlockObject> result = _trx.Form.Blocks.Where(b => b.blockType == BlockAttributes.BlockType.HeaderList || b.blockType == BlockAttributes.BlockType.HeaderReport)
                                                                .OrderBy(b => b.RowPosition).ThenBy(b => b.ColumnPosition).ToList();
            AddToLog("Function GetHeaderBlockListCount - End");

            return result.Count();
        }

        /// <summary>
        /// Returns the first DetailGrid or DetailReport block in form order, or null when there is
        /// none.
        /// </summary>
        public static brivoNorBlockObject GetDetailBlock()
        {
            foreach (brivoNorBlockObject block in _trx.Form.Blocks)
            {
                if ((block.blockType == BlockAttributes.BlockType.DetailGrid) || (block.blockType == BlockAttributes.BlockType.DetailReport))
                {
                    return block;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses First(), so unlike GetDetailBlock it throws InvalidOperationException when the form
        /// has no detail block.
        /// </summary>
        public static int GetDetailBlockID()
        {
            AddToLog("Function TrxHelper.GetDetailBlockID - Start");
            int result = _trx.Form.Blocks.Where(b => b.blockType == BlockAttributes.BlockType.DetailGrid || b.blockType == BlockAttributes.BlockType.DetailReport).First().BlockID;
            AddToLog("Function TrxHelper.GetDetailBlockID - End");
            return result;
        }

        /// <summary>
        /// Also uses First(), so it throws when the form has no DetailGrid or DetailReport block.
        /// </summary>
        public static string GetDetailBlockCode()
        {
            AddToLog("Function TrxHelper.GetDetailBlockCode - Start");
            string result = _trx.Form.Blocks.Where(b => b.blockType == BlockAttributes.BlockType.DetailGrid || b.blockType == BlockAttributes.BlockType.DetailReport).First().BlockCode;
            AddToLog("Function TrxHelper.GetDetailBlockCode - End");
            return result;
        }

        /// <summary>
        /// Returns the live Rows collection of the first detail block, not a copy, and throws when
        /// there is no detail block. After LoadTrx this collection is never null.
        /// </summary>
        public static ObservableCollection<brivoNorBlockRow> GetDetailBlockRows()
        {
            AddToLog("Function TrxHelper.GetDetailBlockRows - Start");
            ObservableCollection<brivoNorBlockRow> result = _trx.Form.Blocks.Where(b => b.blockType == BlockAttributes.BlockType.DetailGrid || b.blockType == BlockAttributes.BlockType.DetailReport).First().Rows;
            AddToLog("Function TrxHelper.GetDetailBlockRows - End");
            return result;
        }

        /// <summary>
        /// Linear search over the form's blocks. Returns the first block with a matching ID, or
        /// null.
        /// </summary>
        public static brivoNorBlockObject GetBlockByID(int blockID)
        {
            foreach (brivoNorBlockObject block in _trx.Form.Blocks)
            {
                if (block.BlockID == blockID)
                {
                    return block;
                }
            }

            return null;
        }

        /// <summary>
        /// Searches only the fields of HeaderList, HeaderReport, DetailGrid and DetailReport
        /// blocks. It returns the first match in form order, or null when no field has the ID.
        /// </summary>
        public static BrivoNorFieldObject GetFieldByID(int fieldID)
        {
            foreach (brivoNorBlockObject block in _trx.Form.Blocks)
            {
                if (block.blockType == BlockAttributes.BlockType.DetailReport || block.blockType == BlockAttributes.BlockType.HeaderReport
                    || block.blockType == BlockAttributes.BlockType.DetailGrid || block.blockType == BlockAttributes.BlockType.HeaderList)
                {
                    foreach (BrivoNorFieldObject field in block.Fields)
                    {
                        if (field.FieldID == fieldID)
                        {
                            return field;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same block filter as GetFieldByID and compares the code with ==, which is exact
        /// and case-sensitive.
        /// </summary>
        public static BrivoNorFieldObject GetFieldByCode(string fieldCode)
        {
            foreach (brivoNorBlockObject block in _trx.Form.Blocks)
            {
                if (block.blockType == BlockAttributes.BlockType.DetailReport || block.blockType == BlockAttributes.BlockType.HeaderReport
                    || block.blockType == BlockAttributes.BlockType.DetailGrid || block.blockType == BlockAttributes.BlockType.HeaderList)
                {
                    foreach (BrivoNorFieldObject field in block.Fields)
                    {
                        if (field.FieldCode == fieldCode)
                        {
                            return field;
                        }
                    }
                }
            }

            return null;
        }


        #endregion

        #region Block List Functions

        /// <summary>
        /// Appends an empty row to the block and returns its index. For a block with 3 rows it
        /// returns 3. It returns -1 when no block has the ID and creates the collection if it is
        /// missing.
        /// </summary>
        public static int InitializeNewRowAndReturnIndex(int blockID)
        {
            brivoNorBlockObject block = GetBlockByID(blockID);

            if (block != null)
            {
                if (block.Rows == null)
                {
                    block.Rows = new ObservableCollection<brivoNorBlockRow>();
                }

                block.Rows.Add(new brivoNorBlockRow());
                return block.Rows.Count - 1;
            }

            return -1;
        }

        /// <summary>
        /// Returns the stored value for the field on the given row, or the field's default value
        /// when nothing is stored there. Values are keyed by ColumnName, or by FieldDesc when
        /// ColumnName is empty. The update and validation methods use the same key rule.
        /// </summary>
        public static string GetInitialFieldValue(BrivoNorFieldObject field, int row = 0)
        {
            string result = "";
            string currentValue = "";
            string colName = field.ColumnName;

            if (string.IsNullOrEmpty(colName))
            {
                colName = field.FieldDesc;
            }

            brivoNorBlockObject block = GetBlockByID(field.BlockID);

            if (block.Rows != null)
            {
                // A row index past the end leaves currentValue empty, so the default value
                // applies.
                if (block.Rows.Count > row)
                {
                    currentValue = block.Rows[row].checkKeyValue(colName);
                }
            }

            // A field with no stored value gets its default; a stored value is kept.
            if (string.IsNullOrEmpty(currentValue) && !string.IsNullOrEmpty(field.DefaultValue))
            {
                // Tokens are found case-insensitively with Contains and replace the whole default.
                // "Hello [UserID]" returns only the user name. When several tokens are present,
                // the first in the order userid, username, roleid, today wins.
                if (field.DefaultValue.ToLower().Contains("[userid]"))
                {
                    return WorkflowBase.CurrentUserCredentials.username;
                }
                else if (field.DefaultValue.ToLower().Contains("[username]"))
                {
                    // Returns the first name and surname separated by one space.
                    return WorkflowBase.ViewModel_UserProfile.UserProfile.Fname + " " + WorkflowBase.ViewModel_UserProfile.UserProfile.Sname;
                }
                else if (field.DefaultValue.ToLower().Contains("[roleid]"))
                {
                    return _role;
                }
                else if (field.DefaultValue.ToLower().Contains("[today]"))
                {
                    // In a custom .NET format string, "/" is replaced by the current culture's
                    // date separator, so the text may not literally contain slashes.
                    return DateTime.Now.ToString("yyyy/MM/dd");
                }
                else
                {
                    return field.DefaultValue;
                }

            }

            // result is never changed from "", so this returns the stored value or an empty
            // string.
            return string.IsNullOrEmpty(currentValue) ? result : currentValue;
        }

        /// <summary>
        /// Writes to row 0, the only row header blocks use.
        /// </summary>
        public static bool UpdateFieldValue(int fieldID, string strValue)
        {
            return UpdateFieldValue(fieldID, strValue, 0);
        }

        /// <summary>
        /// Writes to row 0 with validation.
        /// </summary>
        public static bool UpdateValidateFieldValue(int fieldID, string strValue)
        {
            return UpdateValidateFieldValue(fieldID, strValue, 0);
        }

        /// <summary>
        /// Writes strValue into the field's column on the row, adding the key if it is new, then
        /// reruns the form's formulas for that row. Returns true on success. It returns false when
        /// the field is unknown, when the row index is rejected, or on any exception, whose message
        /// is appended to _errorMessage.
        /// </summary>
        public static bool UpdateFieldValue(int fieldID, string strValue, int rowNumber)
        {
            try
            {
                BrivoNorFieldObject field = GetFieldByID(fieldID);

                if (field != null)
                {
                    brivoNorBlockObject block = GetBlockByID(field.BlockID);


                    string colName = field.ColumnName;

                    if (string.IsNullOrEmpty(colName))
                    {
                        colName = field.FieldDesc;
                    }


                    // -1 is accepted as "row 0", which callers can pass for header blocks.
                    if (rowNumber == -1)
                    {
                        rowNumber = 0;
                    }

                    if (block.Rows == null)
                    {
                        block.Rows = new ObservableCollection<brivoNorBlockRow>();
                    }

                    // An empty block gets one row, so a header block always has row 0 to write
                    // into.
                    if (block.Rows.Count == 0)
                    {
                        block.Rows.Add(new brivoNorBlockRow());
                    }

                    // This check rejects only indexes more than one past the end. With 2 rows,
                    // rowNumber 5 returns false here (2 < 4). rowNumber 3 passes (2 < 2 is false),
                    // the indexer below throws, the exception is caught, and false is returned
                    // with a message.
                    if (block.Rows.Count < rowNumber - 1)
                    {
                        return false;
                    }

                    if (block.Rows[rowNumber].DoesKeyExist(colName))
                    {
                        block.Rows[rowNumber].replaceKeyValue(colName, strValue);
                    }
                    else
                    {
                        block.Rows[rowNumber].addKeyValue(colName, strValue);
                    }

                    // Formulas receive the whole form and the block's position in it. The returned
                    // row replaces the stored one, so calculated columns are up to date before the
                    // next read. Assigning through the ObservableCollection indexer raises a
                    // Replace notification.
                    block.Rows[rowNumber] = CalculationFormulas.CalculateFormulas(block.Rows[rowNumber], _trx.Form, _trx.Form.Blocks.IndexOf(block));


                    return true;
                }

            }
            catch (Exception ex)
            {
                _errorMessage += ex.Message;

                if (ex.InnerException != null)
                {
                    _errorMessage += "Inner: " + ex.InnerException.Message;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the value like UpdateFieldValue but does not rerun formulas. It validates only
        /// when the column already existed, so a first write is always accepted. On a validation
        /// failure the new value is already stored. The thrown message is caught, appended to
        /// _errorMessage, and false is returned.
        /// </summary>
        public static bool UpdateValidateFieldValue(int fieldID, string strValue, int rowNumber)
        {
            try
            {
                bool isNew = false;
                BrivoNorFieldObject field = GetFieldByID(fieldID);

                if (field != null)
                {
                    brivoNorBlockObject block = GetBlockByID(field.BlockID);


                    string colName = field.ColumnName;

                    if (string.IsNullOrEmpty(colName))
                    {
                        colName = field.FieldDesc;
                    }


                    if (rowNumber == -1)
                    {
                        rowNumber = 0;
                    }

                    if (block.Rows == null)
                    {
                        block.Rows = new ObservableCollection<brivoNorBlockRow>();
                    }

                    if (block.Rows.Count == 0)
                    {
                        block.Rows.Add(new brivoNorBlockRow());
                    }

                    if (block.Rows.Count < rowNumber - 1)
                    {
                        return false;
                    }

                    if (block.Rows[rowNumber].DoesKeyExist(colName))
                    {
                        block.Rows[rowNumber].replaceKeyValue(colName, strValue);
                    }
                    else
                    {
                        isNew = true;
                        block.Rows[rowNumber].addKeyValue(colName, strValue);
                    }

                    // For example, if the column already holds "5" and "abc" is written to an
                    // integer field, the row keeps "abc" and the method returns false.
                    if (isNew == false)
                    {
                        string result = ValidateInput(field, strValue);

                        if (result.Trim() != "")
                        {
                            throw new Exception(result);
                        }
                    }


                    return true;
                }

            }
            catch (Exception ex)
            {
                _errorMessage += ex.Message;

                if (ex.InnerException != null)
                {
                    _errorMessage += "Inner: " + ex.InnerException.Message;
                }
            }

            return false;
        }

        /// <summary>
        /// After a finder selection, this fills every field in the four supported block types whose
        /// RelationshipField matches _finderFieldCode. _finderFieldCode and _finderSelectedItem
        /// must be set first. The same rowNumber is used for all matching fields, and each write
        /// goes through UpdateFieldValue, so formulas rerun once per field.
        /// </summary>
        public static void UpdateRelationalValues(int rowNumber)
        {

            foreach (brivoNorBlockObject block in _trx.Form.Blocks)
            {
                if (block.blockType == BlockAttributes.BlockType.HeaderList || block.blockType == BlockAttributes.BlockType.HeaderReport
                                || block.blockType == BlockAttributes.BlockType.DetailGrid || block.blockType == BlockAttributes.BlockType.DetailReport)
                {
                    if (block.Rows != null)
                    {
                        foreach (BrivoNorFieldObject field in block.Fields)
                        {
                            // The relationship field is compared after trimming both sides. A
                            // matching field is filled from the selected item's
                            // RelationGetValue property on the row of the finder field.
                            if (string.IsNullOrEmpty(field.RelationshipField) == false && field.RelationshipField.Trim() == _finderFieldCode.Trim())
                            {
                                UpdateFieldValue(field.FieldID, _finderSelectedItem.properties[field.RelationGetValue], rowNumber);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Works like the row-only overload but also copies each value into the EditText whose view
        /// ID is baseId plus the field ID inside ContentView. Any failure is replaced by one
        /// generic exception, and the original message is lost.
        /// </summary>
        public static void UpdateRelationalValues(View ContentView, int baseId, int rowNumber)
        {
            try
            {
                foreach (brivoNorBlockObject block in _trx.Form.Blocks)
                {
                    if (block.blockType == BlockAttributes.BlockType.HeaderList || block.blockType == BlockAttributes.BlockType.HeaderReport
                                    || block.blockType == BlockAttributes.BlockType.DetailGrid || block.blockType == BlockAttributes.BlockType.DetailReport)
                    {
                        if (block.Rows != null)
                        {
                            foreach (BrivoNorFieldObject field in block.Fields)
                            {
                                if (string.IsNullOrEmpty(field.RelationshipField) == false && field.RelationshipField.Trim() == _finderFieldCode.Trim())
                                {
                                    // A missing RelationGetValue key in the selected item's
                                    // properties throws here and becomes the generic error
                                    // below. Only the row being edited is filled.
                                    {
                                        UpdateFieldValue(field.FieldID, _finderSelectedItem.properties[field.RelationGetValue], rowNumber);

                                        // Editable views are found by ID baseId + FieldID. With
                                        // baseId 1000 and FieldID 42 the ID is 1042, so a view
                                        // that is not found is skipped.
                                        var textBox = ContentView.FindViewById<EditText>(baseId + field.FieldID);
                                        if (textBox != null)
                                        {
                                            textBox.Text = _finderSelectedItem.properties[field.RelationGetValue];
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw new Exception("Updating of relational values failed.");
            }
        }

        /// <summary>
        /// Returns an empty string when the value is valid. Otherwise it returns the failure
        /// messages joined with no separator. An empty value is checked only against IsRequired,
        /// and the type and range checks are skipped.
        /// </summary>
        public static string ValidateInput(BrivoNorFieldObject field, string fieldValue)
        {
            StringBuilder sResult = new StringBuilder();

            if (string.IsNullOrEmpty(fieldValue))
            {
                if (field.IsRequired)
                {
                    sResult.Append("The field ");
                    sResult.Append(field.FieldDescLoc);
                    sResult.Append(" is required but has no value.");
                }
                return sResult.ToString();
            }

            string colName = field.ColumnName;

            if (string.IsNullOrEmpty(colName))
            {
                colName = field.FieldDesc;
            }

            // The check depends on FieldType. Boolean, date, double and integer values are parsed
            // and then, except for booleans, range-checked with MinValue and MaxValue. Other types
            // are checked by control type below.
            switch (field.FieldType)
            {
                case FieldAttributes.DataType.dtBoolean:
                    if (GenralHelpers.IsBoolean(fieldValue) == false)
                    {
                        sResult.Append("The value for field ");
                        sResult.Append(field.FieldDescLoc);
                        sResult.Append(" dit not return a true/false result.");
                    }
                    break;

                case FieldAttributes.DataType.dtDate:
                    if (GenralHelpers.IsDateTime(fieldValue) == false)
                    {
                        sResult.Append("The value for field ");
                        sResult.Append(field.FieldDescLoc);
                        sResult.Append(" dit not return a date result.");
                    }
                    else
                    {
                        // The date checks can both fail, and each adds its own message.
                        if (GenralHelpers.DoMinValidation(field.MinValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be before ");
                            sResult.Append(field.MinValue);
                            sResult.Append(".");
                        }

                        if (GenralHelpers.DoMaxValidation(field.MaxValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be after ");
                            sResult.Append(field.MaxValue);
                            sResult.Append(".");
                        }

                    }
                    break;
                case FieldAttributes.DataType.dtDouble:
                    if (GenralHelpers.IsDouble(fieldValue) == false)
                    {
                        sResult.Append("The value for field ");
                        sResult.Append(field.FieldDescLoc);
                        sResult.Append(" dit not return a double result.");
                    }
                    else
                    {
                        if (GenralHelpers.DoMinValidation(field.MinValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be less than ");
                            sResult.Append(field.MinValue);
                            sResult.Append(".");
                        }

                        if (GenralHelpers.DoMaxValidation(field.MaxValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be more than ");
                            sResult.Append(field.MaxValue);
                            sResult.Append(".");
                        }

                    }
                    break;
                case FieldAttributes.DataType.dtInteger:
                    if (GenralHelpers.IsInteger(fieldValue) == false)
                    {
                        sResult.Append("The value for field ");
                        sResult.Append(field.FieldDescLoc);
                        sResult.Append(" dit not return a integer result.");
                    }
                    else
                    {
                        if (GenralHelpers.DoMinValidation(field.MinValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be less than ");
                            sResult.Append(field.MinValue);
                            sResult.Append(".");
                        }

                        if (GenralHelpers.DoMaxValidation(field.MaxValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be more than ");
                            sResult.Append(field.MaxValue);
                            sResult.Append(".");
                        }

                    }
                    break;
                default:
                    // Date pickers whose data type is not a date still get the date parse. They
                    // run both the plain min and max checks and the "Calc" variants, so one bad
                    // value can add two "before" or two "after" messages.
                    if (field.CtlType == FieldAttributes.ControlType.ctDatePicker)
                    {
                        if (GenralHelpers.IsDateTime(fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" dit not return a date result.");
                        }
                        else
                        {
                            if (GenralHelpers.DoMinValidation(field.MinValue, fieldValue) == false)
                            {
                                sResult.Append("The value for field ");
                                sResult.Append(field.FieldDescLoc);
                                sResult.Append(" cannot be before ");
                                sResult.Append(field.MinValue);
                                sResult.Append(".");
                            }

                            if (GenralHelpers.DoMaxValidation(field.MaxValue, fieldValue) == false)
                            {
                                sResult.Append("The value for field ");
                                sResult.Append(field.FieldDescLoc);
                                sResult.Append(" cannot be after ");
                                sResult.Append(field.MaxValue);
                                sResult.Append(".");
                            }

                            if (GenralHelpers.DoMinDateCalcValidation(field.MinValue, fieldValue) == false)
                            {
                                sResult.Append("The value for field ");
                                sResult.Append(field.FieldDescLoc);
                                sResult.Append(" cannot be before ");
                                sResult.Append(field.MinValue);
                                sResult.Append(".");
                            }

                            if (GenralHelpers.DoMaxDateCalcValidation(field.MaxValue, fieldValue) == false)
                            {
                                sResult.Append("The value for field ");
                                sResult.Append(field.FieldDescLoc);
                                sResult.Append(" cannot be after ");
                                sResult.Append(field.MaxValue);
                                sResult.Append(".");
                            }
                        }
                    }
                    else
                    {
                        // For every other control, the min and max checks run on the raw text, and
                        // the messages describe the limits as character counts.
                        if (GenralHelpers.DoMinValidation(field.MinValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be shorter than ");
                            sResult.Append(field.MinValue);
                            sResult.Append(" characters.");
                        }

                        if (GenralHelpers.DoMaxValidation(field.MaxValue, fieldValue) == false)
                        {
                            sResult.Append("The value for field ");
                            sResult.Append(field.FieldDescLoc);
                            sResult.Append(" cannot be longer than ");
                            sResult.Append(field.MaxValue);
                            sResult.Append(" characters.");
                        }
                    }

                    break;
            }

            return sResult.ToString();
        }

        /// <summary>
        /// Validates every field of the block against one row and joins the trimmed messages. It
        /// returns an empty string when the row passes. The value key follows the same
        /// ColumnName-or-FieldDesc rule used when values are written.
        /// </summary>
        public static string ValidateRow(int blockID, int row)
        {

            StringBuilder sResult = new StringBuilder();

            brivoNorBlockObject block = GetBlockByID(blockID);

            if (block == null)
            {
                sResult.Append("Block object could not be found.");
            }

            string colname = "";

            foreach (BrivoNorFieldObject field in block.Fields)
            {
                colname = field.ColumnName;

                if (string.IsNullOrEmpty(colname))
                {
                    colname = field.FieldDesc;
                }

                // Each field's message is trimmed and concatenated. An empty result means the row
                // passed. A field never written, or a block without rows, is checked as empty.
                sResult.Append(ValidateInput(field, block.Rows.Count > row ? block.Rows[row].getKeyValue(colname) : "").Trim());
            }

            return sResult.ToString();
        }

        /// <summary>
        /// Header blocks are validated only at row 0. Detail blocks are validated at every row, and
        /// a detail block with null Rows is skipped. Other block types are ignored. An empty result
        /// means the whole transaction passed.
        /// </summary>
        public static string ValidateTransaction()
        {
            StringBuilder sResult = new StringBuilder();

            foreach (brivoNorBlockObject block in _trx.Form.Blocks)
            {
                if (block.blockType == BlockAttributes.BlockType.HeaderList || block.blockType == BlockAttributes.BlockType.HeaderReport)
                {
                    sResult.Append(ValidateRow(block.BlockID, 0));
                }
                else if (block.blockType == BlockAttributes.BlockType.DetailGrid || block.blockType == BlockAttributes.BlockType.DetailReport)
                {
                    if (block.Rows != null)
                    {
                        foreach (brivoNorBlockRow row in block.Rows)
                        {
                            // IndexOf returns the first position of the row, so this relies on
                            // each row being a distinct object in the collection.
                            sResult.Append(ValidateRow(block.BlockID, block.Rows.IndexOf(row)));
                        }
                    }
                }
            }

            return sResult.ToString();
        }

        #endregion

        #region Finder Functions
        /// <summary>
        /// Returns true for finder and dropdown controls, which both pick from a lookup list. An
        /// unknown field ID gives a null field, and that error, like any other, is rethrown as one
        /// generic exception.
        /// </summary>
        public static bool IsFinderField(int fieldID)
        {
            try
            {
                bool result = false;
                BrivoNorFieldObject field = GetFieldByID(fieldID);

                if (field.CtlType == FieldAttributes.ControlType.ctFinder || field.CtlType == FieldAttributes.ControlType.ctDropDown)
                {
                    result = true;
                }

                return result;
            }
            catch (Exception)
            {
                throw new Exception("Is finder field validation failed.");
            }
        }

        /// <summary>
        /// Runs without a popup. It fetches the finder list for the field and, if an item's first
        /// property value equals initialValue, selects it and fills the related fields. As an async
        /// void method it cannot be awaited, so those updates finish after the caller has moved on,
        /// and it has no catch of its own.
        /// </summary>
        public async static void LoadFinder(int blockID, int fieldID, int rowNum, string initialValue)
        {
            ClearFinder();

            _finderFieldID = fieldID;
            _finderBlockID = blockID;
            _finderSelectedItem = new brivoNorFinderObject();

            _finder = new vmWfFinderObject();

            brivoNorBlockObject block = GetBlockByID(blockID);

            if (block != null)
            {
                // -1 means row 0. The row must already exist, because Rows is indexed directly.
                if (rowNum == -1)
                {
                    rowNum = 0;
                }

                brivoNorBlockRow row = block.Rows[rowNum];

                brivoNorUserCredentials credentials = WorkflowBase.CurrentUserCredentials;
                // The form, the current row and the block's index are sent along with the
                // credentials, process and role.
                ObservableCollection<brivoNorFinderObject> finder = await _finder.GetFinderData(credentials, _processID.ToString(), _role, _trx.Form.Blocks.IndexOf(block), fieldID, _trx.Form, row);

                if (finder != null && GetFieldByID(fieldID) != null)
                {
                    // See if we can find by initial value
                    foreach (brivoNorFinderObject item in finder)
                    {
                        // The first property is treated as the item's key value. The loop stops at
                        // the first match, so if several items share that value the earliest one
                        // wins.
                        if (item.properties.FirstOrDefault().Value == initialValue)
                        {
                            _finderSelectedItem = item;
                            // The field code must be set before UpdateRelationalValues runs,
                            // because that method matches fields against it. Without a match, the
                            // code stays empty and nothing is filled.
                            _finderFieldCode = GetFieldByID(fieldID).FieldCode;
                            UpdateRelationalValues(rowNum);
                            break;
                        }

                    }


                }

            }

        }

        /// <summary>
        /// Builds the finder popup for a field. It inflates the themed layout, wires the filter box
        /// and the list click, then loads the data into an adapter and sets the heading. The popup
        /// is stored in _finderPopup but not shown by this method. Errors go to GlobalHelper's
        /// error dialog and the log.
        /// </summary>
        public async static void LoadFinder(int blockID, int fieldID, int rowNum, Fragment fragment, View parentView)
        {
            ClearFinder();

            // The context is stored before the try block so the catch can cast it to an Activity
            // and show the error dialog.
            _finderContext = fragment.Activity;

            try
            {

                _finderFragment = fragment;

                _finderFieldID = fieldID;
                _finderBlockID = blockID;
                _finderSelectedItem = new brivoNorFinderObject();

                DisplayMetrics metrics = _finderContext.Resources.DisplayMetrics;
                // The size is derived from the screen in pixels. A 1080 x 2340 display gives a
                // 1066 x 2290 popup.
                int width = metrics.WidthPixels - 14;
                int height = metrics.HeightPixels - 50;
                LayoutInflater inflater = (LayoutInflater)_finderContext.GetSystemService(Context.LayoutInflaterService);
                // Inflating through a ContextThemeWrapper makes the popup's views use the app
                // theme chosen by GlobalThemeHelper rather than the default theme.
                Context contextThemeWrapper = new ContextThemeWrapper(_finderContext, GlobalThemeHelper.GetThemeId(_finderContext));
                LayoutInflater localInflater = inflater.CloneInContext(contextThemeWrapper);

                _finderPopup = new PopupWindow(localInflater.Inflate(Resource.Layout.Popup_finder_layout, null), width, height, true);

                // A background drawable is set together with OutsideTouchable and Focusable, so a
                // touch outside the popup closes it and the filter box can take keyboard input.
                _finderPopup.SetBackgroundDrawable(new BitmapDrawable());
                _finderPopup.OutsideTouchable = true;
                _finderPopup.Focusable = true;

                var contentView = _finderPopup.ContentView;

                TextView lblFinderHeading = contentView.FindViewById<TextView>(Resource.Id.txtLvFinderHeading);
                TextView txtFilter = contentView.FindViewById<EditText>(Resource.Id.txtLvFinderFilter);
                ListView lvFinderList = contentView.FindViewById<ListView>(Resource.Id.lvFinderList);

                txtFilter.Text = "";
                // The filter handler reads _finder.Finder, which is filled only when the data
                // below arrives.
                txtFilter.TextChanged += txtFilter_TextChanged;

                _finder = new vmWfFinderObject();

                brivoNorBlockObject block = GetBlockByID(blockID);

                if (block != null)
                {
                    if (rowNum == -1)
                    {
                        rowNum = 0;
                    }

                    brivoNorBlockRow row = block.Rows[rowNum];

                    brivoNorUserCredentials credentials = WorkflowBase.CurrentUserCredentials;
                    ObservableCollection<brivoNorFinderObject> finder = await _finder.GetFinderData(credentials, _processID.ToString(), _role, _trx.Form.Blocks.IndexOf(block), fieldID, _trx.Form, row);

                    // When the service returns null, the popup stays with an empty list and no
                    // heading, and no error is raised.
                    if (finder != null)
                    {
                        _finder.Finder = finder;
                        _finderIsNew = true;

                        _finderAdapter = new FinderArrayAdapter(_finderContext, finder.ToList());
                        lvFinderList.SetAdapter(_finderAdapter);
                        // The handler is static, so it works entirely through the shared finder
                        // fields rather than any per-popup object.
                        lvFinderList.ItemClick += lvFinderList_ItemClick;

                        BrivoNorFieldObject field = GetFieldByID(fieldID);
                        if (field != null)
                        {
                            lblFinderHeading.Text = field.FieldDescLoc;
                            _finderFieldCode = field.FieldCode;
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                // Unlike RouteNewTransaction, this appends to _lastErrorMessage instead of
                // replacing it.
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage += ex.Message;

                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }

                ((Activity)_finderContext).ShowDialog(GlobalHelper._error_Dialog);
                AddToLog("Function TrxHelper.LoadFinder - Error: " + GlobalHelper._lastErrorMessage);
            }


        }

        private static void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke filters the full list in _finder.Finder, not the last filtered
            // result. So deleting characters widens the results again, and an empty filter
            // text shows the whole list.
            List<brivoNorFinderObject> list = new List<brivoNorFinderObject>(_finder.Finder);

            if (list != null && list.Count > 0)
            {
                vmWfFinderObject finderSearch = new vmWfFinderObject();

                string searchKey = ((TextView)sender).Text;

                ObservableCollection<brivoNorFinderObject> searchList = new ObservableCollection<brivoNorFinderObject>(list);
                // Matching is done by SearchFinderObject. A new adapter is built for every change,
                // and the click handler indexes this adapter by position.
                List<brivoNorFinderObject> filteredList = new List<brivoNorFinderObject>(finderSearch.SearchFinderObject(searchList, searchKey));

                _finderAdapter = new FinderArrayAdapter(_finderContext, filteredList);

                ListView lvFinderList = _finderPopup.ContentView.FindViewById<ListView>(Resource.Id.lvFinderList);

                lvFinderList.SetAdapter(_finderAdapter);

            }
        }

        /// <summary>
        /// Resolves the clicked row through the current adapter, which may be filtered. It notifies
        /// the owning fragment, then clears the finder state and closes the popup. Failures are
        /// only logged, and the popup stays open.
        /// </summary>
        private static void lvFinderList_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            AddToLog("Function TrxHelper.lvFinderList_ItemClick - Start");
            try
            {
                _finderIsNew = false;
                _finderSelectedItem = _finderAdapter.GetItem(e.Position);

                // The types are compared exactly, so a subclass of either fragment gets no
                // callback. SelectFinderItem runs before ClearFinder, so the finder fields are
                // still set while it runs.
                if (_finderFragment.GetType() == typeof(CreateHeaderFragment))
                {
                    ((CreateHeaderFragment)_finderFragment).SelectFinderItem();
                }
                else if (_finderFragment.GetType() == typeof(CreateDetailFragment))
                {
                    ((CreateDetailFragment)_finderFragment).SelectFinderItem();
                }

                // The popup reference is kept because ClearFinder nulls _finderPopup before
                // Dismiss is called.
                PopupWindow popup = _finderPopup;
                ClearFinder();
                popup.Dismiss();
                AddToLog("Function TrxHelper.lvFinderList_ItemClick - End");
            }
            catch (Exception ex)
            {
                string newMessage = ex.Message;

                if (ex.InnerException != null)
                {
                    newMessage += "Inner: " + ex.InnerException.Message;
                }

                AddToLog("Function TrxHelper.lvFinderList_ItemClick - Error: " + newMessage);
            }

        }


        #endregion

        #region Routing Functions
        /// <summary>
        /// The order is: show progress, validate all fields, stamp the comments and action, apply
        /// the routing rules, send through PutTransaction, clear the state, build the status text
        /// and show the routing dialog. Any failure stops at that point and shows the error dialog.
        /// context must be an Activity for the dialog casts.
        /// </summary>
        public static async void RouteNewTransaction(Context context, int ActionId, int RoutingDialogID)
        {

            try
            {
                GlobalHelper.ShowProgressDialog(context);

                // Any field failure stops routing before anything is sent. The joined messages
                // become the error text.
                string result = ValidateTransaction();

                if (string.IsNullOrEmpty(result) == false)
                {
                    throw new Exception(result);
                }

                brivoNorUserCredentials credentials = WorkflowBase.CurrentUserCredentials;

                // The comments come from GlobalHelper._currentComments and not from this class's
                // own state.
                _trx.RoutingData.Comments = GlobalHelper._currentComments;
                _trx.SaveAction = ActionId;

                if (_routingActions != null)
                {
                    //Comments
                    if (string.IsNullOrEmpty(_trx.RoutingData.Comments) && ActionId != (int)RoutingAction.aUnRouted)
                    {
                        if (_routingActions.Contains(RoutingAction.aForceComment))
                        {
                            throw new Exception("Comments must be supplied.");
                        }
                        else if (_routingActions.Contains(RoutingAction.aForceCommentOnAdhoc) && ActionId == (int)RoutingAction.aAddHoc)
                        {
                            throw new Exception("Comments must be supplied on adhoc.");
                        }
                        else if (_routingActions.Contains(RoutingAction.aForceCommentWhenApproving) && ActionId == (int)RoutingAction.aApprove)
                        {
                            throw new Exception("Comments must be supplied on approval.");
                        }
                        else if (_routingActions.Contains(RoutingAction.aForceCommentWhenReplyingFromadhoc) && ActionId == (int)RoutingAction.aReply)
                        {
                            throw new Exception("Comments must be supplied on replying from adhoc.");
                        }

                        else if (_routingActions.Contains(RoutingAction.aForceCommentWhenResubmitting) && ActionId == (int)RoutingAction.aResubmit)
                        {
                            throw new Exception("Comments must be supplied on resubmit.");
                        }
                        else if (_routingActions.Contains(RoutingAction.aForceCommentWhenResubmittingToPreviousPos) && ActionId == (int)RoutingAction.aResubmitPrevPos)
                        {
                            throw new Exception("Comments must be supplied on resubmitting to previous position.");
                        }
                        else if (_routingActions.Contains(RoutingAction.aForceCommentWhenReturningToOriginator) && ActionId == (int)RoutingAction.aReturnOriginator)
                        {
                            throw new Exception("Comments must be supplied on return to originator.");
                        }
                        else if (_routingActions.Contains(RoutingAction.aForceCommentWhenSendingBack) && ActionId == (int)RoutingAction.aBack)
                        {
                            throw new Exception("Comments must be supplied on sending back.");
                        }
                    }

                    // Attachments
                    if (_routingActions.Contains(RoutingAction.aForceAttachment) && ActionId != (int)RoutingAction.aUnRouted)
                    {
                        if (_trx.AttachmentList == null)
                        {
                            // A null list is replaced with an empty one before throwing, so a
                            // later attempt can iterate it.
                            _trx.AttachmentList = new ObservableCollection<brivoNorAttachmentList>();
                            throw new Exception("At least one document must be attached.");
                        }


                        bool hasAttachments = false;

                        foreach (brivoNorAttachmentList att in _trx.AttachmentList)
                        {
                            // Only attachments in the Create state count. Attachments already
                            // present with any other state do not satisfy the mandatory-attachment
                            // rule.
                            if (att.ObjectState == (int)brivoNorObjectStates.Create)
                            {
                                hasAttachments = true;
                            }
                        }

                        if (hasAttachments == false)
                        {
                            throw new Exception("At least one document must be attached.");
                        }
                    }

                    // Signature
                    if (_routingActions.Contains(RoutingAction.aForceSignature) && ActionId != (int)RoutingAction.aUnRouted && GlobalHelper._hasSignature == false)
                    {
                        throw new Exception("Signature must be supplied.");
                    }

                }

                // A null status means the send failed. A status without a FormattedDocNo is
                // treated as a rejection, and its Message becomes the error text.
                brivoNorRoutingStatus status = await WorkflowBase.ViewModel_WFTransactionNew.PutTransaction(credentials, _trx, "");

                if (status == null)
                {
                    throw new Exception("Transaction could not be routed.");
                }

                if (string.IsNullOrEmpty(status.FormattedDocNo))
                {
                    throw new Exception(status.Message);
                }

                // The transaction state is cleared as soon as the service accepts it. The status
                // object is separate, so it can still be read afterwards.
                ClearTrx();

                // aDiscard and aDelete report a discard, aHold and aUnRouted a save, aEnd the end of
                // the process. Every other action lists the receiving roles or users.
                if (ActionId == (int)RoutingAction.aDiscard || ActionId == (int)RoutingAction.aDelete)
                {
                    GlobalHelper._currentRoutingStatus = "The transaction "+status.FormattedDocNo+" was discarded.";
                }
                else if(ActionId == (int)RoutingAction.aHold || ActionId == (int)RoutingAction.aUnRouted)
                {
                    GlobalHelper._currentRoutingStatus = "The transaction " + status.FormattedDocNo + " was saved.";
                }
                else if (ActionId == (int)RoutingAction.aEnd)
                {
                    GlobalHelper._currentRoutingStatus = "The transaction " +status.FormattedDocNo + " was routed to the end of the process.";
                }
                else
                {
                    // For example, RolesUsers with one list ["Clerk", "Manager"] and no adhoc user
                    // gives "...routed to Clerk, Manager, ". The trim below turns this into
                    // "...routed to Clerk, Manager.".
                    GlobalHelper._currentRoutingStatus = "The transaction " + status.FormattedDocNo + " was routed to ";

                    foreach (List<string> list in status.RolesUsers.Values)
                    {
                        foreach (string info in list)
                        {
                            GlobalHelper._currentRoutingStatus += info + ", ";
                        }
                    }

                    if(string.IsNullOrEmpty(status.AdhocUser) == false)
                    {
                        GlobalHelper._currentRoutingStatus += status.AdhocUser;
                    }

                    // Trim removes commas and spaces from both ends. If there are no recipients
                    // and no adhoc user, the text ends "was routed to.".
                    GlobalHelper._currentRoutingStatus = GlobalHelper._currentRoutingStatus.Trim(", ".ToCharArray()) + ".";
                }

                // The progress dialog is hidden before the routing dialog opens. The caller's
                // RoutingDialogID is expected to show GlobalHelper._currentRoutingStatus.
                GlobalHelper.HideProgressDialog();

                ((Activity)context).ShowDialog(RoutingDialogID);
            }
            catch (Exception ex)
            {
                // Every failure, whether from validation, a routing rule or the service, ends in
                // the error dialog with _lastErrorMessage set. The progress dialog is hidden first.
                GlobalHelper.HideProgressDialog();
                // This assigns rather than appends, so only the current failure is reported.
                GlobalHelper._lastErrorMessage =  ex.Message;

                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                ((Activity)context).ShowDialog(GlobalHelper._error_Dialog);
            }

        }

        #endregion

        #region Log Related

        /// <summary>
        /// Appends the message followed by " --&gt;" and a newline. Nothing in this class shortens
        /// or clears the log.
        /// </summary>
        public static void AddToLog(string newMSg)
        {
            _log += newMSg + " -->" + Environment.NewLine;
        }

        /// <summary>
        /// Returns everything logged so far. It is null if nothing has been logged yet.
        /// </summary>
        public static string ReadFromLog()
        {
            return _log;
        }


        #endregion
    }
}
