/*
 * Shows a preference screen titled "Alerts" and loaded from the preferences XML resource. The app
 * theme is applied after the base create and before the preferences are added.
 */
using Android.App;
using Android.OS;
using Android.Preferences;

namespace WFAndroidMobile.PreferenceClasses
{
    [Activity(Label = "Alerts", MainLauncher = false, Icon = "@drawable/ic_logo_eworkflow_small")]
    public class AlertPreferencesActivity : PreferenceActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Helpers.GlobalThemeHelper.SetTheme(this, this);
            AddPreferencesFromResource(Resource.Xml.preferences);
        }        
    }
}
