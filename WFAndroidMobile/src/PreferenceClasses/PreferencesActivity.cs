/*
 * Shows the "Settings" preference screen from the prefsettings XML resource. The app theme is
 * applied after the base create and before the preferences are added.
 */
using Android.App;
using Android.OS;
using Android.Preferences;

namespace WFAndroidMobile.PreferenceClasses
{
    [Activity(Label = "Settings", MainLauncher = false, Icon = "@drawable/ic_logo_eworkflow_small")]
    public class PreferencesActivity : PreferenceActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Helpers.GlobalThemeHelper.SetTheme(this, this);

            AddPreferencesFromResource(Resource.Xml.prefsettings);
        }
    }
}
