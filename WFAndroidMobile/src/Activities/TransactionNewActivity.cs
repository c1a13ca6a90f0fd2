/*
 * Hosts the screen for creating a new transaction by themeing the activity, inflating its layout
 * and placing a TransactionNewFragment in the content container. The options menu is filled from
 * the static TrxHelper._trx and TrxHelper._actions, so each action becomes a submenu entry whose
 * item id is the action key. Choosing such an entry sends the id to OnAction, which hands it to
 * TrxHelper.RouteNewTransaction together with the routing dialog id. Results and errors appear
 * through the managed-dialog API: OnAction stores its text in GlobalHelper._lastErrorMessage
 * before ShowDialog, and OnCreateDialog reads that text and then clears it.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using Android.Views;
using AndroidX.Fragment.App;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using Android.Views.Animations;
using System.IO;
using Android.Provider;
using System.Drawing;
using WFCoreLib.DataModels.Generic;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.Fragments;
using Plugin.CurrentActivity;
using Timer = System.Threading.Timer;
using Xamarin.Essentials;
using System.Diagnostics;
using System.Windows.Input;
using Debug = System.Diagnostics.Debug;

namespace WFAndroidMobile.Activities
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = false, Icon = "@drawable/ic_logo_eworkflow_small")]
    public class TransactionNewActivity : FragmentActivity
    {
        public Dictionary<int, Dictionary<int, string>> _detailValueList;
        private FormFactor _formFactor;
        private FormSDK _formSDK;
        private IMenu _menu;
        private const int _nextActionDialog = 414;
        private const int _adhocDialog = 595;
        /// <summary>
        /// Passed to TrxHelper.RouteNewTransaction and matched first in OnCreateDialog, so it must
        /// differ from GlobalHelper._error_Dialog or the error branch would never be reached.
        /// </summary>
        private const int _routingDialog = 853;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Applied before SetContentView so the layout inflates with the chosen theme.
            GlobalThemeHelper.SetTheme(this, this);
            
            _formFactor = GlobalHelper.GetFormFactor(this);
            _formSDK = GlobalHelper.GetSDK();

            SetContentView(Resource.Layout.activity_transaction_new);
            var transaction = this.SupportFragmentManager.BeginTransaction();
            var taskview = new TransactionNewFragment();
            transaction.Add(Resource.Id.content, taskview);
            // On a recreate the fragment manager restores the fragment it had.
            if (bundle == null) transaction.Commit();
        }
        /// <summary>
        /// Keeps the menu in _menu for RecreateMenus. The action submenu is cleared and then
        /// refilled, so an entry with key 3 in TrxHelper._actions becomes item id 3 with its value
        /// as the title.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            _menu = menu;
            this.MenuInflater.Inflate(Resource.Menu.rt_top_menu, _menu);
            var actionMenus = _menu.FindItem(Resource.Id.action_action);
            if (TrxHelper._trx != null)
            {
                var actionMenu = actionMenus.SubMenu;
                actionMenu.Clear();
                if (TrxHelper._actions != null)
                {
                    foreach (var x in TrxHelper._actions)
                    {
                        actionMenu.Add(0, x.Key, 0, x.Value);
                    }
                }
            }
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            bool retVal = false;
            switch (item.ItemId)
            {
                // Leaves this screen and opens MainActivity as a new start rather than relying on
                // the back stack.
                case Android.Resource.Id.Home:
                    Finish();
                    StartActivity(typeof(MainActivity));
                    retVal = true;
                    break;
                case Resource.Id.action_settings:
                    StartActivity(typeof(WFAndroidMobile.PreferenceClasses.PreferencesActivity));
                    retVal = true;
                    break;
                case Resource.Id.action_logoff:
                    {
                        #region Memory Reset
                        // Wipes the stored login, credentials and token so LoginActivity does not
                        // sign in again automatically.
                        GlobalHelper.SetLoggedIn(this, false);
                        GlobalHelper.SetUsername(this, "");
                        GlobalHelper.SetPassword(this, "");
                        GlobalHelper.SetRememberMe(this, false);
                        GlobalHelper.SetToken(this, "");
                        #endregion
                        Intent newActivity = new Intent(this.ApplicationContext, typeof(LoginActivity));
                        newActivity.SetFlags(Android.Content.ActivityFlags.ClearTop);
                        Finish();
                        StartActivity(newActivity);
                        retVal = true;
                        break;
                    }
                // Rebuilds the screen by finishing and relaunching this activity, which recreates
                // both the fragment and the menu; retVal stays false here.
                case Resource.Id.action_refresh:
                    Finish();
                    StartActivity(typeof(TransactionNewActivity));
                    break;
                default:
                    bool handled = false;
                    // Only ids below 15 count as transaction actions, and only while
                    // TrxHelper._trx is set; an action with key 3 goes to OnAction(3), while every
                    // other id falls through to the base handler.
                    if (item.ItemId < 15)
                    {
                        if (TrxHelper._trx != null)
                        {
                            OnAction(item.ItemId);
                            retVal = true;
                            handled = true;
                        }
                    }
                    if (handled == false)
                    {
                        retVal = base.OnOptionsItemSelected(item);
                    }
                    break;

            }
            return retVal;
        }

        /// <summary>
        /// Re-inflates the top menu into the stored _menu, using TrxHelper.IsTrxLoaded to decide
        /// whether the actions are filled in. It does nothing until OnCreateOptionsMenu has stored
        /// a menu.
        /// </summary>
        private void RecreateMenus()
        {
            if (_menu != null)
            {
                this.MenuInflater.Inflate(Resource.Menu.rt_top_menu, _menu);
                var actionMenus = _menu.FindItem(Resource.Id.action_action);
                if (TrxHelper.IsTrxLoaded())
                {
                    var actionMenu = actionMenus.SubMenu;
                    actionMenu.Clear();
                    if (TrxHelper._actions != null)
                    {
                        foreach (var x in TrxHelper._actions)
                        {
                            actionMenu.Add(0, x.Key, 0, x.Value);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Any exception from routing hides the progress dialog and shows the error dialog. For
        /// example, message "A" with an inner message "B" is shown as "A InnerEx: B".
        /// </summary>
        public void OnAction(int ActionId)
        {
            try
            {
                TrxHelper.RouteNewTransaction(this, ActionId, _routingDialog);
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                }
                ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        /// <summary>
        /// Forwards permission results to Xamarin.Essentials so its pending permission requests
        /// complete, then passes them to the base class.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        protected override Dialog OnCreateDialog(int id)
        {
            // The message is taken and reset on every call, including for the routing dialog, so
            // each stored error is shown at most once.
            string LastErrorMessage = GlobalHelper._lastErrorMessage;
            GlobalHelper._lastErrorMessage = "";
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            if (id == _routingDialog)
            {
                // Managed dialogs are cached per id, so the status text is read from
                // GlobalHelper._currentRoutingStatus only when this dialog is first built.
                return builder.SetTitle(Resource.String.routing_progress).SetMessage(GlobalHelper._currentRoutingStatus)
                          .SetCancelable(false)
                          .SetNeutralButton(Resource.String.button_ok, RestartActivity)
                          .Create();
            }
            else if (id == GlobalHelper._error_Dialog)
            {
                return builder.SetTitle(Resource.String.transaction_errortitle)
                          .SetMessage(LastErrorMessage)
                          .SetCancelable(false)
                          .SetNeutralButton(Resource.String.button_ok, ClearErrorDialog)
                          .Create();
            }
            return base.OnCreateDialog(id);

        }

        /// <summary>
        /// Removing the routing dialog makes the next routing build it again with the current
        /// status. ClearTop brings back an existing MainActivity and drops the activities above it,
        /// this one included.
        /// </summary>
        private void RestartActivity(object sender, DialogClickEventArgs e)
        {
            RemoveDialog(_routingDialog);
            Intent newActivity = new Intent(this.ApplicationContext, typeof(MainActivity));
            newActivity.SetFlags(Android.Content.ActivityFlags.ClearTop);
            StartActivity(newActivity);
        }

        private void ClearErrorDialog(object sender, DialogClickEventArgs e)
        {
            // Removing the cached error dialog makes the next ShowDialog rebuild it with the
            // newest message instead of showing the old one.
            RemoveDialog(GlobalHelper._error_Dialog);
            GlobalHelper._lastErrorMessage = "";
        }


    }
}
