/*
 * Hosts a ViewPager whose pages come from TimeManagementPagerAdapter, with the shared theme
 * applied before the layout is set. Error and event messages use managed dialogs. A message is
 * stored first, either in GlobalHelper._lastErrorMessage or in _eventMessage, and ShowDialog is
 * then called with the matching id. OnCreateDialog builds the dialog text from that stored
 * message. The OK handler removes the dialog and clears the message, so the next ShowDialog builds
 * the dialog again with new text. The options menu handles Home, settings, logout and a refresh
 * that reloads the time-management data and restarts the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Core.View;
using AndroidX.ViewPager.Widget;
using WFAndroidMobile.Adapters;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.PreferenceClasses;

namespace WFAndroidMobile.Activities {

    /// <summary>
    /// Hosts the paged time-management screen. Errors go through the shared last-error message and
    /// the GlobalHelper._error_Dialog id, and the event dialog text goes through _eventMessage.
    /// </summary>
    [Activity(Label = "Time Management")]
    public class TimeManagementActivity : FragmentActivity {

        private TimeManagementPagerAdapter mSectionsPagerAdapter;
        private ViewPager mViewPager;
        /// <summary>
        /// Callers set _eventMessage before calling ShowDialog with this id, because OnCreateDialog
        /// reads the message only when it builds the dialog.
        /// </summary>
        public const int _eventDialog = 9002;
        public string _eventMessage = "";

        private IMenu _menu;

        protected override void OnCreate(Bundle bundle) {

            base.OnCreate(bundle);
            GlobalThemeHelper.SetTheme(this, this);

            SetContentView(Resource.Layout.time_management);

            // Create the adapter that will return a fragment for each of the
            // primary sections of the activity.
            mSectionsPagerAdapter = new TimeManagementPagerAdapter(SupportFragmentManager, this);

            // Set up the ViewPager with the sections adapter.
            mViewPager = FindViewById<ViewPager>(Resource.Id.pager);
            // Pages up to two positions away from the current one stay alive, so swiping between
            // nearby pages does not rebuild their fragments.
            mViewPager.OffscreenPageLimit = 2;
            mViewPager.Adapter = mSectionsPagerAdapter;
        }

        /// <summary>
        /// This method matches the RefreshData delegate signature. It moves the pager back to the
        /// first page with an animation. Any failure hides the progress dialog and stores the
        /// exception message, with the inner message appended when there is one, before the error
        /// dialog is shown.
        /// </summary>
        public void RefreshData(object sender, EventArgs e) {
            try {
                mViewPager.SetCurrentItem(0, true);

            }
            catch (Exception ex) {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null) {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                this.ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        /// <summary>
        /// Android caches a managed dialog per id after building it here. That is why each OK
        /// handler calls RemoveDialog; without it, a later ShowDialog would show the old message
        /// again.
        /// </summary>
        protected override Dialog OnCreateDialog(int id) {
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);

            switch (id) {
                case GlobalHelper._error_Dialog: {
                        return dialogBuilder.SetTitle(Resource.String.error)
                        .SetMessage(GlobalHelper._lastErrorMessage)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.btn_ok, ClearErrorDialog)
                        .Create();
                    }
                case _eventDialog: {
                        return dialogBuilder.SetTitle("Event")
                        .SetMessage(_eventMessage)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.btn_ok, ClearEventDialog)
                        .Create();
                    }
            }
            return base.OnCreateDialog(id);
        }

        private void ClearEventDialog(object sender, DialogClickEventArgs e) {
            _eventMessage = "";
            this.RemoveDialog(_eventDialog);
        }

        private void ClearErrorDialog(object sender, DialogClickEventArgs e) {
            this.RemoveDialog(GlobalHelper._error_Dialog);
            GlobalHelper._lastErrorMessage = "";
        }

        public override bool OnCreateOptionsMenu(IMenu menu) {
            _menu = menu;

            MenuInflater.Inflate(Resource.Menu.global, _menu);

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
                case Resource.Id.action_settings: {
                        StartActivity(typeof(PreferencesActivity));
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
                        // ClearTop means that if LoginActivity is already in the task, the
                        // activities above it are closed. The stored login state, credentials,
                        // remember-me flag and token are all cleared before that happens.
                        i.SetFlags(ActivityFlags.ClearTop);
                        StartActivity(i);
                        returnValue = true;
                        break;
                    }
                case Resource.Id.action_refresh: {
                        // Refresh loads the time off again and restarts the activity so all pages
                        // reload. It still returns false, which lets the event continue to other
                        // handlers.
                        GlobalHelper.RefreshActivity(this, () => WFCoreLib.WorkflowBase.ViewModel_WFTimeManagement.GetTimeManagement(WFCoreLib.WorkflowBase.CurrentUserCredentials));
                        break;
                    }
                default: {
                        // Items this menu does not handle are passed to the base class, and its
                        // return value is used.
                        returnValue = base.OnOptionsItemSelected(item);
                        break;
                    }
            }
            return returnValue;
        }

    }
    
}
