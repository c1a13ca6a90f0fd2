/*
 * Shows the inbox as a list of processes taken from WorkflowBase.ViewModel_WFInboxItems. When a
 * row is tapped, it passes that process's id, name and total document count to the hosting
 * activity's OnLoadProcessDetails. Each time OnActivityCreated runs, the adapter is rebuilt from a
 * fresh snapshot of the inbox items, between showing and hiding the progress dialog.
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
using WFAndroidMobile.Fragments;
using WFAndroidMobile.Activities;

namespace WFAndroidMobile.Fragments
{
    public class ProcessFragment : AndroidX.Fragment.App.Fragment
    {
        private InboxArrayAdapter _adapter;

        private ListView lvInbox;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view;

            view = inflater.Inflate(Resource.Layout.Process, container, false);

            lvInbox = (ListView)view.FindViewById(Resource.Id.lvInbox);

            lvInbox.ItemClick += lvInbox_ItemClicked;

            return view;

        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            GlobalHelper.ShowProgressDialog(Activity);
            base.OnActivityCreated(savedInstanceState);
            LoadInboxData();

            if (_adapter != null)
            {
                lvInbox.Adapter = _adapter;
            }

            GlobalHelper.HideProgressDialog();

        }

        private void lvInbox_ItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The count is the sum of the Low, Medium and High counts of the tapped row, so 2, 3
            // and 1 give 6.
            int documentCount = _adapter.GetItem(e.Position).Low +
                    _adapter.GetItem(e.Position).Medium +
                    _adapter.GetItem(e.Position).High;

            // The host is matched by exact type, so a subclass of either activity, or any other
            // host, gets no call.
            if (Activity.GetType() == typeof(InboxActivity))
            {
                ((InboxActivity)Activity).OnLoadProcessDetails(_adapter.GetItem(e.Position).ProcessID, _adapter.GetItem(e.Position).ProcessName, documentCount);

            }
            else if (Activity.GetType() == typeof(MainActivity))
            {
                ((MainActivity)Activity).OnLoadProcessDetails(_adapter.GetItem(e.Position).ProcessID, _adapter.GetItem(e.Position).ProcessName, documentCount);
            }

        }
        private void LoadInboxData()
        {
            // ToList copies the current items, so the list shows the inbox as it was when the
            // fragment was bound.
            _adapter = new InboxArrayAdapter(Activity, WorkflowBase.ViewModel_WFInboxItems.InboxItems.ToList());
        }
    }
}
