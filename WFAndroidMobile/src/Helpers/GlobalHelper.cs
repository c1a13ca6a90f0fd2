/*
 * Holds app-wide settings and screen state for the Android client. Most getters and setters read
 * or write named keys in the default SharedPreferences, and every write commits synchronously.
 * Form factor and orientation are computed from the current display configuration, stored, and
 * then read back. Login status depends only on the stored token and its expiry time. The web
 * service and multi-install URLs are normalised, stored, and then copied into static fields on
 * WFCoreLib.WorkflowBase. A single static progress dialog and a set of public static fields hold
 * state shared between activities, and RefreshActivity uses both to reload and restart a screen.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;

using Android;
using Android.OS;
using Android.Preferences;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.App;

using WFCoreLib;
using WFAndroidMobile.Helpers;
using WFCoreLib.DataModels.Generic;
using WFAndroidMobile.Activities;
using PushSharp.Client;
using System.Net.Http;
using Newtonsoft.Json;

namespace WFAndroidMobile.Helpers
{
    public static class GlobalHelper
    {
        #region Dialog boxes for Failure

        /// <summary>
        /// Dialog id that RefreshActivity passes to Activity.ShowDialog after it stores the failure
        /// text in _lastErrorMessage.
        /// </summary>
        public const int _error_Dialog = 999;

        #endregion
        #region FormFactor

        /// <summary>
        /// Stores the enum's integer value under "FormFactor". GetFormFactor calls this and then
        /// reads the value back.
        /// </summary>
        public static void SetFormFactor(Context context, FormFactor formFactor)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutInt("FormFactor", Convert.ToInt32(formFactor));
            editor.Commit();
        }

        /// <summary>
        /// Classifies the screen by its width in dp. Widths over 1000 dp count as tablet. Widths
        /// over 800 dp count as tablet only if the configuration also reports a long screen layout.
        /// For example, 1600 px at density 2.0 is 800 dp, which is not over 800, so the result is
        /// phone.
        /// </summary>
        public static FormFactor GetFormFactor(Context context)
        {
            FormFactor screen = FormFactor.FORM_FACTOR_PHONE;

            // figure the parameters of the device
            DisplayMetrics metrics = context.Resources.DisplayMetrics;

            // Determine density
            int width = ConvertPixelsToDp(metrics.WidthPixels);
            int height = ConvertPixelsToDp(metrics.HeightPixels);

            // Work out display
            if (width > 1000)
            {
                screen = FormFactor.FORM_FACTOR_TABLET;
            }
            else if (width > 800 && (context.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.LongYes) == Android.Content.Res.ScreenLayout.LongYes)
            {
                screen = FormFactor.FORM_FACTOR_TABLET;
            }
            else
            {
                screen = FormFactor.FORM_FACTOR_PHONE;
            }
            SetFormFactor(context, screen);

            // Returns the value just stored rather than the local variable. Phone is the fallback
            // only if the key is absent.
            screen = (FormFactor)PreferenceManager.GetDefaultSharedPreferences(context).GetInt("FormFactor", Convert.ToInt32(FormFactor.FORM_FACTOR_PHONE));

            return screen;
        }

        /// <summary>
        /// Starts from 64 and adds 4 for phone or 8 for anything else. The result is therefore 68
        /// for phone and 72 for tablet.
        /// </summary>
        public static int GetDeviceType(Context context)
        {
            FormFactor formFactor = GetFormFactor(context);
            int deviceType = 64;

            if (formFactor == FormFactor.FORM_FACTOR_PHONE)
            {
                deviceType += 4;
            }
            else
            {
                deviceType += 8;
            }

            return deviceType;
        }

        /// <summary>
        /// Prefers the secure setting "bluetooth_name" over Build.Device, and swallows any
        /// exception from reading it. Settings.Secure.GetString returns null when the setting is
        /// absent, so the result can be null.
        /// </summary>
        public static string GetDeviceName()
        {
            Context context = Android.App.Application.Context;
            string name = Android.OS.Build.Device;

            try
            {
                name = Android.Provider.Settings.Secure.GetString(context.ContentResolver, "bluetooth_name");
            }
            catch (Exception)
            { }

            return name;
        }

        #endregion
        #region FormOrientation

        public static void SetFormOrientation(Context context, FormOrientation formOrientation)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutInt("FormOrientation", Convert.ToInt32(formOrientation));
            editor.Commit();
        }

        /// <summary>
        /// Anything other than Landscape, including square or undefined, counts as portrait. As
        /// with the form factor, the value is stored and then read back.
        /// </summary>
        public static FormOrientation GetFormOrientation(Context context)
        {
            FormOrientation orient = FormOrientation.FORM_ORIENTATION_PORTRAIT;

            if (context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape)
                orient = FormOrientation.FORM_ORIENTATION_LANDSCAPE;

            SetFormOrientation(context, orient);
            orient = (FormOrientation)PreferenceManager.GetDefaultSharedPreferences(context).GetInt("FormOrientation", Convert.ToInt32(FormOrientation.FORM_ORIENTATION_PORTRAIT));

            return orient;
        }

        #endregion
        #region Value Conversion

        /// <summary>
        /// Divides by the system display density and truncates. At density 2.625, 1080 px gives
        /// 411.4, which becomes 411 dp. This uses Resources.System, not a caller's context.
        /// </summary>
        public static int ConvertPixelsToDp(float pixelValue)
        {
            return (int)((pixelValue) / Android.Content.Res.Resources.System.DisplayMetrics.Density);
        }

        /// <summary>
        /// Multiplies by density and rounds with Math.Round's default midpoint rule, which rounds
        /// to even. At density 2.625, 100 dp gives 262.5, which becomes 262 px.
        /// </summary>
        public static int ConvertDpToPixels(float dpValue)
        {
            return Convert.ToInt32(Math.Round(dpValue * Android.Content.Res.Resources.System.DisplayMetrics.Density, 0));
        }

        #endregion
        #region WorkflowToken

        /// <summary>
        /// Depends only on GetToken, so an expired or unparseable expiry time reads as logged out.
        /// The "LoginState" preference written by SetLoggedIn is not consulted.
        /// </summary>
        public static bool IsLoggedIn(Context context)
        {
            bool isLoggedIn = false;
            
            //Check for token, if blank then forward to login screen, 
            //unless you are already on the login screen.
            if (GetToken(context) != "")
            {
                isLoggedIn = true;
            }


            return isLoggedIn;
        }

        /// <summary>
        /// One dialog shared across all activities. It is null whenever no dialog is showing.
        /// </summary>
        static ProgressDialog _progressDialog = null;

        public static void SetLoggedIn(Context context, bool LoginState)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutBoolean("LoginState", LoginState);
            editor.Commit();
        }

        /// <summary>
        /// Returns the stored token only while "TokenDateTime" is at or after the current local
        /// time. A missing expiry defaults to 1900, which is always in the past, so the result is
        /// "". A parse failure from Convert.ToDateTime is caught and also yields "".
        /// </summary>
        public static string GetToken(Context context)
        {
            string _token = "";
            try
            {
                ISharedPreferences sharedPref = PreferenceManager.GetDefaultSharedPreferences(context);
                DateTime dtTokenTime = Convert.ToDateTime(sharedPref.GetString("TokenDateTime", "1900-01-01T00:00:00"));
                DateTime dtNow = DateTime.Now;

                if (dtTokenTime >= dtNow) //tokenDateTime is in the future, then it is valid. 
                {
                    _token = sharedPref.GetString("Token", "");
                }
            }
            catch (Exception)
            {
                _token = ""; // force screen to reload login screen.
            }
            return _token;

        }

        public static void SetToken(Context context, string token)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutString("Token", token);
            editor.Commit();
        }

        /// <summary>
        /// Gives the same answer as IsLoggedIn, because both depend only on whether GetToken
        /// returns a non-empty string.
        /// </summary>
        public static bool GetTokenTimeValid(Context context)
        {
            //Return true for now since we only have a workflow token, any valid token with the username and password supports 
            //maintaining contact with the server.

            if (GetToken(context) != "")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion
        #region PushUrl

        /// <summary>
        /// When "enablePushNotifications" is true, or missing, returns the PushSharp registration
        /// id. Otherwise it unregisters the device and returns "".
        /// </summary>
        public static string GetPushUrl(Context context)
        {
            if (PreferenceManager.GetDefaultSharedPreferences(context).GetBoolean("enablePushNotifications", true))
            {
                return PushClient.GetRegistrationId(context);
            }
            else
            {
                PushClient.UnRegister(context);
                return "";
            }
        }

        #endregion
        #region RememberMe

        public static bool GetRememberMe(Context context)
        {
            return PreferenceManager.GetDefaultSharedPreferences(context).GetBoolean("RememberMe", false);
        }

        public static void SetRememberMe(Context context, bool RememberMe)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutString("RememberUser", RememberMe.ToString());
            editor.Commit();
        }

        #endregion
        #region WebServiceURL
        public static void SetWebServiceUrl(Context context, string WebServiceURL, short MultiInstallID = 0)
        {
            if (!string.IsNullOrEmpty(WebServiceURL))
            {
                WebServiceURL = WebServiceURL.Replace(" ", "");

                if (!WebServiceURL.ToLower().EndsWith("/api"))
                    WebServiceURL = WebServiceURL + "/api";

                if (!WebServiceURL.ToLower().StartsWith("http"))
                    WebServiceURL = "http://" + WebServiceURL;

                ISharedPreferences sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);

                //Save value for offline
                ISharedPreferencesEditor editor = sharedPreferences.Edit();
                editor.PutString("workflowAPIUrl", WebServiceURL);
                editor.Commit();

                //Save value for multi-installs
                ISharedPreferencesEditor editor2 = sharedPreferences.Edit();
                editor2.PutString("MultiInstallID", MultiInstallID.ToString());
                editor2.Commit();

                //Update the URL in the offline component.
                string url = GetWebServiceURL(context);
                if (string.IsNullOrEmpty(url))
                    throw new Exception("New api url was not set");

                WFCoreLib.WorkflowBase.BaseURL = url;
            }
            else
                throw new Exception("Api url to be set was blank.");
        }

        public static string GetWebServiceURL(Context context)
        {
            return PreferenceManager.GetDefaultSharedPreferences(context).GetString("workflowAPIUrl", "");
        }
        #endregion

        #region MultiInstall Helper Methods

        public static void SetMultiInstallUrl(Context context, string MultiInstallURL)
        {
            if (!string.IsNullOrEmpty(MultiInstallURL))
            {
                MultiInstallURL = MultiInstallURL.Replace(" ", "");

                if (!MultiInstallURL.ToLower().EndsWith("/api"))
                    MultiInstallURL = MultiInstallURL + "/api";

                if (!MultiInstallURL.ToLower().StartsWith("http"))
                    MultiInstallURL = "http://" + MultiInstallURL;

                ISharedPreferences sharedPreferences = PreferenceManager.GetDefaultSharedPreferences(context);

                //Save value for offline
                ISharedPreferencesEditor editor = sharedPreferences.Edit();
                editor.PutString("MultiInstallUrl", MultiInstallURL);
                editor.Commit();

                //Update the URL in the offline component.
                string url = GetMultiInstallURL(context);
                if (string.IsNullOrEmpty(url))
                    throw new Exception("New multi api url was not set");

                WFCoreLib.WorkflowBase.MultiInstallURL = url;
            }
            else
                throw new Exception("Multi api url to be set was blank.");
        }

        public static string GetMultiInstallURL(Context context)
        {
            return PreferenceManager.GetDefaultSharedPreferences(context).GetString("MultiInstallUrl", "");
        }

        /// <summary>
        /// short.Parse throws if the stored text is not a number in the range -32768 to 32767. A
        /// missing key parses as 0.
        /// </summary>
        public static short GetMultiInstallID(Context context)
        {
            return short.Parse( PreferenceManager.GetDefaultSharedPreferences(context).GetString("MultiInstallID", "0"));
        }

        #endregion


        #region Username

        public static string GetUsername(Context context)
        {
            return PreferenceManager.GetDefaultSharedPreferences(context).GetString("Username", "");
        }

        public static void SetUsername(Context context, string Username)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutString("LoginUser", Username);
            editor.Commit();
        }

        #endregion
        #region Password

        public static string GetPassword(Context context)
        {
            return PreferenceManager.GetDefaultSharedPreferences(context).GetString("Password", "");
        }

        public static void SetPassword(Context context, string Password)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutString("LoginPass", Password);
            editor.Commit();
        }

        #endregion
        #region Android SDK

        /// <summary>
        /// Maps the API level string to a FormSDK group. Levels 10 to 11 map to Gingerbread, 12 to
        /// 13 to Honeycomb, and 14 to 17 to ICS. Any other level, lower or higher, gives
        /// SDK_NOT_SUPPORTED.
        /// </summary>
        public static FormSDK GetSDK()
        {
            FormSDK sdk = FormSDK.SDK_NOT_DEFINED;

            switch (Android.OS.Build.VERSION.Sdk.Trim())
            {
                case "10":
                    sdk = FormSDK.SDK_GINGERBREAD;
                    break;
                case "11":
                    sdk = FormSDK.SDK_GINGERBREAD;
                    break;
                case "12":
                    sdk = FormSDK.SDK_HONEYCOMB;
                    break;
                case "13":
                    sdk = FormSDK.SDK_HONEYCOMB;
                    break;
                case "14":
                    sdk = FormSDK.SDK_ICS;
                    break;
                case "15":
                    sdk = FormSDK.SDK_ICS;
                    break;
                case "16":
                    sdk = FormSDK.SDK_ICS;
                    break;
                case "17":
                    sdk = FormSDK.SDK_ICS;
                    break;
                default:
                    sdk = FormSDK.SDK_NOT_SUPPORTED;
                    break;
            }

            return sdk;
        }

        #endregion

        #region History

        /// <summary>
        /// Public static fields shared by every screen. Numeric ids start at -1 and text starts
        /// empty, and they keep their values until some code assigns them.
        /// </summary>
        public static string _lastErrorMessage = "";
        public static string _lastWarningMessage = "";
        public static long _currentProcessID = -1;
        public static string _currentProcessName = "";
        public static long _currentRoutingID = -1;
        public static long _currentInboxCount = -1;
        public static int _currentFormID = -1;
        public static int _currentActivityID = -1;
        public static string _currentRole = "";
        public static string _currentComments = "";
        public static string _currentRoutingStatus = "";
        public static string _currentSignature = "";
        public static string _gpsLocation = "";
        public static bool _hasSignature = false;
        public static ObservableCollection<brivoNorActionBarList> _actions = null;
        public static Dictionary<string, string> _historyImageList = null;
        public static Dictionary<string, string> _historyPhoneList = null;

        #endregion
        #region Login Screen Helper Methods

        /// <summary>
        /// Starts LoginActivity from the given context. The caller's own activity is not finished.
        /// </summary>
        public static void ShowLoginScreen(Context context)
        {
            context.StartActivity(typeof(LoginActivity));
        }

        #endregion
        #region Main Screen Helper Methods

        public static void ShowMainScreen(Context context)
        {
            context.StartActivity(typeof(MainActivity));
        }

        #endregion

        #region ProgressDialog

        /// <summary>
        /// Does nothing while a dialog is already showing, so repeated calls never stack dialogs.
        /// Only the first caller's context owns the dialog.
        /// </summary>
        public static void ShowProgressDialog(Context context)
        {
            if (_progressDialog == null)
            {
                _progressDialog = ProgressDialog.Show(context,
                   context.Resources.GetString(Resource.String.Progress_PleaseWait),
                   context.Resources.GetString(Resource.String.Progress_Loading));
            }
        }

        /// <summary>
        /// Clearing the field after Dismiss lets the next ShowProgressDialog create a fresh dialog.
        /// </summary>
        public static void HideProgressDialog()
        {
            if (_progressDialog != null)
            {
                _progressDialog.Dismiss();
                _progressDialog = null;
            }
        }

        #endregion
        #region Refresh

        /// <summary>
        /// Refresh: loads what the screen shows from the server again, with the call that loaded it
        /// when the screen was opened, then finishes the screen and starts it again. A failure is
        /// shown in the screen's error dialog 999 and the screen stays as it is.
        /// </summary>
        public static async void RefreshActivity(Activity activity, Func<System.Threading.Tasks.Task> load)
        {
            // async void, so the caller cannot await this method. Every exception from load is
            // handled inside, and none reaches the caller.
            ShowProgressDialog(activity);
            try
            {
                await load();
                // The dialog is dismissed before Finish, while the activity that owns it is still
                // alive. StartActivity with the activity's own type then opens a new instance.
                HideProgressDialog();
                activity.Finish();
                activity.StartActivity(activity.GetType());
            }
            catch (Exception ex)
            {
                HideProgressDialog();
                _lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    // Appends only one level of inner exception, which gives text such as "outer
                    // InnerEx: inner".
                    _lastErrorMessage += " InnerEx: " + ex.InnerException.Message;
                }
                activity.ShowDialog(_error_Dialog);
            }
        }

        #endregion
        #region Image Conversion

        /// <summary>
        /// Returns null for invalid Base64, because the FormatException is caught. It also returns
        /// null for bytes that BitmapFactory cannot decode.
        /// </summary>
        public static Bitmap GetImagefromString(string Base64)
        {
            Bitmap bitmap = null;

            try
            {
                byte[] decodedBytes = Convert.FromBase64String(Base64);
                bitmap = BitmapFactory.DecodeByteArray(decodedBytes, 0, decodedBytes.Length);
            }
            catch
            {
            }
            return bitmap;
        }

        public static string GetStringFromImage(Bitmap Image)
        {
            string Base64 = "";

            try
            {
                var stream = new MemoryStream();
                // PNG is lossless, so the quality argument of 0 does not reduce image quality.
                Image.Compress(Bitmap.CompressFormat.Png, 0, stream);

                Base64 = System.Convert.ToBase64String(stream.ToArray());
            }
            catch
            {
            }
            // Stays "" if compression or encoding throws, for example when Image is null.
            return Base64;
        }

        #endregion
    }
}
