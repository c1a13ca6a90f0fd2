/*
 * Shows one workflow document, titled from ViewModel_WFTransaction.Transaction, inside a
 * TransactionReviewFragment, and routes it through actions listed in the options menu. Action ids
 * come from the transaction's ActionBarList. Picking one runs OnAction, which may first open a
 * list dialog for an ad hoc user or for the next activity; that dialog's item handler then calls
 * OnAction again with the choice stored in a field. These choice fields are reset before
 * InboxTrxHelper routes the document, and OK on the routing result dialog returns to MainActivity.
 * Error and status texts come from shared GlobalHelper fields and are shown through the activity's
 * managed dialogs.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WFAndroidMobile.Fragments;
using WFAndroidMobile.Helpers;
using System.Linq;
using static WFCoreLib.WorkflowBase;
using System.Collections.Generic;
using System;
using WFCoreLib.DataModels.Generic;
using AndroidX.Fragment.App;
using WFCoreLib.DataModels.Workflow;
using System.Diagnostics;

namespace WFAndroidMobile.Activities
{
    [Activity(Label = "@string/ApplicationName",  MainLauncher = false, Icon = "@drawable/ic_logo_eworkflow_small")]
    public class DocumentActivity : FragmentActivity
    {
        /// <summary>
        /// Menu passed to OnCreateOptionsMenu, held so the actions submenu can be rebuilt.
        /// </summary>
        private IMenu _menu;
        private FormSDK _formSDK;
        public bool _smallscreen;

        /// <summary>
        /// -1 means no next activity chosen yet. While it stays -1 and more than one next activity
        /// exists, OnAction shows the choice dialog instead of routing.
        /// </summary>
        private int _nextSelectedActivityId = -1;
        /// <summary>
        /// Action that is waiting for the next-activity choice; OnNextActivitySelected replays it.
        /// </summary>
        private int _nextActionId = -1;
        /// <summary>
        /// Empty means no ad hoc user chosen; an ad hoc action keeps asking until this holds a
        /// UserID.
        /// </summary>
        private string _adhocUser = "";

        /// <summary>
        /// Dialog ids must stay distinct from each other and from GlobalHelper._error_Dialog, which
        /// OnCreateDialog reserves for the error dialog.
        /// </summary>
        const int _nextActionDialog = 414;
        const int _adhocDialog = 595;
        const int _routingDialog = 853;

        /// <summary>
        /// Built lazily the first time they are needed, then cached for the life of the activity.
        /// </summary>
        List<string> _nextList;
        List<string> _adhocList;

        /// <summary>
        /// Review fragment for the document, placed in container_content.
        /// </summary>
        TransactionReviewFragment _frgTrx;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _formSDK = GlobalHelper.GetSDK();

            // The progress dialog covers theme, layout and fragment setup and is hidden at the end
            // of OnCreate.
            GlobalHelper.ShowProgressDialog(this);

            GlobalThemeHelper.SetTheme(this, this);

            SetContentView(Resource.Layout.activity_table);

            // The review fragment is added on a first create only; on a recreate the fragment
            // manager restores the one it had.
            var trx = SupportFragmentManager.BeginTransaction();
            _frgTrx = new TransactionReviewFragment();
            trx.Add(Resource.Id.container_content, _frgTrx);
            if (bundle == null) trx.Commit();

            // The title is DocPrfx followed directly by DocNumber, with no separator; OnResume
            // sets it again from the current transaction.
            Title = ViewModel_WFTransaction.Transaction.RoutingData.DocPrfx + ViewModel_WFTransaction.Transaction.RoutingData.DocNumber;
  
            GlobalHelper.HideProgressDialog();
        }

        protected override void OnResume()
        {
            base.OnResume();
            Title = ViewModel_WFTransaction.Transaction.RoutingData.DocPrfx + ViewModel_WFTransaction.Transaction.RoutingData.DocNumber;
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
        }

        protected override Dialog OnCreateDialog(int id)
        {
            // Android builds a dialog once per id and reuses it on later ShowDialog calls until
            // RemoveDialog drops it, so the GlobalHelper text read here is fixed when the dialog
            // is first shown.
            AlertDialog.Builder builder = new AlertDialog.Builder(this);

            switch (id)
            {
                case GlobalHelper._error_Dialog:
                    return builder.SetTitle(Resource.String.Development_Note).SetMessage(GlobalHelper._lastErrorMessage).SetCancelable(false).SetNeutralButton(Resource.String.OkButton, ReturnToPrevScreen).Create();
                // OK on the routing result leaves this screen for MainActivity.
                case _routingDialog:
                    return builder.SetTitle(Resource.String.RoutingStatus).SetMessage(GlobalHelper._currentRoutingStatus).SetCancelable(false).SetNeutralButton(Resource.String.OkButton, RestartActivity).Create();
                case _adhocDialog:
                    {
                        // Tapping a name calls OnAdHocUserSelected with that name's index in the
                        // sorted list from GetAdhocUserList.
                        return builder.SetTitle(Resource.String.AdHocUser).SetItems(GetAdhocUserList(), OnAdHocUserSelected).SetCancelable(true).SetNeutralButton(Resource.String.OkButton, ReturnToPrevScreen).Create();
                    }
                case _nextActionDialog:
                    {
                        // Items are the Values of NextActivities in their order, so a tapped index
                        // maps straight back to the same entry.
                        return builder.SetTitle(Resource.String.NextActivity).SetItems(GetNextActivityList(), OnNextActivitySelected).SetCancelable(true).SetNeutralButton(Resource.String.OkButton, ReturnToPrevScreen).Create();                      
                    }
            }

            return base.OnCreateDialog(id);
        }

        private void RestartActivity(object sender, DialogClickEventArgs e)
        {
            // Dropped so the next routing result builds a new dialog with the new status text.
            this.RemoveDialog(_routingDialog);

            Intent myIntend = new Intent(this.ApplicationContext, typeof(MainActivity));
            // ClearTop returns to an existing MainActivity and closes the activities above it,
            // this one included.
            myIntend.SetFlags(ActivityFlags.ClearTop);
            this.StartActivity(myIntend);
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            base.OnRestoreInstanceState(savedInstanceState);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            _menu = menu;

            MenuInflater.Inflate(Resource.Menu.formworkflowmenu, _menu);

            // The actions submenu is refilled each time the menu is created. Without a
            // transaction, the inflated entries are left as they are.
            IMenuItem actionsItem = _menu.FindItem(Resource.Id.mnu_actions);
            if (ViewModel_WFTransaction.Transaction != null)
            {
                ISubMenu actionsMenu = actionsItem.SubMenu;


                actionsMenu.Clear();

                var values = ViewModel_WFTransaction.Transaction.ActionBarList.ToList();
                foreach (var action in values)
                {                  
                    // The Key becomes the menu item id, which the default branch of
                    // OnOptionsItemSelected matches back to an action.
                    actionsMenu.Add(0, action.Key, 0, action.Value);
                }
            }

            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            bool result = false;
            switch (item.ItemId) // Handle item selection
            {
                case Android.Resource.Id.Home:
                    // This screen is closed before MainActivity is opened.
                    Finish();
                    StartActivity(typeof(MainActivity));
                    result = true;
                    break;
                case Resource.Id.mnu_preferences:
                    StartActivity(typeof(PreferenceClasses.PreferencesActivity));
                    result = true;
                    break;
                case Resource.Id.mnu_refresh:
                    // Loads the document again and restarts this activity with it; result stays
                    // false here.
                    GlobalHelper.RefreshActivity(this, () => ViewModel_WFTransaction.GetTransaction(CurrentUserCredentials, GlobalHelper._currentRoutingID.ToString(), GlobalHelper._currentFormID.ToString()));
                    break;
                case Resource.Id.mnu_logout:
                    // Logout clears the stored login flag, credentials, remember-me setting and
                    // token, then opens LoginActivity.
                    GlobalHelper.SetLoggedIn(this, false);
                    GlobalHelper.SetUsername(this, "");
                    GlobalHelper.SetPassword(this, "");
                    GlobalHelper.SetRememberMe(this, false);
                    GlobalHelper.SetToken(this, "");

                    Intent intendLogin = new Intent(this.ApplicationContext, typeof(LoginActivity));
                    intendLogin.SetFlags(ActivityFlags.ClearTop);
                    this.StartActivity(intendLogin);

                    result = true;
                    break;
                default:                   
                    bool foundIt = false;
                    if (ViewModel_WFTransaction.Transaction != null)
                    {
                        // An item id equal to an ActionBarList Key is a workflow action; an id
                        // that matches no Key goes to the base class.
                        List<brivoNorActionBarList> values = ViewModel_WFTransaction.Transaction.ActionBarList.ToList();

                        for (int i = 0; i < values.Count; i++)
                        {
                            if (values[i].Key == item.ItemId)
                            {
                                OnAction(item.ItemId);
                                result = true;
                                foundIt = true;
                            }
                        }
                    }

                    if (foundIt == false)
                    {
                        result = base.OnOptionsItemSelected(item);
                    }
                    break;
            }

            return result;
        }

        private void RecreateMenus11()
        {
            if (_menu != null)
            {
                MenuInflater.Inflate(Resource.Menu.formworkflowmenu, _menu);

                IMenuItem actionsItem = _menu.FindItem(Resource.Id.mnu_actions);
                if (ViewModel_WFTransaction.Transaction != null)
                {
                    ISubMenu actionsMenu = actionsItem.SubMenu;

                    actionsMenu.Clear();
                    var values = ViewModel_WFTransaction.Transaction.ActionBarList.ToList();

                    foreach (var action in values)
                        actionsMenu.Add(0, action.Key, 0, action.Value);
                }
            }
        }

        /// <summary>
        /// The ad hoc action first asks for a user until one is chosen, then routes.
        /// With more than one next activity the choice dialog is shown first, then the action routes.
        /// </summary>
        public void OnAction(int ActionId)
        {
            // Builds _nextList on the first call; the count check below needs it.
            GetNextActivityList();
            // Example: an ad hoc action with two next activities first shows the user list. After
            // a user is picked, it comes back through OnAdHocUserSelected and shows the
            // next-activity list, with _nextActionId set to the ad hoc action.
            if (ActionId == (int)RoutingAction.aAddHoc && string.IsNullOrEmpty(_adhocUser))
            {
                 ShowDialog(_adhocDialog);
                 return;
            }


            // With one next activity, or none, no choice is asked and the action routes at once.
            if (_nextList.Count > 1 && _nextSelectedActivityId == -1)
            {
                _nextActionId = ActionId;
                ShowDialog(_nextActionDialog);
                return;
            }
          
            // The chosen user and next activity are reset before each route, so the next action asks again.
            _adhocUser = "";
            _nextSelectedActivityId = -1;
            InboxTrxHelper.RouteTheInboxDocument(this, ActionId, _routingDialog);
        }

        private void OnNextActivitySelected(object sender, DialogClickEventArgs e)
        {
            // The tapped index is a position in NextActivities, which filled the dialog; the action
            // that opened it then routes.
            _nextSelectedActivityId = ViewModel_WFTransaction.Transaction.NextActivities[e.Which].Key;
            // Example: for action 5 with two next activities, tapping the second item stores the
            // second entry's Key here, and OnAction(5) then passes the check and routes.
            OnAction(_nextActionId);
        }

        private void OnAdHocUserSelected(object sender, DialogClickEventArgs e)
        {
          
            // The tapped index points into the sorted _adhocList, not into Users, so the user is
            // found again by full name.
            var tempName = _adhocList[e.Which];   
            // When two users share the same full name, the first of them in Users is taken.
            brivoNorUser user = ViewModel_WFTransaction.Users.FirstOrDefault(u => tempName == $"{u.Fname} {u.Sname}");
            // If no user matches, _adhocUser stays empty and the call below shows the user list
            // again.
            if(user != null)
            {
                _adhocUser = user.UserID;
                ViewModel_WFTransaction.Transaction.RoutingData.AdhocUserID = _adhocUser;
            }

            OnAction((int)RoutingAction.aAddHoc);
        }


        private string[] GetNextActivityList()
        {
            if(_nextList == null)
            {
                // Built once per activity instance; later changes to NextActivities do not reach
                // this list.
                _nextList = new List<string>();
                foreach (var na in ViewModel_WFTransaction.Transaction.NextActivities)
                    _nextList.Add(na.Value);
            }

            // ToArray gives the dialog a copy and leaves the cached list unchanged.
            return _nextList.ToArray();
        }


        private string[] GetAdhocUserList()
        {
            if(_adhocList == null)
            {
                if(ViewModel_WFTransaction.Users != null)
                    _adhocList = ViewModel_WFTransaction.Users.OrderBy(u => $"{u.Fname} {u.Sname}")
                                                      .Select(u => $"{u.Fname} {u.Sname}").ToList();
                else
                    _adhocList = new List<string>();
            }

            return _adhocList.ToArray();
        }

        private void ReturnToPrevScreen(object sender, DialogClickEventArgs e)
        {
            // Clears the error text so the next error dialog starts empty.
            this.RemoveDialog(GlobalHelper._error_Dialog);
            GlobalHelper._lastErrorMessage = "";
        }

      
    }
}
