/*
 * Drives a two-page pager: "My time off" shows the calendar fragment and "New time off" shows the
 * time-off entry fragment. Each fragment is created on first request and cached in a field, so
 * later GetItem calls return the same instance. The entry fragment's refreshData event runs
 * RefreshData, which reloads the current user's time management data, resets the entry fragment's
 * defaults and swaps in a new calendar fragment.
 */
using AndroidX.Fragment.App;
using Java.Lang;
using WFAndroidMobile.Events;
using WFAndroidMobile.Fragments;
using WFCoreLib;

using WFCoreLib.DataModels.Workflow;
using Android.Content;

namespace WFAndroidMobile.Adapters
{
    public class TimeManagementPagerAdapter : FragmentPagerAdapter
    {
        private Context _context;
        private CalendarFragment _frgCalendar;
        private TimeManagementNewFragment _frgTimeManagement;

        public TimeManagementPagerAdapter(FragmentManager fm, Context context) :
            base(fm)
        {
            _context = context;
        }

        public override int Count
        {
            get
            {
                return 2;
            }
        }
        
        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            AndroidX.Fragment.App.Fragment fragment = null;

            try
            {
                switch (position)
                {
                    case 0:
                        // Positions other than 0 and 1 match no case and return null.
                        if (_frgCalendar == null)
                        {
                            _frgCalendar = new CalendarFragment();
                        }                        
                        fragment = _frgCalendar;
                        break;
                    case 1:
                        if (_frgTimeManagement == null)
                        {
                            _frgTimeManagement = new TimeManagementNewFragment();
                            // The event is subscribed only when the fragment is first created, so
                            // RefreshData is never attached twice.
                            _frgTimeManagement.refreshData += RefreshData;
                        }                        
                        fragment = _frgTimeManagement;
                        break;
                }
            }
            catch (System.Exception ex)
            {
                throw ex;
            }

            return fragment;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            string pageTitle = "";

            switch (position)
            {
                case 0:
                    pageTitle = "My time off";
                    break;
                case 1:
                    pageTitle = "New time off";                    
                    break;
                default:
                    pageTitle = "";
                    break;
            }

            return new String(pageTitle);
        }

        public async void RefreshData(object sender, System.EventArgs e)
        {
            brivoNorUserCredentials UserCredential = WorkflowBase.CurrentUserCredentials;
            await WorkflowBase.ViewModel_WFTimeManagement.GetTimeManagement(UserCredential);
            // Runs only after the awaited reload has finished.
            _frgTimeManagement.setDefaults();
            // The next GetItem(0) returns this new instance instead of the earlier one.
            _frgCalendar = new CalendarFragment();
        }      
    }
}
