/*
 * Shows the documents of the current process and lets the user route the transaction that is open.
 * When the layout has a split pane, the document list and a TransactionReviewFragment sit side by
 * side; otherwise only the list is shown, and RefreshData opens DocumentActivity. Each action of
 * the open transaction becomes a toolbar submenu item, and picking one calls OnAction. OnAction
 * may first show the ad hoc user picker or the next-step picker, and those pickers' callbacks call
 * OnAction again until it can call InboxTrxHelper to route the document. The chosen user, chosen
 * next step and pending action are fields shared across these calls, and the dialogs stay cached
 * by the activity until RemoveDialog is called.
 */
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using WFAndroidMobile.Adapters;
using WFAndroidMobile.Fragments;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.PreferenceClasses;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using static WFCoreLib.WorkflowBase;
using WFCoreLib;

namespace WFAndroidMobile.Activities
{
    [Activity(
        Label = "@string/ApplicationName",
        MainLauncher = false,
        Icon = "@drawable/ic_logo_eworkflow_small"
    )]
    public class InboxDetailActivity : FragmentActivity
    {
        /// <summary>
        /// Kept from OnCreateOptionsMenu so that RecreateMenus11 can fill the same menu again
        /// later.
        /// </summary>
        Android.Views.IMenu _menu;
        FormFactor _formFactor;
        /// <summary>
        /// Stays SDK_NOT_DEFINED until OnCreate reads the real value.
        /// </summary>
        FormSDK _formSDK = FormSDK.SDK_NOT_DEFINED;
        /// <summary>
        /// Set in OnCreate from whether the layout has pnlSplitPane; it picks the menu resource and
        /// what RefreshData does.
        /// </summary>
        public bool _isSplitScreen;
        ProcessDocsFragment _frgInboxList;
        /// <summary>
        /// Only created in split mode, so it is null in single-pane layouts.
        /// </summary>
        TransactionReviewFragment _frgTrx;

        /// <summary>
        /// Dialog ids passed to ShowDialog and matched in OnCreateDialog; they must stay distinct
        /// from each other and from GlobalHelper._error_Dialog, which is the error dialog.
        /// </summary>
        private const int _adhocDialog = 595;
        private const int _routingDialog = 853;
        private const int _nextActionDialog = 414;

        /// <summary>
        /// The value -1 means no next step has been picked yet, and OnAction asks for one when
        /// there is more than one.
        /// </summary>
        private int _nextSelectedActivityId = -1;
        /// <summary>
        /// Holds the action that opened the next-step picker, so OnNextActivitySelected can run
        /// that action again.
        /// </summary>
        private int _nextActionId = -1;
        /// <summary>
        /// An empty string means no ad hoc recipient has been chosen, so the ad hoc action shows
        /// the picker first.
        /// </summary>
        private string _adhocUser = "";
        /// <summary>
        /// Stays null until GetNextActivityList builds it, and RefreshData sets it back to null.
        /// </summary>
        private List<string> _nextList;
        /// <summary>
        /// Holds the sorted full names shown by the ad hoc picker, so that a tapped position can be
        /// mapped back to its name.
        /// </summary>
        private List<string> _adhocList;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            GlobalThemeHelper.SetTheme(this, this);
            SetContentView(Resource.Layout.InboxDetailLayout);

            _formFactor = GlobalHelper.GetFormFactor(this);
            _formSDK = GlobalHelper.GetSDK();

            _frgInboxList = new ProcessDocsFragment();
            AndroidX.Fragment.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            // The layout resource, which can differ by device configuration, decides the mode: a
            // pnlSplitPane view means split screen.
            if (FindViewById<RelativeLayout>(Resource.Id.pnlSplitPane) == null)
            {
                _isSplitScreen = false;
                ft.Add(Resource.Id.pnlInboxList, _frgInboxList);
                // The fragments are committed only on first creation; when the activity is rebuilt
                // from a saved state, the transaction is left uncommitted.
                if (bundle == null) ft.Commit();
            }
            else
            {
                _isSplitScreen = true;
                _frgTrx = new TransactionReviewFragment();
                ft.Add(Resource.Id.pnlInboxList, _frgInboxList);
                ft.Add(Resource.Id.pnlSplitPane, _frgTrx);
                if (bundle == null) ft.Commit();

                // Shows the Up arrow, and OnOptionsItemSelected handles it by starting
                // MainActivity.
                ActionBar.SetDisplayHomeAsUpEnabled(true);
            }
            // With a process name of "Invoices" and a count of 3, the title becomes "Invoices
            // (3)".
            this.Title = GlobalHelper._currentProcessName + " (" + GlobalHelper._currentInboxCount.ToString() + ")";
        }

        /// <summary>
        /// Android builds each managed dialog once per id and reuses it, so the message or list is
        /// captured when the dialog is first shown and stays until RemoveDialog drops it.
        /// </summary>
        protected override Dialog OnCreateDialog(int id)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            switch (id)
            {
                case GlobalHelper._error_Dialog:
                    return builder.SetTitle(Resource.String.ErrorOccurred)
                        .SetMessage(GlobalHelper._lastErrorMessage)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.OK,
                            ReturnToPrevScreen)
                        .Create();
                // The routing result is shown; its OK button removes this dialog and returns to
                // MainActivity.
                case _routingDialog:
                    return builder.SetTitle(Resource.String.RouteDocument)
                        .SetMessage(GlobalHelper._currentRoutingStatus)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.OK,
                            RestartActivity)
                        .Create();
                case _adhocDialog:
                    // The items come from GetAdhocUserList, and tapping one calls
                    // OnAdHocUserSelected with that item's position.
                    return builder
                        .SetTitle(Resource.String.AdHocRouting)
                        .SetItems(GetAdhocUserList(), OnAdHocUserSelected)
                        .SetCancelable(true)
                        .SetNeutralButton(Resource.String.OK,
                            ReturnToPrevScreen)
                        .Create();
                case _nextActionDialog:
                    // The items come from GetNextActivityList in NextActivities order, which is
                    // the order OnNextActivitySelected indexes by.
                    return builder
                        .SetTitle(Resource.String.NextActivity)
                        .SetItems(GetNextActivityList(), OnNextActivitySelected)
                        .SetCancelable(true)
                        .SetNeutralButton(Resource.String.OK,
                            ReturnToPrevScreen)
                        .Create();
                default:
                    break;
            }

            // Any other id goes to the base implementation.
            return base.OnCreateDialog(id);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            _menu = menu;

            if (_isSplitScreen)
            {
                //Home Menu on the Action Bar
                MenuInflater.Inflate(Resource.Menu.Menu_InboxListSplitDetail, _menu);
                // In split mode, the toolbar icon's submenu lists the open transaction's actions.
                // Each item's id is the action Key and its title is the Value, and
                // OnOptionsItemSelected matches these keys.
                IMenuItem item = _menu.FindItem(Resource.Id.ActionBtnToolbarIcon);

                if (WorkflowBase.ViewModel_WFTransaction.Transaction != null)
                {
                    ISubMenu subMenu = item.SubMenu;
                    subMenu.Clear();
                    foreach (var action in WorkflowBase.ViewModel_WFTransaction.Transaction.ActionBarList.ToList())
                    {
                        subMenu.Add(0, action.Key, 0, action.Value);
                    }                
                }
            }
            else
            {
                //Home Menu on the Action Bar
                MenuInflater.Inflate(Resource.Menu.Menu_Inbox, _menu);
            }


            // Returning true makes the menu show.
            return true;
        }

        //Handles item selections
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            bool result = false;


            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    StartActivity(typeof(MainActivity));
                    result = true;
                    break;
                case Resource.Id.action_settings:
                    StartActivity(typeof(PreferencesActivity));
                    result = true;
                    break;
                case Resource.Id.signOutMenu:
                    // Signing out clears the stored login state, token and credentials before
                    // opening LoginActivity.
                    GlobalHelper.SetLoggedIn(this, false);
                    GlobalHelper.SetUsername(this, "");
                    GlobalHelper.SetPassword(this, "");
                    GlobalHelper.SetRememberMe(this, false);
                    GlobalHelper.SetToken(this, "");
                    Intent intent = new Intent(ApplicationContext, typeof(LoginActivity));
                    intent.SetFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    result = true;
                    break;
                case Resource.Id.refreshMenu:
                    // Refresh loads the process's documents again, then finishes this activity and
                    // starts a fresh instance, so all fields and cached dialogs are rebuilt; the title
                    // shows the count loaded.
                    GlobalHelper.RefreshActivity(this, async () =>
                    {
                        await WorkflowBase.ViewModel_WFDocumentHeaders.LoadData(WorkflowBase.CurrentUserCredentials, GlobalHelper._currentProcessID.ToString());
                        GlobalHelper._currentInboxCount = WorkflowBase.ViewModel_WFDocumentHeaders.DocumentHeaders.Count;
                    });
                    break;
                default:
                    // An id that matches no fixed menu item is looked up among the transaction's
                    // action keys. A match goes to OnAction; with no match, the base
                    // implementation handles the item.
                    bool isClicked = false;
                    if (WorkflowBase.ViewModel_WFTransaction.Transaction != null)
                    {
                        List<brivoNorActionBarList> actions = WorkflowBase.ViewModel_WFTransaction.Transaction.ActionBarList.ToList();
                        for (int x = 0; x < actions.Count; x++)
                        {
                            if (actions[x].Key == item.ItemId)
                            {
                                OnAction(item.ItemId);
                                result = true;
                                isClicked = true;
                            }
                        }
                    }
                    if (!isClicked)
                        result = base.OnOptionsItemSelected(item);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Inflates the split-detail menu into the stored menu and fills its action submenu again;
        /// it does nothing before OnCreateOptionsMenu has stored a menu.
        /// </summary>
        private void RecreateMenus11()
        {
            if (_menu != null)
            {
                //Home Menu on the Action Bar
                MenuInflater.Inflate(Resource.Menu.Menu_InboxListSplitDetail, _menu);
                IMenuItem item = _menu.FindItem(Resource.Id.ActionBtnToolbarIcon);

                if (WorkflowBase.ViewModel_WFTransaction.Transaction != null)
                {
                    ISubMenu subMenu = item.SubMenu;
                    subMenu.Clear();
                    foreach (var action in WorkflowBase.ViewModel_WFTransaction.Transaction.ActionBarList.ToList())
                    {
                        subMenu.Add(0, action.Key, 0, action.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The ad hoc action opens the recipient picker until a user is chosen. Any other action opens
        /// the next-step picker when there is more than one next step, and routes directly otherwise.
        /// </summary>
        public void OnAction(int ActionId)
        {
            // Called first so that _nextList is built before its Count is read below.
            GetNextActivityList();

            // For example, the ad hoc action with no user chosen shows the picker; after a pick,
            // OnAdHocUserSelected calls this again and it moves on to the next-step check.
            if (ActionId == (int)RoutingAction.aAddHoc && string.IsNullOrEmpty(_adhocUser))
                ShowDialog(_adhocDialog);
            else if (_nextList.Count > 1 && _nextSelectedActivityId == -1)
            {
                _nextActionId = ActionId;
                ShowDialog(_nextActionDialog);
            }
            else
            {
                // The chosen user and next step are reset before each route, so the next action asks again.
                _adhocUser = "";
                _nextSelectedActivityId = -1;
                InboxTrxHelper.RouteTheInboxDocument(this, ActionId, _routingDialog);
            }
        }

        private void OnNextActivitySelected(object sender, DialogClickEventArgs e)
        {
            // e.Which is a position in the list shown by the dialog, which was built from
            // NextActivities; the action that opened the dialog then routes.
            _nextSelectedActivityId = WorkflowBase.ViewModel_WFTransaction.Transaction.NextActivities[e.Which].Key;
            OnAction(_nextActionId);
        }

        private void OnAdHocUserSelected(object sender, DialogClickEventArgs e)
        {
            // e.Which indexes _adhocList, the same list that was given to the dialog; the user with
            // that full name is the one the document is routed to.
            brivoNorUser user = WorkflowBase.ViewModel_WFTransaction.Users.FirstOrDefault(u => _adhocList[e.Which] == $"{u.Fname} {u.Sname}");
            if (user != null)
                WorkflowBase.ViewModel_WFTransaction.Transaction.RoutingData.AdhocUserID = _adhocUser = user.UserID;
            OnAction((int)RoutingAction.aAddHoc);
        }

        private void RestartActivity(object sender, DialogClickEventArgs e)
        {
            // The routing dialog is removed so that the next route builds it again with a new
            // status.
            RemoveDialog(_routingDialog);

            Intent intent = new Intent(ApplicationContext, typeof(MainActivity));
            intent.SetFlags(
                ActivityFlags.ClearTop
                );

            StartActivity(intent);
        }

        /// <summary>
        /// OK handler for the error, ad hoc and next-step dialogs. It removes only the error dialog
        /// and clears its stored message.
        /// </summary>
        private void ReturnToPrevScreen(object sender, DialogClickEventArgs e)
        {
            RemoveDialog(GlobalHelper._error_Dialog);
            GlobalHelper._lastErrorMessage = "";
        }

        /// <summary>
        /// Fills the expandable list with an adapter over a copy of the document headers, while the
        /// progress dialog is shown.
        /// </summary>
        private void BindData()
        {
            GlobalHelper.ShowProgressDialog(this);

            InboxDetailExpAdapter mAdapter = new InboxDetailExpAdapter(this, WorkflowBase.ViewModel_WFDocumentHeaders.DocumentHeaders.ToList());

            var lv = FindViewById<ExpandableListView>(Resource.Id.exExpandableListView);

            Android.Util.DisplayMetrics dispMetrics = new Android.Util.DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(dispMetrics);
            int width = dispMetrics.WidthPixels;

            // The group indicator is placed near the right edge, between 50 and 10 converted units
            // in from the screen width.
            lv.SetIndicatorBounds(width - GlobalHelper.ConvertPixelsToDp(50), width - GlobalHelper.ConvertPixelsToDp(10));

            lv.SetAdapter(mAdapter);

            GlobalHelper.HideProgressDialog();
        }


        /// <summary>
        /// In split mode, the review fragment is replaced with a new one for the document now
        /// selected; otherwise the document opens in DocumentActivity.
        /// </summary>
        public void RefreshData()
        {
            if (_isSplitScreen)
            {
                AndroidX.Fragment.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
                ft.Remove(_frgTrx);
                _frgTrx = new TransactionReviewFragment();
                ft.Replace(Resource.Id.pnlSplitPane, _frgTrx);
                ft.Commit();
                // The next steps belong to the document now shown, so their list and dialog are built again.
                _nextList = null;
                RemoveDialog(_nextActionDialog);
            }
            else
            {
                StartActivity(typeof(DocumentActivity));
            }
        }

        /// <summary>
        /// Built once for the document shown and then cached; RefreshData drops it when another
        /// document is shown.
        /// </summary>
        private string[] GetNextActivityList()
        {
            if (_nextList == null)
            {
                _nextList = new List<string>();
                // Names are added in NextActivities order, so a dialog position is also an index
                // into NextActivities.
                foreach (brivoNorNextActivities nextActivity in  WorkflowBase.ViewModel_WFTransaction.Transaction.NextActivities)
                {
                    _nextList.Add(nextActivity.Value);
                }
            }
            return _nextList.ToArray();
        }

        private string[] GetAdhocUserList()
        {
            if (_adhocList == null)
            {
                // Sorted by full name, so the positions differ from the Users order;
                // OnAdHocUserSelected finds the user again by name.
                _adhocList = WorkflowBase.ViewModel_WFTransaction.Users.OrderBy(u => $"{u.Fname} {u.Sname}")
                                                      .Select(u => $"{u.Fname} {u.Sname}").ToList();
            }
            return _adhocList.ToArray();
        }
    }
}
