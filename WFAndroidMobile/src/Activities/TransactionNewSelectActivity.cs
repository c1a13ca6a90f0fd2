/*
 * Lets the user pick a transaction type and start a new transaction. The layout runs either
 * single-pane, with only the list, or split, with the list plus a detail container. ShowNewTrx
 * creates the transaction through the workflow view model and loads it into TrxHelper. In
 * single-pane mode it then opens TransactionNewActivity and finishes; in split mode it rebuilds
 * the menu and swaps in a new detail fragment. In split mode the actions sub-menu is filled from
 * TrxHelper._actions, and selecting one of those ids routes the loaded transaction. The routing
 * result appears in the routing dialog, whose OK button returns to MainActivity. Errors go through
 * GlobalHelper._lastErrorMessage and the shared error dialog id.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using WFAndroidMobile.Adapters;
using WFAndroidMobile.Fragments;
using WFAndroidMobile.Helpers;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;

namespace WFAndroidMobile.Activities {
    [Activity(Label = "@string/ApplicationName", MainLauncher = false,
        Icon = "@drawable/ic_logo_eworkflow_small")]
    // Tablet
    public partial class TransactionNewSelectActivity : FragmentActivity {

        private IMenu _menu;
        private FormFactor _formFactor;
        private FormSDK _formSDK;

        /// <summary>
        /// Stays null in single-pane mode, and ShowNewTrx uses that null check to choose between
        /// opening a new activity and replacing the detail fragment.
        /// </summary>
        private TransactionNewFragment _trxFrag;
        private TransactionNewSelectFragment _trxListFrag;

        /// <summary>
        /// These are the ids of the managed dialogs built in OnCreateDialog; only the routing and
        /// error ids are handled there.
        /// </summary>
        private const int _nextActionDialog = 414;
        private const int _adhocDialog = 595;
        private const int _routingDialog = 853;

        /// <summary>
        /// Set in OnCreate when the detail container exists. It decides whether OnCreateOptionsMenu
        /// inflates the actions menu or the global menu.
        /// </summary>
        private bool _isSplitScreen = false;

        protected override void OnCreate(Bundle bundle) {

            base.OnCreate(bundle);

            try {

                GlobalThemeHelper.SetTheme(this, this);

                SetContentView(Resource.Layout.fragment_host_my_tasks);

                _formFactor = GlobalHelper.GetFormFactor(this);
                _formSDK = GlobalHelper.GetSDK();

                _trxListFrag = new TransactionNewSelectFragment();

                AndroidX.Fragment.App.FragmentTransaction t = SupportFragmentManager.BeginTransaction();

                //initial empty detail
                RelativeLayout rl = FindViewById<RelativeLayout>(Resource.Id.trx_new_detail_frag);

                // A missing detail container means the single-pane layout is in use. There the
                // list is the only fragment, and picking an item opens TransactionNewActivity
                // instead. On a recreate the fragment manager restores the fragments it had, so
                // they are added on a first create only.
                if (rl == null) {
                    t.Add(Resource.Id.trx_list_frag, _trxListFrag);
                    if (bundle == null) t.Commit();
                }
                else {
                    _isSplitScreen = true;
                    _trxFrag = new TransactionNewFragment();
                    t.Add(Resource.Id.trx_list_frag, _trxListFrag);
                    t.Add(Resource.Id.trx_new_detail_frag, _trxFrag);
                    if (bundle == null) t.Commit();
                    // The Up button is enabled only in split mode, and pressing it is handled as
                    // Home in OnOptionsItemSelected, which finishes this activity and opens
                    // MainActivity.
                    base.ActionBar.SetDisplayHomeAsUpEnabled(true);
                }
            }
            catch (Exception ex) {
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null) {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                this.ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        /// <summary>
        /// This is async void, so every failure has to be caught here and shown in the error
        /// dialog. childPosition indexes the role list of the chosen type; for example, 1 picks the
        /// second role. An index outside the list throws and ends up in the same error dialog.
        /// </summary>
        public async void ShowNewTrx(brivoNorNewTransactionType TransactionProcessItem, int childPosition) {
            try {
                GlobalHelper.ShowProgressDialog(this);

                var cred = WFCoreLib.WorkflowBase.CurrentUserCredentials;
                var newTrx = await WFCoreLib.WorkflowBase.ViewModel_WFTransaction.CreateTransaction(
                cred,TransactionProcessItem.ProcessID.ToString(),TransactionProcessItem.ActivityID.ToString(), TransactionProcessItem.ListOfRoles[childPosition], TransactionProcessItem.FormID.ToString());

                // LoadTrx returns a string, and any text that is not blank after trimming is
                // treated as a failed load.
                string _return = TrxHelper.LoadTrx(TransactionProcessItem.ProcessID, TransactionProcessItem.ActivityID, TransactionProcessItem.FormID, TransactionProcessItem.ListOfRoles[childPosition], newTrx);

                if (_return.Trim() != "") {
                    throw new Exception("New transaction could not be loaded.");
                }

                this.Title = TransactionProcessItem.ProcessName;

                // A null detail fragment means the single-pane layout, so the transaction opens in
                // its own activity and this one is finished.
                if (_trxFrag == null) {
                    //new transaction
                    this.StartActivity(typeof(TransactionNewActivity));
                    //finish original fragment
                    this.Finish();
                }
                else {

                    //recreate menu
                    if (_formSDK == FormSDK.SDK_GINGERBREAD) {
                        RecreateMenus11();
                    }
                    else {
                        RecreateMenus11();
                    }

                    //replace trx fragment
                    AndroidX.Fragment.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                    // The detail fragment in the container (the one Back may have restored) is
                    // swapped for a new instance so it reads the newly loaded transaction. Adding
                    // the swap to the back stack lets Back return to the previous detail.
                    _trxFrag = null;
                    _trxFrag = new TransactionNewFragment();
                    ft.Replace(Resource.Id.trx_new_detail_frag, _trxFrag);
                    ft.AddToBackStack(null);
                    ft.Commit();
                }
            }
            catch (Exception ex) {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null) {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                this.ShowDialog(GlobalHelper._error_Dialog);
            }
            // This runs after both the success path and the catch path, so the progress dialog is
            // hidden either way.
            GlobalHelper.HideProgressDialog(); //for the ease of use	
        }

        public override bool OnCreateOptionsMenu(IMenu menu) {
            _menu = menu;

            // In split mode, once a transaction is loaded, each action's Key becomes a sub-menu
            // item id and its Value becomes the title. Those ids later reach the default case of
            // OnOptionsItemSelected.
            if (_isSplitScreen) {
                MenuInflater.Inflate(Resource.Menu.actions, _menu);

                //recreate submenu
                IMenuItem _miActions = _menu.FindItem(Resource.Id.action_actions);
                if (TrxHelper.IsTrxLoaded()) {
                    ISubMenu _subMenu = _miActions.SubMenu;
                    _subMenu.Clear();
                    if (TrxHelper._actions != null) {
                        foreach (brivoNorActionBarList item in TrxHelper._actions) {
                            _subMenu.Add(0, item.Key, 0, item.Value);
                        }
                    }
                }
            }
            else {
                MenuInflater.Inflate(Resource.Menu.global, _menu);
            }

            // Returning true makes the menu visible.
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            bool returnValue = false;
            // Respond to the action bar's Up/Home button
            switch (item.ItemId) {
                case Android.Resource.Id.Home: {
                        Finish();
                        StartActivity(typeof(MainActivity));
                        returnValue = true;
                        break;
                    }
                case Resource.Id.action_logout: {
                        GlobalHelper.SetLoggedIn(this, false);
                        GlobalHelper.SetUsername(this, "");
                        GlobalHelper.SetPassword(this, "");
                        GlobalHelper.SetRememberMe(this, false);
                        GlobalHelper.SetToken(this, "");
                        Intent i = new Intent(this.ApplicationContext, typeof(LoginActivity));
                        i.SetFlags(ActivityFlags.ClearTop);
                        // Here the current activity is finished before the login screen starts, in
                        // addition to ClearTop.
                        Finish();
                        StartActivity(i);
                        returnValue = true;
                        break;
                    }
                case Resource.Id.action_refresh: {
                        // Refresh reloads the transaction types and restarts the activity, but
                        // returnValue stays false.
                        GlobalHelper.RefreshActivity(this, () => WFCoreLib.WorkflowBase.ViewModel_WFTransaction.GetTransactionTypes(WFCoreLib.WorkflowBase.CurrentUserCredentials));
                        break;
                    }
                case Resource.Id.action_settings: {
                        StartActivity(typeof(PreferenceClasses.PreferencesActivity));
                        returnValue = true;
                        break;
                    }
                default: {
                        // Ids below 15 are the routing action keys of the actions sub-menu, as in
                        // TransactionNewActivity.
                        if (item.ItemId < 15 && TrxHelper._trx != null) {
                            // _routingDialog is passed in, and OnCreateDialog builds that id using
                            // GlobalHelper._currentRoutingStatus as the message.
                            TrxHelper.RouteNewTransaction(this, item.ItemId, _routingDialog);
                            returnValue = true;
                        }
                        else returnValue = base.OnOptionsItemSelected(item);
                        break;
                    }
            }
            return returnValue;
        }

        /// <summary>
        /// This clears the menu and inflates the actions menu into it again. Any exception is
        /// swallowed, so a menu failure never interrupts loading a transaction.
        /// </summary>
        private void RecreateMenus11() {
            try {
                if (_menu != null) {
                    _menu.Clear();
                    MenuInflater.Inflate(Resource.Menu.actions, _menu);
                    IMenuItem _miActions = _menu.FindItem(Resource.Id.action_actions);
                    // The sub-menu is refilled only when a detail fragment exists and a
                    // transaction is loaded; otherwise the freshly inflated actions menu keeps its
                    // default items.
                    if (_trxFrag != null) {
                        if (TrxHelper.IsTrxLoaded()) {
                            //recreate submenu
                            ISubMenu _subMenu = _miActions.SubMenu;
                            _subMenu.Clear();
                            if (TrxHelper._actions != null) {
                                foreach (brivoNorActionBarList item in TrxHelper._actions) {
                                    _subMenu.Add(0, item.Key, 0, item.Value);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) {
            }
        }

        protected override Dialog OnCreateDialog(int id) {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);
            // The last error message is read and then cleared on every call, whatever the id.
            // Because managed dialogs are cached, the error text is fixed into the dialog when it
            // is first built.
            string message = GlobalHelper._lastErrorMessage;

            GlobalHelper._lastErrorMessage = "";
            switch (id) {
                case _routingDialog: {
                        return dialogBuilder.SetTitle(Resource.String.notice_single)
                        .SetMessage(GlobalHelper._currentRoutingStatus)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.btn_ok, RestartActivity)
                        .Create();
                    }
                case GlobalHelper._error_Dialog: {
                        return dialogBuilder.SetTitle(Resource.String.error)
                        .SetMessage(message)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.btn_ok, ClearErrorDialog)
                        .Create();
                    }
            }
            return base.OnCreateDialog(id);
        }

        private void RestartActivity(object sender, DialogClickEventArgs e) {
            // Removing the routing dialog makes the next routing build it again with the current
            // status. If MainActivity is already in the task, ClearTop closes the activities above
            // it, including this one.
            this.RemoveDialog(_routingDialog);
            Intent _newIntent = new Intent(this.ApplicationContext, typeof(Activities.MainActivity));
            _newIntent.SetFlags(ActivityFlags.ClearTop);
            this.StartActivity(_newIntent);
        }

        private void ClearErrorDialog(object sender, DialogClickEventArgs e) {
            this.RemoveDialog(GlobalHelper._error_Dialog);
            GlobalHelper._lastErrorMessage = "";
        }

    }
}
