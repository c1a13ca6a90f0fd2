/*
 * Lists ViewModel_WFTransaction.AvailableTransactionTypes in an expandable list. The list is read
 * straight from the static model with no loading of its own, so the model must be filled before
 * this fragment's activity is created. Each LoadData call, from OnActivityCreated or RefreshData,
 * builds a new adapter over the current list and moves the group indicator to the right edge.
 */
using AndroidX.Fragment.App;
using WFAndroidMobile.Adapters;
using System;
using static WFCoreLib.WorkflowBase;
using Android.Views;
using Android.OS;
using Android.Widget;
using Android.Util;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;

namespace WFAndroidMobile.Fragments
{
    public class TransactionNewSelectFragment : Fragment
    {
        ExpandableListView lvTransactions;
        private bool IndicatorSet = false;

        #region Life Cycle
        public override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);
            }
            catch(Exception _ex)
            {

            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.transaction_new_select_layout, container, false);
            lvTransactions = (ExpandableListView)view.FindViewById(Resource.Id.lvTransactions);
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            LoadData();
        }

        /// <summary>
        /// Converts dp to pixels; e.g. 50 at density 2.0 gives 100, with +0.5 rounding to nearest.
        /// </summary>
        public int GetPixelsFromDips(float dips)
        {
            // Get the screen's density scale
            float scale = Resources.DisplayMetrics.Density;
            // Convert the dps to pixels, based on density scale
            return (int)(dips * scale + 0.5f);
        }

        public void RefreshData()
        {
            LoadData();
        }

        private void LoadData()
        {
            var _transactionTypes = ViewModel_WFTransaction.AvailableTransactionTypes;

            TransactionProcessExpAdapter _listAdapter = new TransactionProcessExpAdapter(Activity, _transactionTypes);

            if(!IndicatorSet)
            {
				// Get screen width
				DisplayMetrics metrics = new DisplayMetrics();
				Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
				int Width = metrics.WidthPixels;

				// The indicator sits between 50 dp and 10 dp in from the right edge; a 1080 px
				// wide screen at density 2.0 gives bounds 980 to 1060.
				lvTransactions.SetIndicatorBounds(Width - GetPixelsFromDips(50), Width - GetPixelsFromDips(10));
			}

            // A new adapter replaces the old one, so RefreshData shows any change to the model's
            // list.
            lvTransactions.SetAdapter(_listAdapter);
        }
        #endregion
    }
}
