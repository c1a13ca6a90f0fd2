/*
 * The launcher screen applies the stored theme, first writing a default theme if none is stored,
 * and shows the splash layout. It then initialises the current-activity plugin with this activity,
 * starts LoginActivity and finishes itself. Because the activity is also marked NoHistory, Back
 * never returns to the splash. Permission results are forwarded to the permissions plugin.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Widget;
using WFAndroidMobile.Helpers;
using Plugin.CurrentActivity;

namespace WFAndroidMobile.Activities {
    [Activity(Theme = "@android:style/Theme.NoTitleBar", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation,
        NoHistory = true)]
    public class SplashActivity : Activity {
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
        
            // An empty stored value means no theme has been chosen yet, so a default is saved
            // first and SetTheme always has a value to apply.
            if (GlobalThemeHelper.GetThemeValue(this) == "") {
                GlobalThemeHelper.SetThemeValue(this, "Theme.ValsaBex.Holo.Green");
            }
            GlobalThemeHelper.SetTheme(this, this);
            buildSplashLayout();
            // The plugin is given this activity and bundle before any other screen starts, so code
            // that asks the plugin for the current activity has one from launch onward.
            CrossCurrentActivity.Current.Init(this, bundle);
            StartActivity(typeof(LoginActivity));
            // Finishing right after StartActivity takes the splash out of the task, so Login is
            // the first screen the user can go back to.
            Finish();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) {
            // The permissions plugin gets the result first, which lets its pending permission
            // requests complete, and only then does the base activity handle it.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnConfigurationChanged(Configuration newConfig) {
            base.OnConfigurationChanged(newConfig);
            //rebuild our layout as our discovered test layout rules have changed
            buildSplashLayout();
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data) {
            base.OnActivityResult(requestCode, resultCode, data);

        }

        private void buildSplashLayout() {
            base.SetContentView(Resource.Layout.activity_splash);
        }

        //reset without crusing
        public void reload() {
            var intent = Intent;
            // Transitions are set to none both before Finish and before StartActivity, and the
            // intent carries NoAnimation, so the activity is replaced by a fresh copy of itself
            // with no visible animation.
            this.OverridePendingTransition(0, 0);
            intent.AddFlags(ActivityFlags.NoAnimation);
            Finish();
            this.OverridePendingTransition(0, 0);
            StartActivity(intent);
        }

        private void AutoDebugUrlSetup() {
            // check if we're in a janky install where the URL won't default correctly
            // for users we've manually installed for.
            Java.Util.Calendar cal = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);

            if (cal.Get(Java.Util.CalendarField.Month) + 1 < 13 && cal.Get(Java.Util.CalendarField.Year) <= 2015)
                GlobalHelper.SetMultiInstallUrl(this, "http://appserver01.example/bpm/api ");
        }
    }
}
