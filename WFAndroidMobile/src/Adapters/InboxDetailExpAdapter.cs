/*
 * Binds a list of document headers to an expandable list where every document is one group with
 * exactly one child. The group row shows the description, creation time, an urgency colour and a
 * rotated duration. Its actions button loads the document's transaction, then opens or refreshes
 * the detail activity. The child row shows three label and value pairs and a strip of quick-action
 * images, each tagged with the routing id and action key it will submit. Tapping one routes the
 * document, writes a status text to a shared helper field and shows a dialog, so the context must
 * be an Activity.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;
using System.Collections.Generic;
using WFAndroidMobile.Activities;
using WFAndroidMobile.Helpers;
using WFCoreLib;

using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;

namespace WFAndroidMobile.Adapters
{
    class InboxDetailExpAdapter : BaseExpandableListAdapter
    {
        private Context _context;

        /// <summary>
        /// Indexed directly by group position in both row builders and in ShowTrx, and its count is
        /// the group count, so every group index must be within this list.
        /// </summary>
        private List<brivoNorDocumentHeaderData> _values;

        /// <summary>
        /// Dialog id passed to the activity's ShowDialog after a successful quick route; the
        /// hosting activity supplies the dialog for this id.
        /// </summary>
        private const int _routingDialog = 853;

        public InboxDetailExpAdapter(Context context, List<brivoNorDocumentHeaderData> values)
        {
            _context = context;
            _values = values;
        }

        /// <summary>
        /// Groups and children have no backing objects: GetChild and GetGroup return null and every
        /// id is 0, so the row builders read _values by position instead.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return 0;
        }

        /// <summary>
        /// Builds the one child row for a document. The labels, values and action buttons are
        /// rebound on every call.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View convertedView = null;
            if (convertView == null)
            {
                // The system inflater is cloned into a ContextThemeWrapper built with the app's
                // current theme id, so the inflated row takes that theme's attributes rather than
                // the context's own.
                LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
                Context contextThemeWrapper = new ContextThemeWrapper(_context, GlobalThemeHelper.GetThemeId(_context));
                LayoutInflater localInflater = inflater.CloneInContext(contextThemeWrapper);
                convertedView = localInflater.Inflate(Resource.Layout.item_inbox_detail_child, parent, false);
            }
            else
            {
                // A recycled row is reused as is; every field below is overwritten, so nothing
                // from its previous document may be left unset.
                convertedView = convertView;
            }

            TextView txtInfo1Label = convertedView.FindViewById<TextView>(Resource.Id.txtInfo1Label);
            TextView txtInfo1Value = convertedView.FindViewById<TextView>(Resource.Id.txtInfo1Value);
            TextView txtInfo2Label = convertedView.FindViewById<TextView>(Resource.Id.txtInfo2Label);
            TextView txtInfo2Value = convertedView.FindViewById<TextView>(Resource.Id.txtInfo2Value);
            TextView txtInfo3Label = convertedView.FindViewById<TextView>(Resource.Id.txtInfo3Label);
            TextView txtInfo3Value = convertedView.FindViewById<TextView>(Resource.Id.txtInfo3Value);
            Button btnDisplay = convertedView.FindViewById<Button>(Resource.Id.btnDisplay);
            LinearLayout layoutActions = convertedView.FindViewById<LinearLayout>(Resource.Id.layoutActions);

            // Only the group position picks the document, because each group has exactly one child
            // and childPosition is never used.
            brivoNorDocumentHeaderData documentHeader = _values[groupPosition];

            // Each null or empty label and value is written as an empty string rather than
            // skipped, so a recycled row never shows text from the document it displayed before.
            if (string.IsNullOrEmpty(documentHeader.Info1Label))
            {
                txtInfo1Label.Text = "";
            }
            else
            {
                txtInfo1Label.Text = documentHeader.Info1Label;
            }
            if (string.IsNullOrEmpty(documentHeader.Info1Value))
            {
                txtInfo1Value.Text = "";
            }
            else
            {
                txtInfo1Value.Text = documentHeader.Info1Value;
            }
            if (string.IsNullOrEmpty(documentHeader.Info2Label))
            {
                txtInfo2Label.Text = "";
            }
            else
            {
                txtInfo2Label.Text = documentHeader.Info2Label;
            }
            if (string.IsNullOrEmpty(documentHeader.Info2Value))
            {
                txtInfo2Value.Text = "";
            }
            else
            {
                txtInfo2Value.Text = documentHeader.Info2Value;
            }
            if (string.IsNullOrEmpty(documentHeader.Info3Label))
            {
                txtInfo3Label.Text = "";
            }
            else
            {
                txtInfo3Label.Text = documentHeader.Info3Label;
            }
            if (string.IsNullOrEmpty(documentHeader.Info3Value))
            {
                txtInfo3Value.Text = "";
            }
            else
            {
                txtInfo3Value.Text = documentHeader.Info3Value;
            }

            // The strip is emptied and its buttons built again on every call, so a recycled view
            // never keeps the buttons, and the routing ids in their tags, of the document it
            // showed before.
            layoutActions.RemoveAllViews();
            // The border background is reapplied on each call together with the rebuilt buttons.
            layoutActions.SetBackgroundResource(Resource.Drawable.myborder);
            foreach (brivoNorActionBarList item in documentHeader.ActionBarList)
            {
                // Ad hoc (aAddHoc) is never offered as a quick action, so it gets no button or spacer.
                if (item.Key != (int)RoutingAction.aAddHoc)
                {
                    // The tag joins routing id and action key with a semicolon, for example
                    // routing id 1234 and key 5 give "1234;5", which RoutingAction_Click splits
                    // back into these two numbers.
                    ImageView imgAction = new ImageView(_context);
                    imgAction.Tag = documentHeader.RoutingID + ";" + item.Key;

                    // One size value is used for both the action image and the spacer after it, so
                    // buttons and gaps are the same width.
                    var px = GlobalHelper.ConvertPixelsToDp(50);
                    imgAction.SetMinimumWidth(px);
                    imgAction.SetMinimumHeight(px);
                    imgAction.SetMaxWidth(px);
                    imgAction.SetMinimumHeight(px);
                    imgAction.SetScaleType(ImageView.ScaleType.FitXy);

                    RoutingAction action;
                    // The key is parsed from its number text, and any integer parses, even one
                    // with no named member; such a value reaches the default branch, which only
                    // logs it and leaves the image without a background.
                    if (Enum.TryParse(item.Key.ToString(), out action))
                    {
                        switch (action)
                        {
                            case RoutingAction.aApprove:
                            case RoutingAction.aStart:
                                imgAction.SetBackgroundResource(Resource.Drawable.btn_action_approve);
                                break;
                            case RoutingAction.aReply:
                                imgAction.SetBackgroundResource(Resource.Drawable.btn_action_question);
                                break;
                            case RoutingAction.aReturnOriginator:
                                imgAction.SetBackgroundResource(Resource.Drawable.btn_action_return);
                                break;
                            case RoutingAction.aDiscard:
                            case RoutingAction.aEnd:
                                imgAction.SetBackgroundResource(Resource.Drawable.btn_action_reject);
                                break;
                            case RoutingAction.aHold:
                                imgAction.SetBackgroundResource(Resource.Drawable.btn_action_save);
                                break;
                            default:
                                Console.WriteLine(action.ToString());
                                break;
                        }
                    }

                    // The handler is attached to a newly created image each time, so recycled rows
                    // never collect duplicate subscriptions.
                    imgAction.Click += RoutingAction_Click;
                    layoutActions.AddView(imgAction);


                    // An empty image of the same size follows each action, giving a fixed gap
                    // between buttons.
                    ImageView imgSpace = new ImageView(_context);
                    imgSpace.SetMinimumWidth(px);
                    imgSpace.SetMinimumHeight(px);
                    imgSpace.SetMaxWidth(px);
                    imgSpace.SetMinimumHeight(px);
                    imgSpace.SetScaleType(ImageView.ScaleType.FitXy);
                    layoutActions.AddView(imgSpace);
                }
            }

            return convertedView;
        }

        /// <summary>
        /// Routes the document straight from the summary with a fixed comment, an empty form and no
        /// attachments. It then reloads the inbox and shows the routing dialog. Any failure hides
        /// the progress dialog and shows the error dialog with the exception message.
        /// </summary>
        private async void RoutingAction_Click(object sender, EventArgs e)
        {
            // The progress dialog is shown before the try, and every exit path, including the
            // catch, hides it again.
            GlobalHelper.ShowProgressDialog(_context);
            try
            {
                ImageView imgAction = (ImageView)sender;
                // A blank tag ends the click without routing; only the progress dialog is hidden.
                if (!string.IsNullOrEmpty(imgAction.Tag.ToString().Trim()))
                {
                    // Empty pieces are dropped by the split, so a tag such as "1234;" yields one
                    // part and falls to the else branch, which only hides the progress dialog.
                    string[] routingDetails = imgAction.Tag.ToString().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (routingDetails.Length == 2)
                    {
                        brivoNorUserCredentials UserCredential = WorkflowBase.CurrentUserCredentials;
                        brivoNorTransactionNew brivoNorTransaction = new brivoNorTransactionNew();
                        brivoNorTransaction.RoutingData = new brivoNorRoutingData();
                        // A part that is not an integer makes Convert.ToInt32 throw, which lands
                        // in the catch and shows the error dialog.
                        brivoNorTransaction.RoutingData.RoutingID = Convert.ToInt32(routingDetails[0]);
                        brivoNorTransaction.RoutingData.Comments = "Actioned on summary information";
                        brivoNorTransaction.Form = new BrivoNorFormObject { Blocks = new System.Collections.ObjectModel.ObservableCollection<brivoNorBlockObject>() };
                        brivoNorTransaction.AttachmentList = new System.Collections.ObjectModel.ObservableCollection<brivoNorAttachmentList>();
                        // The action key from the tag becomes the save action, so the server
                        // applies the action the tapped image stands for.
                        brivoNorTransaction.SaveAction = Convert.ToInt32(routingDetails[1]);
                        brivoNorRoutingStatus result = await WorkflowBase.ViewModel_WFTransactionNew.PutTransaction(UserCredential, brivoNorTransaction, routingDetails[0]);
                        // A null status is turned into an exception so the catch shows the error
                        // dialog with this message.
                        if (result == null)
                        {
                            throw new Exception("Transaction could not be routed.");
                        }
                        // The document headers for the current process are reloaded and awaited
                        // before the status text is built and the dialog opens.
                        await WorkflowBase.ViewModel_WFDocumentHeaders.LoadData(UserCredential, GlobalHelper._currentProcessID.ToString());

                        // Status trace: doc number X routed to users A and B with no ad hoc user
                        // gives "The document X was routed to A, B, ", and the trim below turns it
                        // into "The document X was routed to A, B."
                        GlobalHelper._currentRoutingStatus = "The document " + result.FormattedDocNo + " was routed to ";
                        foreach (var role in result.RolesUsers.Values)
                        {
                            foreach (string user in role)
                            {
                                GlobalHelper._currentRoutingStatus += user + ", ";
                            }
                        }
                        if (!string.IsNullOrEmpty(result.AdhocUser))
                        {
                            GlobalHelper._currentRoutingStatus += result.AdhocUser;
                        }
                        // Trim strips commas and spaces from both ends, so with no users and no ad
                        // hoc user the text ends "routed to." rather than "routed to ,".
                        GlobalHelper._currentRoutingStatus = GlobalHelper._currentRoutingStatus.Trim(", ".ToCharArray()) + ".";
                        // The progress dialog is hidden before the routing dialog opens, so the
                        // two are not shown together.
                        GlobalHelper.HideProgressDialog();
                        ((Activity)_context).ShowDialog(_routingDialog);
                    }
                    else
                    {
                        GlobalHelper.HideProgressDialog();
                    }
                }
                else
                {
                    GlobalHelper.HideProgressDialog();
                }
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                // The message is stored in a shared helper field before ShowDialog, where the
                // error dialog can read it.
                GlobalHelper._lastErrorMessage = ex.Message;
                ((Activity)_context).ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // Every document has exactly one detail child.
            return 1;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // The list fires no child click for the detail row; only the action images in it
            // respond to taps.
            return false;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        /// <summary>
        /// Returns the same count as the GroupCount property.
        /// </summary>
        public int getGroupCount()
        {
            return _values.Count;
        }

        public override long GetGroupId(int groupPosition)
        {
            return 0;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View convertedView = null;
            if (convertView == null)
            {
                LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
                Context contextThemeWrapper = new ContextThemeWrapper(_context, GlobalThemeHelper.GetThemeId(_context));
                LayoutInflater localInflater = inflater.CloneInContext(contextThemeWrapper);
                convertedView = localInflater.Inflate(Resource.Layout.item_inbox_detail_header, parent, false);
            }
            else
            {
                convertedView = convertView;
            }

            TextView txtDescription = convertedView.FindViewById<TextView>(Resource.Id.txtDescription);
            TextView txtDateTime = convertedView.FindViewById<TextView>(Resource.Id.txtDateTime);
            ImageView imgUrgency = convertedView.FindViewById<ImageView>(Resource.Id.imgUrgency);
            Button btnDuration = convertedView.FindViewById<Button>(Resource.Id.btnDuration);
            Button btnActions = convertedView.FindViewById<Button>(Resource.Id.btnActions);

            brivoNorDocumentHeaderData documentHeader = _values[groupPosition];
            // The group index is written to the button's tag on every call, because the click
            // handler is attached only once per inflated row and must read the index the row now
            // shows.
            btnActions.Tag = groupPosition;

            btnDuration.Text = documentHeader.Duration.ToString();
            // Urgency 1 gives circle1 with black duration text, 2 gives circle3 with white text,
            // and any other value, including 0, gives circle2 with white text.
            switch (documentHeader.Urgency)
            {
                case 1:
                    imgUrgency.SetBackgroundResource(Resource.Drawable.circle1);
                    btnDuration.SetTextColor(Color.Black);
                    break;
                case 2:
                    imgUrgency.SetBackgroundResource(Resource.Drawable.circle3);
                    btnDuration.SetTextColor(Color.White);
                    break;
                default:
                    imgUrgency.SetBackgroundResource(Resource.Drawable.circle2);
                    btnDuration.SetTextColor(Color.White);
                    break;
            }

            txtDescription.Text = documentHeader.DocDesc;
            txtDateTime.Text = documentHeader.Created;


            // Subscribing only on first inflation keeps a recycled row from gaining one more
            // handler each time it is rebound.
            if (convertView == null)
            {
                btnActions.Click += (obj, args) => {
                    // The tag holds the group index as text, for example "3", which is parsed back
                    // and passed to ShowTrx.
                    int groupIndex = Int32.Parse(((Button)obj).Tag.ToString());
                    ShowTrx(groupIndex);
                };
            }

            // Rotates the duration button -90 degrees about its own centre in 1 ms, and FillAfter
            // keeps it rotated, so the value reads vertically.
            RotateAnimation animation = new RotateAnimation(0, -90, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
            animation.Duration = 1;
            animation.RepeatCount = 0;
            animation.FillAfter = true;
            btnDuration.Animation = animation;

            return convertedView;
        }

        public override int GroupCount
        {
            get
            {
                return _values.Count;
            }
        }

        public override bool HasStableIds
        {
            // Ids are not stable, matching the constant 0 ids returned by GetGroupId and
            // GetChildId.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the document's routing and form ids in shared helper fields, loads its
        /// transaction, then navigates based on which screen hosts this adapter.
        /// </summary>
        private async void ShowTrx(int pos)
        {
            GlobalHelper.ShowProgressDialog(_context);
            try
            {
                brivoNorUserCredentials UserCredential = WorkflowBase.CurrentUserCredentials;
                GlobalHelper._currentRoutingID = _values[pos].RoutingID;
                GlobalHelper._currentFormID = _values[pos].FormID;
                await WorkflowBase.ViewModel_WFTransaction.GetTransaction(UserCredential, _values[pos].RoutingID.ToString(), _values[pos].FormID.ToString());
                // The exact runtime type is compared, so a subclass of either activity matches
                // neither branch and nothing is opened or refreshed.
                if (_context.GetType() == typeof(InboxActivity))
                {
                    ((InboxActivity)_context).StartActivity(typeof(InboxDetailActivity));
                }
                else if (_context.GetType() == typeof(InboxDetailActivity))
                {
                    ((InboxDetailActivity)_context).RefreshData();
                }
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                // The inner exception's message is appended after " InnerEx: " when present, so
                // both levels appear in the error dialog.
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                ((Activity)_context).ShowDialog(GlobalHelper._error_Dialog);
                GlobalHelper.HideProgressDialog();
            }
        }
    }
}
