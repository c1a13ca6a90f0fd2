/*
 * Runs the signed-in home screen. Each feature has a label Button and an ImageButton that share
 * one click handler, and most handlers load data into a static view model with
 * WorkflowBase.CurrentUserCredentials before opening the next screen. Once the view exists, the
 * greeting and the inbox counter load asynchronously. The counter listens to
 * ViewModel_WFInboxItems.PropertyChanged, and the handler it adds is removed in OnDestroyView.
 * Every async path fails the same way: hide the progress dialog, store the message plus any inner
 * message in GlobalHelper._lastErrorMessage, and show the shared error dialog. Inbox and New open
 * a fragment inside MainActivity in split-screen mode and a separate activity otherwise.
 */
using AndroidX.Fragment.App;
using System;
using Android.Views;
using Android.OS;
using Android.Widget;
using WFAndroidMobile.Activities;
using WFAndroidMobile.PreferenceClasses;
using static WFCoreLib.WorkflowBase;
using WFCoreLib;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using Android.Content;
using ActivityFlags = Android.Content.ActivityFlags;
using Android.Graphics;
using Android.Provider;
using Button = Android.Widget.Button;

namespace WFAndroidMobile.Fragments
{
    public class MainFragment : Fragment
    {
        /// <summary>
        /// Request code for both the Settings and the Alerts activities, so the code alone does not
        /// tell which of the two returned.
        /// </summary>
        private const int ResultSettings = 500;
        private const int DialogNotConfigured = 100;

        /// <summary>
        /// Spinner for the inbox total; UpdateInboxCounter makes it visible, and its handler hides
        /// it once the total is written.
        /// </summary>
        private ProgressBar _pgbInboxCount;
        private TextView _lblInboxCount;
        /// <summary>
        /// Same view as the profile icon tile; UpdateGreeting puts the user's picture on it.
        /// </summary>
        private ImageButton _btnProfileMain;
        private TextView _lblGreeting;

        /// <summary>
        /// The inbox counter's handler on the model, kept so that OnDestroyView can remove it.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler _inboxCountChanged;

        #region Life Cycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle saveInstance)
        {
            // main_layout is inflated with an inflater cloned in the chosen theme.
            ContextThemeWrapper contextThemeWrapper = new ContextThemeWrapper(this.Activity, GlobalThemeHelper.GetThemeId(this.Activity));
            LayoutInflater localInflater = inflator.CloneInContext(contextThemeWrapper);

            View view = localInflater.Inflate(Resource.Layout.main_layout, container, false);

            // Settings button, both Image and Text.
            Button settingsButton = (Button)view.FindViewById(Resource.Id.btnSettingsLbl);
            // Label and icon are separate views wired to the same handler, so tapping either does
            // the same thing.
            settingsButton.Click += btnSettings_Click;
            ImageButton settingsIcon = (ImageButton)view.FindViewById(Resource.Id.btnSettingsIcon);
            settingsIcon.Click += btnSettings_Click;

            // Inbox button, both Image and Text.
            Button inboxButton = (Button)view.FindViewById(Resource.Id.btnInboxLbl);
            inboxButton.Click += btnInbox_Click;
            ImageButton inboxIcon = (ImageButton)view.FindViewById(Resource.Id.btnInboxIcon);
            inboxIcon.Click += btnInbox_Click;

            // New button, both Image and Text.
            Button newButton = (Button)view.FindViewById(Resource.Id.btnNewLbl);
            newButton.Click += btnNew_Click;
            ImageButton newIcon = (ImageButton)view.FindViewById(Resource.Id.btnNewIcon);
            newIcon.Click += btnNew_Click;

            // Profile button, both Image and Text.
            Button profileButton = (Button)view.FindViewById(Resource.Id.btnProfileLbl);
            profileButton.Click += btnProfile_Click;
            ImageButton profileIcon = (ImageButton)view.FindViewById(Resource.Id.btnProfileIcon);
            profileIcon.Click += btnProfile_Click;

            // Time Management button, both Image and Text.
            Button timeManButton = (Button)view.FindViewById(Resource.Id.btnTimeManLbl);
            timeManButton.Click += btnTimeManagement_Click;
            ImageButton timeManIcon = (ImageButton)view.FindViewById(Resource.Id.btnTimeManIcon);
            timeManIcon.Click += btnTimeManagement_Click;

            // Alerts button, both Image and Text.
            Button alertsButton = (Button)view.FindViewById(Resource.Id.btnAlertsLbl);
            alertsButton.Click += btnAlerts_Click;
            ImageButton alertsIcon = (ImageButton)view.FindViewById(Resource.Id.btnAlertsIcon);
            alertsIcon.Click += btnAlerts_Click;

            // Kept as fields because the async greeting and counter code update them after
            // OnCreateView has returned.
            _pgbInboxCount = view.FindViewById<ProgressBar>(Resource.Id.pgbInboxCount);
            _lblInboxCount = view.FindViewById<TextView>(Resource.Id.lblInboxCount);
            _lblGreeting = view.FindViewById<TextView>(Resource.Id.lblGreeting);
            _btnProfileMain = view.FindViewById<ImageButton>(Resource.Id.btnProfileIcon);
            return view;
        }

        public override void OnViewCreated(View view, Bundle saveInstance)
        {
            base.OnViewCreated(view, saveInstance);
            // Both calls are async void, so each starts its load and returns at once; the labels
            // fill in later, and their errors go to the error dialog rather than to this method.
            UpdateGreeting();
            UpdateInboxCounter();
        }

        public override void OnDestroyView()
        {
            // The counter's handler goes with the view it fills, so the model keeps no old
            // fragment alive and runs no stale handler.
            ViewModel_WFInboxItems.PropertyChanged -= _inboxCountChanged;
            base.OnDestroyView();
        }

        #endregion

        #region Buttons Events

        private void btnSettings_Click(object sender, EventArgs e)
        {
            // Started for a result from the activity, so the result goes to the host activity's
            // OnActivityResult and not to this fragment.
            Activity.StartActivityForResult(typeof(PreferencesActivity), ResultSettings);
        }

        /// <summary>
        /// An empty or missing inbox is raised as an exception so its message reaches the shared
        /// error dialog.
        /// </summary>
        private async void btnInbox_Click(object sender, EventArgs e)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            try
            {
                brivoNorUserCredentials creds = WorkflowBase.CurrentUserCredentials;
                await ViewModel_WFInboxItems.LoadData(creds);
                if (ViewModel_WFInboxItems.InboxItems == null)
                {
                    throw new Exception("Inbox could not be loaded.");
                }

                if (ViewModel_WFInboxItems.InboxItems.Count == 0)
                {
                    throw new Exception("There's nothing in your inbox.");
                }

                // Every fragment has a global context available which can be used for communication.
                // To do so, you must cast The Activity control to a special class.
                GlobalHelper.HideProgressDialog();

                // The cast assumes the host is MainActivity; any other host throws
                // InvalidCastException, which the catch below reports in the error dialog.
                if (((MainActivity)Activity)._isSplitScreen)
                {
                    ((MainActivity)Activity).LoadInboxListFragment();
                }
                else
                {
                    Activity.StartActivity(typeof(InboxActivity));
                }
                

            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }

            GlobalHelper.HideProgressDialog();
            
        }

        private async void btnNew_Click(object sender, EventArgs e)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            try
            {
                brivoNorUserCredentials creds = WorkflowBase.CurrentUserCredentials;
                // Fills ViewModel_WFTransaction.AvailableTransactionTypes; the checks below stop
                // navigation, each with its own message, when the load leaves it null or empty.
                await ViewModel_WFTransaction.GetTransactionTypes(creds);

                if (ViewModel_WFTransaction.AvailableTransactionTypes == null)
                {
                    throw new Exception("New items could not be loaded.");
                }

                if (ViewModel_WFTransaction.AvailableTransactionTypes.Count == 0)
                {
                    throw new Exception("You can't create anything.");
                }

                // Unlike the inbox handler, there is no final hide after the try; each path hides
                // the dialog itself.
                GlobalHelper.HideProgressDialog();
                if (((MainActivity)Activity)._isSplitScreen)
                {
                    ((MainActivity)Activity).LoadNewListFragment();
                }
                else
                {
                    Activity.StartActivity(typeof(TransactionNewSelectActivity));
                }

            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        private async void btnProfile_Click(object sender, EventArgs e)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            try
            {
                brivoNorUserCredentials creds = WorkflowBase.CurrentUserCredentials;
                // The profile is loaded before ProfileActivity starts, so it is already in
                // ViewModel_UserProfile when that screen opens.
                await ViewModel_UserProfile.LoadData(creds);
                GlobalHelper.HideProgressDialog();
                Activity.StartActivity(typeof(ProfileActivity));

            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
            GlobalHelper.HideProgressDialog();
        }

        private async void btnTimeManagement_Click(object sender, EventArgs e)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            try
            {
                brivoNorUserCredentials creds = WorkflowBase.CurrentUserCredentials;
                // The activity starts only after this await succeeds; if the load throws, the
                // error dialog shows instead.
                await ViewModel_WFTimeManagement.GetTimeManagement(creds);
                GlobalHelper.HideProgressDialog();
                Activity.StartActivity(typeof(TimeManagementActivity));

            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        private void btnAlerts_Click(object sender, EventArgs e)
        {
            // Shares ResultSettings with the Settings button.
            Activity.StartActivityForResult(typeof(AlertPreferencesActivity), ResultSettings);
        }
        #endregion

        #region Preference
        /// <summary>
        /// Restarts the host activity in place: its own launching intent is reused with
        /// NoAnimation, and OverridePendingTransition(0, 0) around Finish turns off the exit and
        /// enter transitions, so the screen is rebuilt without visible animation.
        /// </summary>
        public void reload()
        {
            // Taken before Finish so the same intent, with its extras, relaunches the activity.
            Intent intent = Activity.Intent;
            Activity.OverridePendingTransition(0, 0);
            intent.AddFlags(ActivityFlags.NoAnimation);
            Activity.Finish();
            Activity.OverridePendingTransition(0, 0);
            // Called on the fragment, which starts the intent through its host.
            StartActivity(intent);
        }
        #endregion

        #region Update inbox counter
        private async void UpdateInboxCounter()
        {
            try
            {
                // The spinner stays visible until the handler below writes a total.
                _pgbInboxCount.Visibility = ViewStates.Visible;
                // A handler is added each time this runs, once per view, and OnDestroyView
                // removes it with the view.
                _inboxCountChanged = (obj, args) =>
                {
                    // Other property changes are ignored; only InboxTileItems triggers a recount.
                    if (args.PropertyName == "InboxTileItems")
                    {
                        // Loop through every tile to get total
                        int _totalInboxCount = 0;
                        // Sums all three priority counts over every tile. Tiles (High 2, Medium 1,
                        // Low 0) and (0, 3, 4) give 10; an empty list gives 0.
                        foreach (brivoNorInboxItem _item in ViewModel_WFInboxItems.InboxItems)
                        {
                            _totalInboxCount += _item.High;
                            _totalInboxCount += _item.Medium;
                            _totalInboxCount += _item.Low;
                        }
                        _lblInboxCount.Text = _totalInboxCount.ToString();
                        _pgbInboxCount.Visibility = ViewStates.Invisible;
                        // The handler also hides the global progress dialog, so that dialog closes
                        // once the inbox total arrives.
                        GlobalHelper.HideProgressDialog();
                    }
                };
                // Subscribed before LoadData is awaited, so a change that the load raises reaches
                // the handler.
                ViewModel_WFInboxItems.PropertyChanged += _inboxCountChanged;
                brivoNorUserCredentials creds = WorkflowBase.CurrentUserCredentials;
                await ViewModel_WFInboxItems.LoadData(creds);
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }
        #endregion

        #region Update greeting
        private async void UpdateGreeting()
        {
            try
            {
                brivoNorUserCredentials creds = WorkflowBase.CurrentUserCredentials;
                // The greeting waits for the profile load; until then the label keeps its text
                // from the layout.
                await ViewModel_UserProfile.LoadData(creds);

                brivoNorUser _user = ViewModel_UserProfile.UserProfile;
                // Update greeting.
                _lblGreeting.Text = GetString(Resource.String.HelloGreeting) + " " + _user.Fname;
                Bitmap _picture = GlobalHelper.GetImagefromString(_user.Picture);
                // When GetImagefromString returns null, the icon from the layout stays; otherwise
                // FitXy stretches the picture to fill the button.
                if (_picture != null)
                {
                    _btnProfileMain.SetImageBitmap(_picture);
                    _btnProfileMain.SetScaleType(ImageView.ScaleType.FitXy);
                }

            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
        }
        #endregion
    }
}
