using System;
using System.IO.IsolatedStorage;
using Android.Preferences;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Android.App;
using Newtonsoft.Json;
using WFCoreLib;
using WFAndroidMobile;
using WFAndroidMobile.Helpers;
using WFCoreLib.DataModels.Generic;
using WFAndroidMobile.Activities;

namespace WFAndroidMobile.Helpers
{
    public static class GlobalThemeHelper
    {
        #region Theme Id

        private static int _currentThemeId;

        #endregion

        #region Theme Value

        public static string GetThemeValue(Context context)
        {
            return PreferenceManager.GetDefaultSharedPreferences(context).GetString("Theme", "");
        }

        public static void SetThemeValue(Context context, string value)
        {
            ISharedPreferencesEditor editor = PreferenceManager.GetDefaultSharedPreferences(context).Edit();
            editor.PutString("Theme", value);
            editor.Commit();
        }

        #endregion
        #region Set and Get Theme

        /// <summary>
        /// Will set the application theme to the ResourceID last set by id
        /// </summary>
        /// <param name="activity"></param>
        public static void SetThemeById(Activity activity)
        {
            activity.SetTheme(_currentThemeId);
        }

        /// <summary>
        /// Will set the application theme via the ResourceID passed in
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="ResourceId"></param>
        public static void SetThemeById(Activity activity, Int32 ResourceId)
        {
            _currentThemeId = ResourceId;
            activity.SetTheme(_currentThemeId);
        }

        /// <summary>
        /// Will set the application theme via the ResourceID passed in
        /// </summary>
        /// <param name="activity">AndroidX.Fragment.App.FragmentActivity</param>
        /// <param name="ResourceId"></param>
        public static void SetThemeById(AndroidX.Fragment.App.FragmentActivity activity, Int32 ResourceId)
        {
            _currentThemeId = ResourceId;
            activity.SetTheme(_currentThemeId);
        }

        /// <summary>
        /// Will set the generic application theme based upon the theme being selected in the settings screen
        /// </summary>
        /// <param name="activity"></param>
        public static void SetTheme(Context context, Activity activity)
        {
            int themeId = GetThemeId(context);
            if (themeId != -1) 
                activity.SetTheme(themeId);
        }

        /// <summary>
        /// Will set the generic application theme based upon the theme being selected in the settings screen
        /// </summary>
        /// <param name="activity"></param>
        public static void SetTheme(Context context, AndroidX.Fragment.App.FragmentActivity activity)
        {
            int themeId = GetThemeId(context);
            if (themeId != -1)
                activity.SetTheme(themeId);
        }

        public static void SetTheme(Context context, PreferenceActivity activity)
        {
            int themeId = GetThemeId(context);
            if (themeId != -1)
                activity.SetTheme(themeId);
        }

        public static int GetThemeId(Context context)
        {
            string theme = GetThemeValue(context);
            int themeId = -1;

            if (theme == "")
                themeId = Resource.Style.Theme_ValsaBex_Holo;

            if (theme == "Theme.ValsaBex.Holo")
                themeId = Resource.Style.Theme_ValsaBex_Holo;

            if (theme == "Theme.ValsaBex.Holo.Green")
                themeId = Resource.Style.Theme_ValsaBex_Holo_Green;
            
            return themeId;
        }
        #endregion
    }
}
