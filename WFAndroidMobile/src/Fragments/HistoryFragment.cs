/*
 * Shows the routing history of the current workflow item and keeps the comment being typed in
 * GlobalHelper._currentComments, which OnCreate resets to empty. OnActivityCreated fetches the
 * history for GlobalHelper._currentRoutingID, loads each distinct user's Picture and Phone1 into
 * the shared GlobalHelper dictionaries, and then binds the history to a RoutingArrayAdapter and
 * shows the current user's profile picture. Any failure outside the per-user lookups is stored in
 * GlobalHelper._lastErrorMessage and reported through the activity's error dialog.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using WFAndroidMobile.Adapters;
using WFAndroidMobile.Helpers;

using WFCoreLib;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;

namespace WFAndroidMobile.Fragments
{
    public class HistoryFragment : AndroidX.Fragment.App.Fragment
    {
        ListView _lvRouting;
        RelativeLayout rlComment;
        ImageView imgProfile;
        EditText txtComment;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
            GlobalHelper._currentComments = "";
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            View root = inflator
                        .Inflate(Resource.Layout.tabroutinghistory, container, false);
            _lvRouting = root.FindViewById<ListView>(Resource.Id.lvRouting);
            rlComment = root.FindViewById<RelativeLayout>(Resource.Id.rlComment);
            imgProfile = root.FindViewById<ImageView>(Resource.Id.imgPic);
            txtComment = root.FindViewById<EditText>(Resource.Id.txtComment);
            txtComment.TextChanged += txtComment_TextChanged;
            return root;
        }

        /// <summary>
        /// Copies the whole comment text to GlobalHelper._currentComments on every change, so the
        /// latest text is available without reading the view.
        /// </summary>
        private void txtComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            EditText txtComment = (EditText)sender;
            if (txtComment != null && txtComment.Text != null)
            {
                GlobalHelper._currentComments = txtComment.Text;
            }
        }

        public override async void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            try
            {
                brivoNorUserCredentials userCred = WorkflowBase.ViewModel_UserProfile.UserCredentials;
                await WorkflowBase.ViewModel_WFRoutingHistory.GetRoutingHistory(userCred, GlobalHelper._currentRoutingID.ToString());
                // Both dictionaries are replaced on each load and are filled before the adapter is
                // set.
                GlobalHelper._historyImageList = new System.Collections.Generic.Dictionary<string, string>();
                GlobalHelper._historyPhoneList = new System.Collections.Generic.Dictionary<string, string>();

                foreach (brivoNorRoutingHistory hist in WorkflowBase.ViewModel_WFRoutingHistory.RoutingHistory)
                {
                    //Get Image
                    if (!GlobalHelper._historyImageList.ContainsKey(hist.UserID))
                    {
                        // Each distinct UserID is looked up once. A failed lookup is swallowed so
                        // the rest of the history still loads; because no entry is added, a later
                        // row with the same UserID tries again.
                        try
                        {
                            brivoNorUser wfUser = await WorkflowBase.ViewModel_WFUser.GetWorkflowUser(WorkflowBase.CurrentUserCredentials, hist.UserID);
                            GlobalHelper._historyImageList.Add(wfUser.UserID, wfUser.Picture);
                            GlobalHelper._historyPhoneList.Add(wfUser.UserID, wfUser.Phone1);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                _lvRouting.Adapter = new RoutingArrayAdapter(Activity,
                                                        WorkflowBase.ViewModel_WFRoutingHistory.RoutingHistory);
                Bitmap profilePicture = GlobalHelper.GetImagefromString(WorkflowBase.ViewModel_UserProfile.UserProfile.Picture);
                if (profilePicture != null)
                {
                    imgProfile.SetImageBitmap(profilePicture);
                }
            }
            catch (Exception ex)
            {
                GlobalHelper._lastErrorMessage = ex.Message;
                // Activity is null once the fragment is detached, which can happen while the
                // awaits above are pending; in that case the error is only stored.
                if (Activity != null)
                {
                    if (ex.InnerException != null)
                    {
                        GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                    }
                    // The hosting activity's error dialog shows _lastErrorMessage.
                    Activity.ShowDialog(GlobalHelper._error_Dialog);
                }
            }
        }

        void LoadData()
        {

        }
    }
}
