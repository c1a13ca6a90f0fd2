/*
 * Lists the inbox's processes in a ProcessFragment. When the layout has a details pane, it also
 * shows the selected process's documents beside the list in a ProcessDocsFragment. The layout sets
 * the mode at create time, and _isSplitScreen records it. OnLoadProcessDetails stores the chosen
 * process in GlobalHelper and loads its document headers into ViewModel_WFDocumentHeaders. It then
 * either swaps the details fragment or opens InboxDetailActivity. Failures go to the shared error
 * dialog, which OnCreateDialog builds from GlobalHelper._lastErrorMessage.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using WFAndroidMobile.Fragments;
using WFAndroidMobile.Helpers;
using System;
using Android.Content;
using static WFCoreLib.WorkflowBase;
using WFCoreLib.DataModels.Workflow;
using AndroidX.Fragment.App;

namespace WFAndroidMobile.Activities
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = false, Icon = "@drawable/ic_logo_eworkflow_small")]
    public class InboxActivity : FragmentActivity
    {

        private IMenu _menu;

        private FormFactor _formFactor;
        public ProcessFragment _frgProcess;
        public ProcessDocsFragment _frgProcessDetails;
        /// <summary>
        /// True when the layout has the processdocs_fragment pane; it decides between replacing the
        /// details fragment and opening InboxDetailActivity.
        /// </summary>
        public bool _isSplitScreen;

        private FormSDK _formSDK;

        /// <summary>
        /// Must differ from GlobalHelper._error_Dialog, which shares the switch in OnCreateDialog.
        /// </summary>
        const int _routingDialog = 853;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _formSDK = GlobalHelper.GetSDK();

            GlobalThemeHelper.SetTheme(this, this);

            SetContentView(Resource.Layout.activity_table);

            _formFactor = GlobalHelper.GetFormFactor(this);

            _formSDK = GlobalHelper.GetSDK();

            _frgProcess = new ProcessFragment();

            var trx = SupportFragmentManager.BeginTransaction();

            // The processdocs_fragment container exists only in the split layout; its presence
            // decides between a single pane and a list beside document details. On a recreate the
            // fragment manager restores the fragments it had, so they are added on a first create only.
            var detailsPane = FindViewById<RelativeLayout>(Resource.Id.processdocs_fragment);
            if (detailsPane == null)
            {
                _isSplitScreen = false;
 
                trx.Add(Resource.Id.container_content, _frgProcess);
                if (bundle == null) trx.Commit();
            }
            else
            {
                _isSplitScreen = true;   

                _frgProcessDetails = new ProcessDocsFragment();

                trx.Add(Resource.Id.container_content, _frgProcess);
                trx.Add(Resource.Id.processdocs_fragment, _frgProcessDetails);
                if (bundle == null) trx.Commit();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
             // The title goes back to Inbox on each resume; OnLoadProcessDetails replaces it with
             // the process name when the split pane shows documents.
             SetTitle(Resource.String.Inbox);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Any GlobalHelper progress dialog is closed before the state is saved, as happens
            // when the activity is stopped or recreated.
            GlobalHelper.HideProgressDialog();
            base.OnSaveInstanceState(outState);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
        }

        protected override Dialog OnCreateDialog(int id)
        {
            // Android keeps dialogs built here until RemoveDialog is called. Each OK handler calls
            // it, so the next show reads fresh GlobalHelper text.
            AlertDialog.Builder builder = new AlertDialog.Builder(this);

            switch (id)
            {
                case _routingDialog:
                    return builder.SetTitle(Resource.String.RoutingStatus).SetMessage(GlobalHelper._currentRoutingStatus).SetCancelable(false).SetNeutralButton(Resource.String.OkButton, RestartActivity).Create();

                case GlobalHelper._error_Dialog:
                    return builder.SetTitle(Resource.String.Development_Note).SetMessage(GlobalHelper._lastErrorMessage).SetCancelable(false).SetNeutralButton(Resource.String.OkButton, ReturnToPrevScreen).Create();
            }

            return base.OnCreateDialog(id);
        }

        private void RestartActivity(object sender, DialogClickEventArgs e)
        {
            // Unlike DocumentActivity, OK here only drops the dialog, and the inbox stays on
            // screen.
            this.RemoveDialog(_routingDialog);
        }


        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            _menu = menu;
            MenuInflater.Inflate(Resource.Menu.homemenu, _menu);

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            bool result = false;
            switch (item.ItemId) // Handle item selection
            {
                case Android.Resource.Id.Home:
                    Finish();
                    StartActivity(typeof(MainActivity));
                    result = true;
                    break;
                case Resource.Id.mnu_preferences:
                    StartActivity(typeof(PreferenceClasses.PreferencesActivity));
                    result = true;
                    break;
                case Resource.Id.mnu_refresh:
                    // GlobalHelper.RefreshActivity does the reload, with
                    // ViewModel_WFInboxItems.LoadData as the loader; result stays false for this
                    // item.
                    GlobalHelper.RefreshActivity(this, () => ViewModel_WFInboxItems.LoadData(CurrentUserCredentials));
                    break;
                case Resource.Id.mnu_logout:
                    // Logout clears the stored login state, credentials and token, then opens
                    // LoginActivity with ClearTop.
                    GlobalHelper.SetLoggedIn(this, false);
                    GlobalHelper.SetUsername(this, "");
                    GlobalHelper.SetPassword(this, "");
                    GlobalHelper.SetRememberMe(this, false);
                    GlobalHelper.SetToken(this, "");

                    Intent myIntend = new Intent(this.ApplicationContext, typeof(LoginActivity));
                    myIntend.SetFlags(ActivityFlags.ClearTop);
                    this.StartActivity(myIntend);

                    result = true;
                    break;
            }

            // Ids not listed in the switch return false without reaching the base class.
            return result;
        }

        private void ReturnToPrevScreen(object sender, EventArgs e)
        {
            // Clearing matters because OnLoadProcessDetails appends new errors to whatever message
            // is already held.
            GlobalHelper._lastErrorMessage = "";
            this.RemoveDialog(GlobalHelper._error_Dialog);
        }


        /// <summary>
        /// async void: failures are caught here and shown in the error dialog. The current process id,
        /// name and count are stored globally before loading, for the following screens.
        /// </summary>
        public async void OnLoadProcessDetails(long processId, string processName, long documentCount)
        {
            try
            {
                // The progress dialog stays up through the load and is hidden after the try,
                // whether the load succeeded or failed.
                GlobalHelper.ShowProgressDialog(this);
                GlobalHelper._currentProcessID = processId;
                GlobalHelper._currentProcessName = processName;
                GlobalHelper._currentInboxCount = documentCount;

               brivoNorUserCredentials _credentials = ViewModel_UserProfile.UserCredentials;

               // Awaited, so the details fragment or activity below starts only after the headers
               // are loaded.
               await ViewModel_WFDocumentHeaders.LoadData(_credentials, processId.ToString());

                if (_isSplitScreen == true)
                {
                    _frgProcessDetails = null;

                    // Example: a process named "Orders" with 12 documents gives the title "Orders
                    // (12)".
                    Title = processName + " (" + documentCount.ToString() + ")";

                    var trx = SupportFragmentManager.BeginTransaction();
                    _frgProcessDetails = new ProcessDocsFragment();
                    trx.Replace(Resource.Id.processdocs_fragment, _frgProcessDetails);
                    // The back-stack entry lets Back return to the details pane that was showing
                    // before.
                    trx.AddToBackStack(null);
                    trx.Commit();
                }
                else StartActivity(typeof(InboxDetailActivity));
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();

                // The exception text is appended to any message already held; an empty message and
                // "Timeout" give ": Timeout".
                GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + ": " + ex.Message;
                if (ex.InnerException != null) GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                this.ShowDialog(GlobalHelper._error_Dialog);
            }

            // Runs after both the success path and the catch, which has already hidden the dialog.
            GlobalHelper.HideProgressDialog();
        }


    }
}
