/*
 * Lists the documents of the currently chosen process in an expandable list backed by
 * InboxDetailExpAdapter. The process id, document count and name come from static fields in
 * GlobalHelper, and the rows come from WorkflowBase.ViewModel_WFDocumentHeaders.
 * LoadInboxDetailData reads both, the first time the view is bound. OnActivityCreated then moves
 * the expand indicator near the right edge of the screen and attaches the adapter.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using WFCoreLib;
using System.Linq;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Adapters;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.Activities;
using Android.Content;
using Android.Util;

namespace WFAndroidMobile.Fragments
{
    public class ProcessDocsFragment : AndroidX.Fragment.App.Fragment
    {
        private long _ProcessID = 0;
        private long _documentCount = 0;
        private string _title;
        private InboxDetailExpAdapter _adapter;
        private bool _indicatorSet = false;

        private ExpandableListView lvInboxDetail;

        public ProcessDocsFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view;

            view = inflater.Inflate(Resource.Layout.ProcessDocs, container, false);

            lvInboxDetail = (ExpandableListView)view.FindViewById(Resource.Id.lvInboxDetail);

            return view;

        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The adapter has to exist before SetAdapter below, so loading comes first. It is made
            // once: a pane back from the back stack shows the documents and title it was made with.
            if (_adapter == null) LoadInboxDetailData();
            else Activity.Title = _title;

            if (!_indicatorSet)
            {
                // Places the group indicator between 50 and 10 units in from the right edge of the
                // screen, after GlobalHelper.ConvertPixelsToDp converts them. On a screen 1080
                // pixels wide where those convert to 150 and 30, the indicator spans 930 to 1050.
                DisplayMetrics display = new DisplayMetrics();
                Activity.WindowManager.DefaultDisplay.GetMetrics(display);
                int width = display.WidthPixels;
                lvInboxDetail.SetIndicatorBounds(width - GlobalHelper.ConvertPixelsToDp(50), width - GlobalHelper.ConvertPixelsToDp(10));
            }

            lvInboxDetail.SetAdapter(_adapter);
            lvInboxDetail.Visibility = ViewStates.Visible;
        }
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.main, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem menuItem)
        {
            switch (menuItem.ItemId)
            {
                case Resource.Id.action_search:
                    // Returning false marks the search item as not handled here.
                    return false;
            }

            return base.OnOptionsItemSelected(menuItem);
        }
        public void LoadInboxDetailData()
        {
            _ProcessID = GlobalHelper._currentProcessID;
            _documentCount = GlobalHelper._currentInboxCount;
            // For a process named Orders with a count of 12, the title reads Orders (12).
            _title = GlobalHelper._currentProcessName + " (" + _documentCount.ToString() + ")";

            // ToList takes a snapshot of the current headers, so later changes to the view model's
            // collection do not reach this adapter.
            _adapter = new InboxDetailExpAdapter(Activity, WorkflowBase.ViewModel_WFDocumentHeaders.DocumentHeaders.ToList());
        }
    }
}
