/*
 * Shows the user's profile as pages in a ViewPager fed by a ProfilePagerAdapter built on the
 * support fragment manager. It uses the inbox menu for home, settings, sign-out and refresh.
 * Refresh reloads the profile through GlobalHelper.RefreshActivity and restarts the screen, while
 * sign-out clears the stored login state and returns to LoginActivity.
 */
using System;
using AndroidX.Fragment.App;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using WFAndroidMobile.PreferenceClasses;
using Android.Views.InputMethods;
using WFAndroidMobile.Adapters;
using AndroidX.ViewPager.Widget;
using WFAndroidMobile.Helpers;

namespace WFAndroidMobile.Activities
{
    [Activity(
        Label = "Profile"
        )]
    public class ProfileActivity : FragmentActivity
    {
        ProfilePagerAdapter mSectionsPagerAdapter;
        ViewPager mViewPager;
        Android.Views.IMenu _menu;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            GlobalThemeHelper.SetTheme(this, this);
            SetContentView(Resource.Layout.profileView);

            //For baseprofile fragment
            mSectionsPagerAdapter = new ProfilePagerAdapter(this.SupportFragmentManager);
            mViewPager = FindViewById<ViewPager>(Resource.Id.container);
            // ViewPager treats any limit below 1 as 1, so the pages next to the current one are
            // still kept.
            mViewPager.OffscreenPageLimit = 0;
            mViewPager.Adapter = mSectionsPagerAdapter;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            _menu = menu;
            //Home Menu on the Action Bar
            MenuInflater.Inflate(Resource.Menu.Menu_Inbox, _menu);
            return true;
        }

        //Handles item selections
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            bool result = false;

            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // This activity is finished before MainActivity starts, so it is not left on
                    // the back stack.
                    Finish();
                    StartActivity(typeof(MainActivity));
                    result = true;
                    break;
                case Resource.Id.action_settings:
                    StartActivity(typeof(PreferencesActivity));
                    result = true;
                    break;
                case Resource.Id.signOutMenu:
                    // Clears the saved login flag, credentials, remember-me setting and token
                    // before showing the login screen.
                    GlobalHelper.SetLoggedIn(this, false);
                    GlobalHelper.SetUsername(this, "");
                    GlobalHelper.SetPassword(this, "");
                    GlobalHelper.SetRememberMe(this, false);
                    GlobalHelper.SetToken(this, "");
                    Intent intent = new Intent(ApplicationContext, typeof(LoginActivity));
                    // ClearTop lets an existing LoginActivity come back to the top, and the
                    // activities above it are closed.
                    intent.SetFlags(ActivityFlags.ClearTop);
                    StartActivity(intent);
                    result = true;
                    break;
                // Refresh loads the profile again and restarts the activity so the pager and its
                // fragments are recreated with it; it does not mark the item as handled.
                case Resource.Id.refreshMenu:
                    GlobalHelper.RefreshActivity(this, () => WFCoreLib.WorkflowBase.ViewModel_UserProfile.LoadData(WFCoreLib.WorkflowBase.CurrentUserCredentials));
                    break;
                default:
                    // Items not handled here, such as any other menu entry, go to the base
                    // implementation.
                    result = base.OnOptionsItemSelected(item);
                    break;
            }

            return result;
        }

    }
}
