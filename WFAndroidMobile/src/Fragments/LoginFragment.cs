/*
 * Drives the login screen: it inflates a themed form, clears the logged-in flag, and hands
 * everything to the host LoginActivity, which holds the shared login state (user, password,
 * remember flag and server lists). Three buttons build the same credentials object from the typed
 * text and device details. One sends it straight to LoginMe, one looks up demo servers, and one
 * looks up multi-install servers; the two lookups store their list on the activity before showing
 * a dialog by ID. Once the activity is attached, values already remembered on LoginActivity
 * trigger an automatic login. Lookup errors are copied into GlobalHelper._lastErrorMessage and
 * shown through the shared error dialog.
 */
using System;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using WFCoreLib.DataModels.Generic;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.Activities;
using static WFCoreLib.WorkflowBase;
using WFCoreLib;
using WFCoreLib.DataModels.Workflow;
using Android.App;
using Android.Provider;

namespace WFAndroidMobile.Fragments
{
    public class LoginFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Dialog IDs passed to Activity.ShowDialog; the host activity builds the dialog for each
        /// ID, so these values have to match the ones it handles.
        /// </summary>
        public const int _demoServerDialog = 3627;
        public const int _multiServerDialog = 3633;

        /// <summary>
        /// Bound in OnCreateView, so they are null before the view exists; their click handlers are
        /// attached only in OnActivityCreated.
        /// </summary>
        public Button _btnDemo, _btnMulti, _btnLogin;
        public CheckBox _chkRmbr;
        public TextView _txtUser, _txtPass;
        /// <summary>
        /// Host activity, cast in OnActivityCreated; it owns the login fields and LoginMe, and
        /// every handler and TryToAutoLogin reads or writes it.
        /// </summary>
        LoginActivity _loginActivity;

        public LoginFragment() : base()
        {
            // Clears the shared static service URL; the direct login and the auto-login both set
            // it again from GlobalHelper before calling LoginMe.
            WorkflowBase.BaseURL = "";
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            ContextThemeWrapper contextThemeWrapper = new ContextThemeWrapper(this.Activity, GlobalThemeHelper.GetThemeId(this.Activity));
            // CloneInContext returns a new inflater, so inflation below uses the chosen theme.
            inflator = inflator.CloneInContext(contextThemeWrapper);

            // attachToRoot is false because the fragment manager adds the returned view to
            // container itself.
            View view = inflator.Inflate(Resource.Layout.login_layout, container, false);

            // Reset "isLoggedIn" status.
            Helpers.GlobalHelper.SetLoggedIn(this.Activity, false);

            // Map ui control variables to those in the layout.
            _btnLogin = (Button)view.FindViewById(Resource.Id.btnLogin);
            _btnDemo = (Button)view.FindViewById(Resource.Id.btnDemo);
            _btnMulti = (Button)view.FindViewById(Resource.Id.btnMulti);
            _chkRmbr = (CheckBox)view.FindViewById(Resource.Id.chkRmbr);
            _txtUser = (TextView)view.FindViewById(Resource.Id.txtUser);
            _txtPass = (TextView)view.FindViewById(Resource.Id.txtPass);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            _btnLogin.Click += btnLogin_Click;
            _btnDemo.Click += btnDemo_Click;
            _btnMulti.Click += btnMulti_Click;

            // Must run before TryToAutoLogin, which reads the remembered user, password and flag
            // from this activity.
            _loginActivity = (LoginActivity)Activity;

            // Auto-login only if they ticked the remember flags.
            TryToAutoLogin();
        }

        #region Button events

        private void btnLogin_Click(object sender, EventArgs e)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            // The typed values are kept on the activity as well as in the request, and
            // TryToAutoLogin reads them from there.
            _loginActivity._loginUser = _txtUser.Text;
            _loginActivity._loginPass = _txtPass.Text;
            brivoNorUserCredentials ws_credentials = new brivoNorUserCredentials();
            ws_credentials.username = _loginActivity._loginUser;
            ws_credentials.password = _loginActivity._loginPass;
            // Read once and used twice: as the device ID, and as the tail of the push endpoint,
            // which is a fixed prefix followed by this ID.
            string android_id = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
            ws_credentials.deviceid = android_id;
            ws_credentials.devicename = GlobalHelper.GetDeviceName();
            ws_credentials.devicetype = GlobalHelper.GetDeviceType(Activity).ToString();
            ws_credentials.MultiInstallationID = GlobalHelper.GetMultiInstallID(Activity);
            ws_credentials.pushUrl = "https://fcm.googleapis.com/fcm/send/" + android_id;
            // BaseURL was emptied by the constructor, so it is filled here before LoginMe runs.
            WorkflowBase.BaseURL = GlobalHelper.GetWebServiceURL(Activity);
            // Saved before LoginMe so the remember choice is already on the activity when the
            // login is handled.
            _loginActivity._loginMustRemember = _chkRmbr.Checked;
            _loginActivity.LoginMe(ws_credentials);
        }

        private async void btnDemo_Click(object sender, EventArgs e)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            try
            {
                // The list is stored on the activity before ShowDialog, because the dialog for
                // _demoServerDialog is built by the activity.
                _loginActivity._demoServerList = await ViewModel_WFDemoServers.loadDemoServers();
                Activity.ShowDialog(_demoServerDialog);
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                // The error dialog shows the text kept in GlobalHelper._lastErrorMessage, so the message
                // is set first.
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }
            // Reached after both the success and the error path, so the progress dialog is hidden
            // either way.
            GlobalHelper.HideProgressDialog();
        }

        private async void btnMulti_Click(object sender, EventArgs e)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            try
            {
                _loginActivity._loginUser = _txtUser.Text;
                _loginActivity._loginPass = _txtPass.Text;
                // With either field empty nothing is requested and no dialog appears; the progress
                // dialog is simply hidden below.
                if ((_loginActivity._loginUser != "") && (_loginActivity._loginPass != ""))
                {
                    // Mutli-install installation URL.
                    WorkflowBase.MultiInstallURL = GlobalHelper.GetMultiInstallURL(Activity);

                    // Same fields as the direct login, but the request goes to the multi-install
                    // lookup instead of LoginMe, and BaseURL is left unchanged.
                    brivoNorUserCredentials creds = new brivoNorUserCredentials();
                    creds.username = _loginActivity._loginUser;
                    creds.password = _loginActivity._loginPass;
                    creds.deviceid = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                    creds.devicename = GlobalHelper.GetDeviceName();
                    creds.devicetype = GlobalHelper.GetDeviceType(Activity).ToString();
                    creds.MultiInstallationID = GlobalHelper.GetMultiInstallID(Activity);
                    creds.pushUrl = "https://fcm.googleapis.com/fcm/send/" + Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);

                    _loginActivity._multiServerList = await ViewModel_WFMultiServers.loadMultiServers(creds);
                    Activity.ShowDialog(_multiServerDialog);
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

        #endregion

        #region Auto login
        bool TryToAutoLogin()
        {
            GlobalHelper.ShowProgressDialog(Activity);
            bool loginResult = false;

            try
            {
                // All three must hold: the remember flag is set and both user and password are
                // non-empty. Otherwise the form stays blank and the result is false.
                if ( (_loginActivity._loginMustRemember) && (_loginActivity._loginUser != "") && (_loginActivity._loginPass != "") )
                {
                    // Refills the form so the remembered values are visible while the login runs.
                    _chkRmbr.Checked = _loginActivity._loginMustRemember;
                    _txtUser.Text = _loginActivity._loginUser;
                    _txtPass.Text = _loginActivity._loginPass;

                    brivoNorUserCredentials ws_credentials = new brivoNorUserCredentials();
                    ws_credentials.username = _loginActivity._loginUser;
                    ws_credentials.password = _loginActivity._loginPass;
                    ws_credentials.deviceid = Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                    ws_credentials.devicename = GlobalHelper.GetDeviceName();
                    ws_credentials.devicetype = GlobalHelper.GetDeviceType(Activity).ToString();
                    ws_credentials.MultiInstallationID = GlobalHelper.GetMultiInstallID(Activity);
                    ws_credentials.pushUrl = "https://fcm.googleapis.com/fcm/send/" + Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
                    WorkflowBase.BaseURL = GlobalHelper.GetWebServiceURL(Activity);
                   
                    _loginActivity.LoginMe(ws_credentials);
                    // True means LoginMe was called without throwing, not that the server accepted
                    // the login.
                    loginResult = true;
                }
            }
            catch(Exception _ex)
            {
                // Any exception while building or sending the credentials yields false.
                loginResult = false;
                GlobalHelper.HideProgressDialog();
            }
            GlobalHelper.HideProgressDialog();

            return loginResult;
        }
        #endregion
    }
}
