using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using WFAndroidMobile.Activities;
using WFCoreLib;
using WFCoreLib.DataModels.Generic;

namespace WFAndroidMobile.Helpers
{
    public static class InboxTrxHelper
    {
        /// <summary>
        /// This is async void, so the caller cannot await it or catch its errors. Failures inside
        /// the try end in the error dialog. The context is the activity that shows the routing and
        /// error dialogs (DocumentActivity, or InboxDetailActivity on a split screen).
        /// </summary>
        public static async void RouteTheInboxDocument(Context context, int ActionID, int RoutingDialogID)
        {
            GlobalHelper.ShowProgressDialog(context);
            // Cleared first so that the error dialog shows only this call's error.
            GlobalHelper._lastErrorMessage = "";

            try
            {
                // Create needed variables
                var currentUser = WorkflowBase.CurrentUserCredentials;

                // Create the Transaction
                brivoNorTransactionNew currentTransaction = new brivoNorTransactionNew();
                currentTransaction.RoutingData = WorkflowBase.ViewModel_WFTransaction.Transaction.RoutingData;
                currentTransaction.RoutingData.Comments = GlobalHelper._currentComments;
                currentTransaction.Form = WorkflowBase.ViewModel_WFTransaction.Transaction.Form;
                currentTransaction.AttachmentList = WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList;
                List<RoutingAction> actions = WorkflowBase.ViewModel_WFTransaction.Transaction.ActivityActions.ToList();
                currentTransaction.SaveAction = ActionID;

                // Validate the comments/attachments/signature
                if (actions != null)
                {
                    // Validate comments
                    if (string.IsNullOrEmpty(currentTransaction.RoutingData.Comments))
                    {
                        // Only the first matching rule throws. aForceComment requires comments for
                        // every ActionID; the others apply only to their own ActionID, for example
                        // aForceCommentWhenApproving with aApprove.
                        if (actions.Contains(RoutingAction.aForceComment))
                        {
                            throw new Exception("Comments must be supplied.");
                        }
                        else if (actions.Contains(RoutingAction.aForceCommentOnAdhoc) && ActionID == (int)RoutingAction.aAddHoc)
                        {
                            throw new Exception("Comments must be supplied on adhoc.");
                        }
                        else if (actions.Contains(RoutingAction.aForceCommentWhenApproving) && ActionID == (int)RoutingAction.aApprove)
                        {
                            throw new Exception("Comments must be supplied on approval.");
                        }
                        else if (actions.Contains(RoutingAction.aForceCommentWhenReplyingFromadhoc) && ActionID == (int)RoutingAction.aReply)
                        {
                            throw new Exception("Comments must be supplied on replying from adhoc.");
                        }
                        else if (actions.Contains(RoutingAction.aForceCommentWhenResubmitting) && ActionID == (int)RoutingAction.aResubmit)
                        {
                            throw new Exception("Comments must be supplied on resubmit.");
                        }
                        else if (actions.Contains(RoutingAction.aForceCommentWhenResubmittingToPreviousPos) && ActionID == (int)RoutingAction.aResubmitPrevPos)
                        {
                            throw new Exception("Comments must be supplied on resubmitting to previous position.");
                        }
                        else if (actions.Contains(RoutingAction.aForceCommentWhenReturningToOriginator) && ActionID == (int)RoutingAction.aReturnOriginator)
                        {
                            throw new Exception("Comments must be supplied on return to originator.");
                        }
                        else if (actions.Contains(RoutingAction.aForceCommentWhenSendingBack) && ActionID == (int)RoutingAction.aBack)
                        {
                            throw new Exception("Comments must be supplied on sending back.");
                        }
                    }

                    // Validate attachments
                    if (actions.Contains(RoutingAction.aForceAttachment))
                    {
                        // For aApprove and aStart, a null attachment list is replaced with an empty
                        // one. No attachment is actually required.
                        if (ActionID == (int)RoutingAction.aApprove || ActionID == (int)RoutingAction.aStart)
                        {// Approved / Completed
                            if (currentTransaction.AttachmentList == null)
                            {
                                currentTransaction.AttachmentList = new System.Collections.ObjectModel.ObservableCollection<brivoNorAttachmentList>();
                            }
                        }
                    }

                    // Validate signature
                    if (actions.Contains(RoutingAction.aForceSignature))
                    {
                        // aUnRouted is the only action exempt from the signature requirement.
                        if (ActionID != (int)RoutingAction.aUnRouted)
                        {
                            if (GlobalHelper._hasSignature != true)
                            {
                                throw new Exception("Signature must be supplied.");
                            }
                        }
                    }
                }

                // Build up the routing attributes
                currentTransaction.AttachmentList = new System.Collections.ObjectModel.ObservableCollection<brivoNorAttachmentList>();
                // The list is set to empty, then replaced by the loaded list when one exists, so
                // it is never null when sent.
                if (WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList != null)
                {
                    currentTransaction.AttachmentList = WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList;
                }

                // Setup routing and send the transaction
                var routingResult = await WorkflowBase.ViewModel_WFTransactionNew.PutTransaction(currentUser, currentTransaction, GlobalHelper._currentRoutingID.ToString());
                // A null result and an empty FormattedDocNo both end in the catch. In the second
                // case the server's Message becomes the error text.
                if (routingResult == null)
                {
                    throw new Exception("Transaction could not be routed.");
                }
                // Check if there was an error
                if (string.IsNullOrEmpty(routingResult.FormattedDocNo))
                {// Error occured
                    throw new Exception(routingResult.Message);
                }

                // Success, set message for the user
                // Check routing type
                if (ActionID == (int)RoutingAction.aDiscard || ActionID == (int)RoutingAction.aDelete)
                {// Discarded
                    GlobalHelper._currentRoutingStatus = "The transaction " + routingResult.FormattedDocNo + " was discarded.";
                }
                else if (ActionID == (int)RoutingAction.aHold)
                {// Saved
                    GlobalHelper._currentRoutingStatus = "The transaction " + routingResult.FormattedDocNo + " was saved.";
                }
                else if (ActionID == (int)RoutingAction.aEnd)
                {// Completed
                    GlobalHelper._currentRoutingStatus = "The transaction " + routingResult.FormattedDocNo + " was routed to the end of the process.";
                }
                else
                {// Routed
                    // Example: users A and B with no adhoc user give "routed to A, B, ", which the
                    // trim turns into "routed to A, B.". With nobody at all the result is "was
                    // routed to.".
                    GlobalHelper._currentRoutingStatus = "The transaction " + routingResult.FormattedDocNo + " was routed to ";
                    // Add users
                    foreach (List<string> aUserList in routingResult.RolesUsers.Values)
                    {
                        foreach (string aUser in aUserList)
                        {
                            GlobalHelper._currentRoutingStatus = GlobalHelper._currentRoutingStatus + aUser + ", ";
                        }
                    }
                    // Add adhoc user
                    if (!string.IsNullOrEmpty(routingResult.AdhocUser))
                    {
                        GlobalHelper._currentRoutingStatus = GlobalHelper._currentRoutingStatus + routingResult.AdhocUser;
                    }
                    // Build the string
                    GlobalHelper._currentRoutingStatus = GlobalHelper._currentRoutingStatus.Trim(", ".ToCharArray()) + ".";
                }

                // Refresh the inbox
                try
                {
                    // A failed inbox refresh is ignored, so a routed document is still reported as
                    // a success.
                    await WorkflowBase.ViewModel_WFDocumentHeaders.LoadData(currentUser, GlobalHelper._currentProcessID.ToString());
                }
                catch (Exception)
                {
                }

                // Hide the progress dialog and show the dialog
                GlobalHelper.HideProgressDialog();
                ((Android.App.Activity)context).ShowDialog(RoutingDialogID);
            }
            catch (Exception EX)
            {
                // The progress dialog is hidden on every failure path before the error dialog
                // opens.
                GlobalHelper.HideProgressDialog();

                // Show error
                GlobalHelper._lastErrorMessage = EX.Message;
                if (EX.InnerException != null)
                {
                    // Only the first inner exception is appended. Deeper nesting is not included.
                    GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + EX.InnerException.Message;
                }
                ((Android.App.Activity)context).ShowDialog(GlobalHelper._error_Dialog);
            }
        }
    }
}
