using System;
using AndroidX.Fragment.App;
using Android.Views;
using Android.OS;
using WFAndroidMobile.Adapters;
using static WFCoreLib.WorkflowBase;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using AndroidX.ViewPager.Widget;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Webkit;
using Android.Widget;
using Java.Net;
using ViewGroup = Android.Views.ViewGroup;

namespace WFAndroidMobile.Fragments
{
    /// <summary>
    /// Shows the current transaction as pages in a ViewPager, with an optional attachments child
    /// fragment.
    /// </summary>
    public class TransactionReviewFragment : AndroidX.Fragment.App.Fragment
    {
        ViewPager _pager;

        public AttachmentsFragment _frgAttachment;

        #region Life Cycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflator.Inflate(Resource.Layout.transaction_review_layout, container, false);
            _pager = view.FindViewById<ViewPager>(Resource.Id.pager);

            // Requires ViewModel_WFTransaction.Transaction to be loaded before the view is
            // created; the title is prefix then number, e.g. "PO" + "1042" gives "PO1042".
            Activity.Title= ViewModel_WFTransaction.Transaction.RoutingData.DocPrfx + ViewModel_WFTransaction.Transaction.RoutingData.DocNumber;

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            try
            {
                // If the adapter is null, then the fragment is instantiated for the first time and the fragment needs the adapter.
                // Otherwise, this means fragment is recreated and does not need adapter because it is automatically restored
                if (_pager.Adapter == null)
                {
                    // Child pages are managed by ChildFragmentManager so they live and restore
                    // with this fragment.
                    _pager.Adapter = new DocumentPagerAdapter(ChildFragmentManager, Activity);
                }
                // Cache Pages
                _pager.OffscreenPageLimit = 3;
            }
            catch (Exception _ex)
            {
                GlobalHelper._lastErrorMessage = _ex.Message;
                if (_ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage += " InnerEx: " + _ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);
                GlobalHelper.HideProgressDialog();
            }
        
        }

        public void RefreshAdapter()
        {
            if (ViewModel_WFTransaction.Transaction != null)
            {
                
                // If the adapter is null, then the fragment is instantiated for the first time and the fragment needs the adapter.
                // Otherwise, this means fragment is recreated and does not need adapter because it is automatically restored
                if (_pager.Adapter == null)
                {
                    // Here the adapter is built on the activity's fragment manager, not the child
                    // manager used in OnActivityCreated.
                    _pager.Adapter = new DocumentPagerAdapter(Activity.SupportFragmentManager, Activity);
                }
                // Cache Pages
                _pager.OffscreenPageLimit = 3;
            }
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
            if (_frgAttachment != null)
            {
                // Results reach this fragment, so they are forwarded for the attachments page to
                // handle picked files.
                _frgAttachment.OnActivityResult(requestCode, resultCode, intent);
            }
        }
        #endregion
    }
}
