/*
 * Serves four tabs for a document: header, detail, attachments and history, each backed by its own
 * fragment and titled from string resources. Before the history fragment is returned, GetItem
 * starts loading routing history if it is not loaded yet. That load is not awaited, so
 * HistoryFragment can be created while the data is still arriving.
 */
using System;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using WFAndroidMobile.Fragments;
using WFAndroidMobile.Helpers;
using WFCoreLib.DataModels.Workflow;
using static WFCoreLib.WorkflowBase;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace WFAndroidMobile.Adapters
{
    class DocumentPagerAdapter : FragmentPagerAdapter
    {
        private Context _context;

        public DocumentPagerAdapter(AndroidX.Fragment.App.FragmentManager fm, Context context) : base(fm)
        {
            this._context = context;
        }

        /// <summary>
        /// Must match the cases in GetItem and GetPageTitleFormatted.
        /// </summary>
        public override int Count { get { return 4; } }

        public override Fragment GetItem(int position)
        {
            Fragment frag = null;
            switch (position)
            {
                case 0:
                    frag = new DocumentHeaderFragment();
                    break;
                case 1:
                    frag = new DocumentDetailFragment();
                    break;
                case 2:
                    frag = new AttachmentsFragment();
                    break;
                case 3:
                    // The load starts only if IsDataLoaded is false when this tab's fragment is
                    // created.
                    if (!ViewModel_WFRoutingHistory.IsDataLoaded)
                    {
                        LoadRoutingHistory();
                    }
                    frag = new HistoryFragment();
                    break;
            }
            // Any position outside 0 to 3 returns null.
            return frag;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            string tabTitle = "";

            switch (position)
            {
                case 0:
                    tabTitle = this._context.Resources.GetString(Resource.String.pagerAdapter_documentheader);
                    break;
                case 1:
                    tabTitle = this._context.Resources.GetString(Resource.String.pagerAdapter_documentdetail);
                    break;
                case 2:
                    tabTitle = this._context.Resources.GetString(Resource.String.pagerAdapter_documentattachments);
                    break;
                case 3:
                    tabTitle = this._context.Resources.GetString(Resource.String.pagerAdapter_history);
                    break;
                default:
                    tabTitle = "";
                    break;
            }

            // Positions outside 0 to 3 get an empty title instead of an error.
            return new Java.Lang.String(tabTitle);
        }

        /// <summary>
        /// async void: nothing can catch an exception thrown from here, so a failure is shown in
        /// the hosting activity's error dialog instead.
        /// </summary>
        private async void LoadRoutingHistory()
        {
            try
            {
                // Credentials and GlobalHelper._currentRoutingID are read when the load starts, so
                // they must already be set for the document being shown.
                var UserCredentials = ViewModel_UserProfile.UserCredentials;
                await ViewModel_WFRoutingHistory.LoadData(UserCredentials, GlobalHelper._currentRoutingID.ToString());
            }
            catch (Exception ex)
            {
                // The message is stored before the dialog is requested.
                GlobalHelper._lastErrorMessage = ex.Message;
                ((Activity)_context).ShowDialog(GlobalHelper._error_Dialog);
            }
        }

    }
}
