/*
 * Runs the sign-in screen: it loads saved preferences, shows a login fragment (plus a placeholder
 * pane on wide layouts), and authenticates a user against a chosen server before opening
 * MainActivity. Three entry paths end in LoginMe: a demo-server pick, a multi-server pick that
 * takes the user and password from the fragment, and an automatic login when the screen is started
 * from a push notification with a remembered user. Errors from every path are written to
 * GlobalHelper._lastErrorMessage and shown through the managed error dialog, which OnCreateDialog
 * builds from that shared message. A delayed background routine separately restarts the
 * notification registration service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using ClientApp;
using WFAndroidMobile.Fragments;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.PreferenceClasses;
using WFCoreLib;
using WFAndroidMobile.Adapters;
using Android.Preferences;
using Android.Runtime;
using Android.Provider;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using AndroidX.Fragment.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Views.InputMethods;
using Android.Views;
using AlertDialog = Android.App.AlertDialog;
using Button = Android.Widget.Button;
using DialogInterface = Android.Content.DialogInterface;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using Newtonsoft.Json;
using WFCoreLib.HelpersandExtensions;

namespace WFAndroidMobile.Activities
{
    [Activity(Label = "@string/ApplicationName", MainLauncher = false, Icon = "@drawable/ic_logo_eworkflow_small")]
    public class LoginActivity : FragmentActivity
    {

        #region Structures

        // settings-menu
        private IMenu _menu;
        /// <summary>
        /// Created in OnCreate; OnMultiServerSelected reads its user and password fields and its
        /// remember checkbox directly, so the fragment must be attached before a multi-server
        /// choice is made.
        /// </summary>
        LoginFragment _frgLogin;

        public int _multiInstallID;
        /// <summary>
        /// Decides in UpdatePreferences whether the password is saved. It is loaded from the
        /// "RememberUser" preference in LoadSavedSettings and overwritten from the checkbox only on
        /// the multi-server path.
        /// </summary>
        public bool _loginMustRemember;

        /// <summary>
        /// Source for the demo-server dialog. When it is null, GetDemoServerNames returns an empty
        /// array, and ClearDemoServerDialog sets it back to null on cancel.
        /// </summary>
        public List<brivoNorDemoServers> _demoServerList;
        /// <summary>
        /// Source for the multi-server dialog, indexed in stored order by OnMultiServerSelected;
        /// DoPushNotificationLogin also fills it from the server.
        /// </summary>
        public List<brivoNorMultiInstall> _multiServerList;

        /// <summary>
        /// Managed-dialog ids passed to ShowDialog and matched in OnCreateDialog; each must differ
        /// from the others and from GlobalHelper._error_Dialog so the switch picks the right
        /// builder.
        /// </summary>
        public const int _demoServerDialog = 3627;
        public const int _multiServerDialog = 3633;
        public const int _versionValidationDialog = 3649;

        #endregion

        #region Variables

        /// <summary>
        /// Filled from preferences only when remembering is on, and refreshed by UpdatePreferences
        /// after every successful login.
        /// </summary>
        public string _loginUser = "";
        public string _loginPass = "";
        public string _loginDeviceName = "";
        public string _loginDeviceID = "";
        public string _loginDeviceType = "";

        /// <summary>
        /// 999 is the default that GetShortExtra returns when the intent carries no
        /// "multiInstallID" extra, so this value marks a normal launch rather than a push launch.
        /// </summary>
        public short _loadedFromPushID = 999;
        public string _pushUrl = "";

        #endregion

        PlaceHolderFragment _frgPlaceHolder;
        public bool _isSplitScreen;
        FormFactor _formFactor;
        FormSDK _formSDK;

        public LoginActivity()
        {
            // Clears the shared base URL on every construction, so a URL left over from earlier is
            // not used; LoadSavedSettings later sets the saved one.
            WFCoreLib.WorkflowBase.BaseURL = "";
        }


        

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // RequestPermissions returns at once and OnCreate carries on, so StartServiceNtfs
            // checks the phone-state permission itself later.
            RequestPermissions(new string[]
            {
                "android.permission.CAMERA",
                "android.permission.WRITE_EXTERNAL_STORAGE",
                "android.permission.READ_EXTERNAL_STORAGE",
                "android.permission.CALL_PHONE",
                "android.permission.READ_PHONE_STATE",
                "android.permission.RECORD_AUDIO",
                "android.permission.ACCESS_FINE_LOCATION",
                "android.permission.ACCESS_MOCK_LOCATION",
                "android.permission.BLUETOOTH"
            }, 1);
            // Not awaited: the method returns at its first delay, so the setup below runs
            // immediately.
            StartServiceNtfs();
            // Must run before the push login below, because it restores the remember flag and the
            // saved web service and multi-install URLs.
            LoadSavedSettings();

            //get potential parameter if loaded from push-notification
            _loadedFromPushID = Intent.GetShortExtra("multiInstallID", 999);
            if (_loadedFromPushID != 999)
            {
                // Async void: it shows the progress dialog and then continues in the background
                // after its first await while the layout is built.
                DoPushNotificationLogin(_loadedFromPushID);
            }

            GlobalThemeHelper.SetTheme(this, this);

            SetContentView(Resource.Layout.LoginFragment);

            _formFactor = GlobalHelper.GetFormFactor(this);
            _formSDK = GlobalHelper.GetSDK();

            //if the right frame is not on screen, then we are in small screen mode
            _frgLogin = new LoginFragment();

            FragmentTransaction fragTransaction = SupportFragmentManager.BeginTransaction();

            // layoutRight exists only in the wide variant of this layout, so its absence selects
            // single-pane mode with the login fragment alone.
            if (FindViewById<RelativeLayout>(Resource.Id.layoutRight) == null)
            {
                fragTransaction.Add(Resource.Id.layoutLeft, _frgLogin);
                fragTransaction.Commit();
                _isSplitScreen = false;
            }
            else
            {
                _isSplitScreen = true;

                _frgPlaceHolder = new PlaceHolderFragment();

                //Load placeholder
                fragTransaction.Add(Resource.Id.layoutLeft, _frgLogin);
                fragTransaction.Add(Resource.Id.layoutRight, _frgPlaceHolder);
                fragTransaction.Commit();
            }

        }

        /// <summary>
        /// Start NotificationHub if there is no other running. Also handle incoming push notifications.
        /// </summary>
        public async void StartServiceNtfs()
        {
            // Every call, each retry included, starts with this 10 second wait. Retries therefore
            // come about every 10 seconds, or every 12.5 seconds after an exception.
            await System.Threading.Tasks.Task.Delay(10 * 1000); // wait 10 secs for not disturbing login

            if (CheckSelfPermission(Android.Manifest.Permission.ReadPhoneState) == Permission.Granted)
            {
                try
                {
                    // Set before the service starts, so the service sees this device's Android ID.
                    ClientApp.RegistrationIntentService._buildId = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);

                    Intent intentStart = new Intent(this, typeof(ClientApp.RegistrationIntentService));
                    // Stopping first means an instance that is already running is started fresh
                    // rather than left as it is.
                    StopService(intentStart);

                    StartService(intentStart);
                }
                catch (Exception)
                {
                    await System.Threading.Tasks.Task.Delay(2500); // wait 2.5 secs for continueing
                    StartServiceNtfs();
                }
            }
            else if (!IsDestroyed)
            {
                // Asks again later while this screen lives, as the permission may still be granted.
                StartServiceNtfs();
            }

            
        }
        

        /// <summary>
        /// The legacy managed-dialog API calls this only when no dialog with this id is cached, so
        /// the message text is read once, at creation. The Clear handlers call RemoveDialog so that
        /// the next ShowDialog rebuilds the dialog with the current message.
        /// </summary>
        protected override Android.App.Dialog OnCreateDialog(int id)
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);

            switch (id)
            {
                case GlobalHelper._error_Dialog:
                    return alert.SetTitle(Resource.String.error)
                        .SetMessage(GlobalHelper._lastErrorMessage)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.OK, ClearErrorDialog)
                        .Create();

                // The item names come from GetDemoServerNames in sorted order, which
                // OnDemoServerSelected relies on when it maps the tapped index back to a server.
                case _demoServerDialog:

                    return alert.SetTitle("Select Demo Server:")
                        .SetItems(GetDemoServerNames(), OnDemoServerSelected)
                        .SetCancelable(true)
                        .SetNeutralButton(Resource.String.cancel, ClearDemoServerDialog)
                        .Create();
                case _multiServerDialog:

                    return alert.SetTitle("Select server:")
                        .SetItems(GetMultiServerNames(), OnMultiServerSelected)
                        .SetCancelable(true)
                        .SetNeutralButton(Resource.String.cancel, ClearMultiServerDialog)
                        .Create();

                // The warning text must be set in GlobalHelper._lastWarningMessage before
                // ShowDialog. Confirming the dialog opens MainActivity through
                // NavigateToMainActivity.
                case _versionValidationDialog:
                    return alert.SetTitle(Resource.String.inform)
                        .SetMessage(GlobalHelper._lastWarningMessage)
                        .SetCancelable(false)
                        .SetNeutralButton(Resource.String.OK, NavigateToMainActivity)
                        .Create();

                default:
                    return base.OnCreateDialog(id);
            }

        }

        //  Events
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Kept so the menu can be reached later; returning true makes the menu appear.
            _menu = menu;

            MenuInflater.Inflate(Resource.Menu.MenuActivityLoginAcc, _menu);

            return true;
        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            bool success = false;

            switch (item.ItemId)
            {
                case Resource.Id.meLoginAccRefresh:
                    // Finishing this instance and starting a new one reruns OnCreate, which
                    // reloads the saved settings.
                    this.Finish();

                    StartActivity(typeof(LoginActivity));
                    success = true;
                    break;

                case Resource.Id.meLoginAccSettings:
                    StartActivity(typeof(PreferencesActivity));
                    success = true;


                    break;

            }

            // Items other than the two handled above return false without calling the base
            // implementation.
            return success;
        }


        #region Events Selected Dialogs

        void OnDemoServerSelected(object sender, Android.Content.DialogClickEventArgs e)
        {
            // Shown before the try so that both LoginMe, on the success path, and the catch below
            // can hide it.
            GlobalHelper.ShowProgressDialog(this);

            try
            {
                // The dialog lists the servers by name, so the position tapped is read in that order.
                brivoNorDemoServers demoServer = _demoServerList.OrderBy(s => s.ServerName).ElementAt(e.Which);
                string selectedUrl = demoServer.ServerUrl;

                //Android apk expects "/api"-part of the URL, full URL is only used for modern apps --> add "/api" if missing
                if (selectedUrl != "" && !selectedUrl.EndsWith("/api"))
                {
                    selectedUrl = selectedUrl + "/api";
                }

                // A demo server is given installation id 0, whereas the multi-server path passes
                // the chosen installation's id.
                GlobalHelper.SetWebServiceUrl(this, selectedUrl, 0);

                // The username and password come from the demo server entry, not from the login
                // fields.
                brivoNorUserCredentials usercreds = new brivoNorUserCredentials();
                usercreds.username = demoServer.Username;
                usercreds.password = demoServer.Password;
                usercreds.deviceid = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                usercreds.devicename = GlobalHelper.GetDeviceName();
                usercreds.devicetype = GlobalHelper.GetDeviceType(this).ToString();
                usercreds.MultiInstallationID = GlobalHelper.GetMultiInstallID(this);
                usercreds.pushUrl = GlobalHelper.GetPushUrl(this);

                LoginMe(usercreds);
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();

                GlobalHelper._lastErrorMessage = ex.Message;

                // Appends the inner exception's message when there is one, e.g. "Request failed"
                // becomes "Request failed InnerEx: timeout".
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                }

                ShowDialog(GlobalHelper._error_Dialog);
            }

        }

        string[] GetDemoServerNames()
        {
            if (_demoServerList != null)
            {
                // This sort must match the one in OnDemoServerSelected. With servers Beta and
                // Alpha the dialog shows Alpha, Beta, and tapping item 0 selects Alpha.
                var names = _demoServerList.OrderBy(s => s.ServerName).Select(s => s.ServerName);

                return names == null ? new List<string>().ToArray() : names.ToArray();
            }
            else
            {
                return new List<string>().ToArray();
            }
        }

        void OnMultiServerSelected(object sender, Android.Content.DialogClickEventArgs e)
        {
            GlobalHelper.ShowProgressDialog(this);

            try
            {
                // Indexed without sorting, to match GetMultiServerNames, which lists InstallName
                // values in stored order.
                brivoNorMultiInstall multiInstall = _multiServerList[e.Which];

                // Switches the web service URL and installation id before the credentials are
                // built and before LoginMe authenticates.
                GlobalHelper.SetWebServiceUrl(this, multiInstall.ApiUrl, multiInstall.InstallationID);

                brivoNorUserCredentials usercreds = new brivoNorUserCredentials();
                usercreds.username = _frgLogin._txtUser.Text;
                usercreds.password = _frgLogin._txtPass.Text;
                usercreds.deviceid = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                usercreds.devicename = GlobalHelper.GetDeviceName();
                usercreds.devicetype = GlobalHelper.GetDeviceType(this).ToString();
                usercreds.MultiInstallationID = GlobalHelper.GetMultiInstallID(this);
                usercreds.pushUrl = GlobalHelper.GetPushUrl(this);

                // Captured from the checkbox before LoginMe, because UpdatePreferences reads this
                // field after a successful login to decide whether to keep the password.
                _loginMustRemember = _frgLogin._chkRmbr.Checked;

                LoginMe(usercreds);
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

        //Show selected Multiserver environment to the user
        string[] GetMultiServerNames()
        {
            if (_multiServerList != null)
            {
                var names = _multiServerList.Select(s => s.InstallName);

                return names == null ? new List<string>().ToArray() : names.ToArray();
            }
            else
            {
                return new List<string>().ToArray();
            }
        }

        void ClearErrorDialog(object sender, System.EventArgs e)
        {
            // Removing the cached dialog and clearing the message lets the next error build a new
            // dialog with its own text.
            RemoveDialog(GlobalHelper._error_Dialog);
            GlobalHelper._lastErrorMessage = "";
        }

        void ClearDemoServerDialog(object sender, System.EventArgs e)
        {
            RemoveDialog(_demoServerDialog);
            // With the list set to null, GetDemoServerNames returns an empty array until the list
            // is filled again.
            _demoServerList = null;
        }

        void ClearMultiServerDialog(object sender, System.EventArgs e)
        {
            RemoveDialog(_multiServerDialog);
            _multiServerList = null;
        }

        void NavigateToMainActivity(object sender, Android.Content.DialogClickEventArgs e)
        {
            // The warning is cleared and its dialog removed before leaving, so a later validation
            // warning builds a new dialog.
            GlobalHelper._lastWarningMessage = "";
            RemoveDialog(_versionValidationDialog);
            StartActivity(typeof(MainActivity));
        }

        #endregion

        //****************************    LOGIN    *************
        public async void LoginMe(brivoNorUserCredentials userCreds)
        {
            try
            {
                // Replaces the shared credentials with the server's answer. The outcomes handled
                // below are a thrown exception, a null result, and a result whose error field is
                // or is not empty.
                WorkflowBase.CurrentUserCredentials = await WorkflowBase.ViewModel_UserProfile.AuthenticateUser(userCreds);
                
            }
            catch (System.Exception ex)
            {
                GlobalHelper.HideProgressDialog();

                // The message is built from the localized "nothing returned" text, followed by the
                // exception message and, when present, the inner exception message.
                GlobalHelper._lastErrorMessage = Resources.GetString(Resource.String.errorLoginNothingReturned);
                GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + ": " + ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                }

                ShowDialog(GlobalHelper._error_Dialog);
                // Returning here keeps the checks below from acting on credentials that this call
                // did not update.
                return;
            }

            if (WorkflowBase.CurrentUserCredentials != null)
            {

                // An empty error string means success; any other text is the server's reason and
                // is shown as it is.
                if (WorkflowBase.CurrentUserCredentials.error == "")
                {
                    //fill in  fields that normally are not returned from the server
                    WorkflowBase.CurrentUserCredentials.username = userCreds.username;
                    WorkflowBase.CurrentUserCredentials.password = userCreds.password;
                    WorkflowBase.CurrentUserCredentials.deviceid = userCreds.deviceid;
                    WorkflowBase.CurrentUserCredentials.devicename = userCreds.devicename;
                    WorkflowBase.CurrentUserCredentials.devicetype = userCreds.devicetype;
                    WorkflowBase.CurrentUserCredentials.MultiInstallationID = userCreds.MultiInstallationID;

                    // Save user preferences
                    UpdatePreferences(userCreds.username, userCreds.password);

                    //save session-credentials in file
                    WFCoreLib.HelpersandExtensions.IsolatedStorage.WriteIsolatedStorage(WorkflowBase.CurrentUserCredentials, WFCoreLib.HelpersandExtensions.IsolatedStorage.StorageType.UserCredentials);
                    // The same credentials are written under a second storage type, so both stored
                    // copies hold the new login.
                    WFCoreLib.HelpersandExtensions.IsolatedStorage.WriteIsolatedStorage(WorkflowBase.CurrentUserCredentials, WFCoreLib.HelpersandExtensions.IsolatedStorage.StorageType.BackgroundAgentUserCredentials);

                    GlobalHelper.HideProgressDialog();
                    // The logged-in flag is set only after the credentials are stored.
                    GlobalHelper.SetLoggedIn(this, true);

                    GlobalHelper.HideProgressDialog();

                    //Start Main Activity
                    StartActivity(typeof(MainActivity));

                    //else --> login failed
                }
                else
                {
                    GlobalHelper.HideProgressDialog();
                    GlobalHelper._lastErrorMessage = WorkflowBase.CurrentUserCredentials.error;
                    ShowDialog(GlobalHelper._error_Dialog);
                }

            }
            else
            {
                // A null answer gets the generic "nothing returned" message with no exception
                // details.
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = Resources.GetString(Resource.String.errorLoginNothingReturned);
                ShowDialog(GlobalHelper._error_Dialog);
            }
        }

        //****************************   EO LOGIN   *************

        void UpdatePreferences(string username, string password)
        {
            // Uses the app-wide default preferences, the same store that LoadSavedSettings and
            // DoPushNotificationLogin read.
            var editor = PreferenceManager.GetDefaultSharedPreferences(Application).Edit();

            editor.PutString("LoginUser", username);
            // The password is kept only for a user who asked to be remembered; otherwise it is cleared.
            editor.PutString("LoginPass", _loginMustRemember ? password : "");
            // Stored as bool.ToString text ("True" or "False"); the readers use Convert.ToBoolean,
            // which parses it without regard to case.
            editor.PutString("RememberUser", _loginMustRemember.ToString());

            // Commit writes synchronously, before the in-memory fields are updated.
            editor.Commit();

            // The in-memory fields keep the password even when remembering is off; only the stored
            // copy is cleared.
            _loginUser = username;
            _loginPass = password;
        }

        //login based on preferences
        async void DoPushNotificationLogin(short LoadedFromPushID)
        {

            GlobalHelper.ShowProgressDialog(this);

            try
            {

                var prefs = PreferenceManager.GetDefaultSharedPreferences(Application);
                // An automatic login needs the remember flag and, below, both stored values
                // non-empty. Otherwise the method only hides the progress dialog.
                if (Convert.ToBoolean(prefs.GetString("RememberUser", "false")))
                {
                    string userName = prefs.GetString("LoginUser", "");
                    string passWord = prefs.GetString("LoginPass", "");

                    if (userName != "" && passWord != "")
                    {
                        brivoNorUserCredentials userCreds = new brivoNorUserCredentials();
                        userCreds.username = userName;
                        userCreds.password = passWord;
                        userCreds.deviceid = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                        userCreds.devicename = GlobalHelper.GetDeviceName();
                        userCreds.devicetype = GlobalHelper.GetDeviceType(this).ToString();
                        userCreds.MultiInstallationID = GlobalHelper.GetMultiInstallID(this);
                        userCreds.pushUrl = GlobalHelper.GetPushUrl(this);
                        
                        // The installation list is fetched with the remembered credentials before
                        // any server switch.
                        _multiServerList = await WorkflowBase.ViewModel_WFMultiServers.loadMultiServers(userCreds);

                        if (_multiServerList != null)
                        {
                            if (_multiServerList.Count > 0)
                            {
                                // Picks the installation whose id equals the push's multiInstallID
                                // extra. If nothing matches, nothing further happens and no error
                                // is shown.
                                brivoNorMultiInstall selectedMS = _multiServerList.Where(m => m.InstallationID == LoadedFromPushID).FirstOrDefault();

                                if (selectedMS != null)
                                {
                                    GlobalHelper.SetWebServiceUrl(this, selectedMS.ApiUrl, selectedMS.InstallationID);

                                    // The credentials are built a second time after
                                    // SetWebServiceUrl, so the GlobalHelper getters are read again
                                    // after the switch to the selected installation.
                                    userCreds = new brivoNorUserCredentials();
                                    userCreds.username = userName;
                                    userCreds.password = passWord;
                                    userCreds.deviceid = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                                    userCreds.devicename = GlobalHelper.GetDeviceName();
                                    userCreds.devicetype = GlobalHelper.GetDeviceType(this).ToString();
                                    userCreds.MultiInstallationID = GlobalHelper.GetMultiInstallID(this);
                                    userCreds.pushUrl = GlobalHelper.GetPushUrl(this);

                                    // BaseURL is set here as well, as LoadSavedSettings does,
                                    // alongside the stored web service URL.
                                    WorkflowBase.BaseURL = GlobalHelper.GetWebServiceURL(this);

                                    // Not awaited, so the HideProgressDialog below runs as soon as
                                    // LoginMe reaches its first await; LoginMe reports its own
                                    // outcome.
                                    LoginMe(userCreds);

                                }
                            }
                        }
                    }
                }

                GlobalHelper.HideProgressDialog();
            }
            catch (Exception e)
            {
                GlobalHelper.HideProgressDialog();

                GlobalHelper._lastErrorMessage = e.Message;

                if (e.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + e.InnerException.Message;
                }

                ShowDialog(GlobalHelper._error_Dialog);
            }

        }

        private void LoadSavedSettings()
        {
            var prefs = PreferenceManager.GetDefaultSharedPreferences(Application);
            //Remember password
            _loginMustRemember = Convert.ToBoolean(prefs.GetString("RememberUser", "false"));
            if (_loginMustRemember)
            {
                _loginUser = prefs.GetString("LoginUser", "");
                _loginPass = prefs.GetString("LoginPass", "");
            }

            //Set multi install url
            string mInstallURL = prefs.GetString("MultiInstallUrl", "");

            // Only a non-empty saved value replaces the current multi-install URL.
            if (!string.IsNullOrEmpty(mInstallURL))
            {
                //Saved URL in preferences
                GlobalHelper.SetMultiInstallUrl(this, mInstallURL);
            }

            string savedURL = prefs.GetString("PreferencesWFURL", "");

            // The saved URL is applied with installation id 0 and also written to
            // WorkflowBase.BaseURL, replacing the empty value set in the constructor.
            if (!String.IsNullOrEmpty(savedURL))
            {
                //Saved URL in preferences
                GlobalHelper.SetWebServiceUrl(this, savedURL, 0);
                WorkflowBase.BaseURL = savedURL;
            }


        }

    }
}
