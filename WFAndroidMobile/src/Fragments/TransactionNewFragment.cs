/*
 * Shows the pages of a new transaction in a ViewPager, built only when TrxHelper._trx is set. The
 * adapter is created once, with ChildFragmentManager, so the pages are children of this fragment.
 * OnActivityCreated and RefreshAdapter run the same setup, so a refresh after _trx is set fills a
 * pager that was left empty. Activity results are passed on to _frgAttachment when that field has
 * been set.
 */
using AndroidX.Fragment.App;
using Android.Views;
using Android.OS;
using Android.Content;
using WFAndroidMobile.Adapters;
using static WFCoreLib.WorkflowBase;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using ViewGroup = Android.Views.ViewGroup;

namespace WFAndroidMobile.Fragments
{
    public class TransactionNewFragment : Fragment
    {
        AndroidX.ViewPager.Widget.ViewPager _pager;

        /// <summary>
        /// Stays null unless set from outside; while it is null, OnActivityResult forwards nothing.
        /// </summary>
        public CreateAttachmentsFragment _frgAttachment;

        #region Life Cycle
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Lets this fragment add items to the host's options menu.
            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflator.Inflate(Resource.Layout.transaction_new_layout, container, false);
            _pager = view.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.pager);
            
            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // With no _trx the pager stays empty. Otherwise OffscreenPageLimit 2 keeps two pages
            // on each side of the current one alive; from page 0, for example, pages 1 and 2 are
            // kept.
            if (TrxHelper._trx != null)
            {
                if (_pager.Adapter == null)
                {
                    _pager.Adapter = new TransactionNewPagerAdapter(ChildFragmentManager, Activity);
                }
                // Cache Pages
                _pager.OffscreenPageLimit = 2;
            }
        }

        public void RefreshAdapter()
        {
            if (TrxHelper._trx != null)
            {
                // If the adapter is null, then the fragment is instantiated for the first time and the fragment needs the adapter.
                // Otherwise, this means fragment is recreated and does not need adapter because it is automatically restored
                if (_pager.Adapter == null)
                {
                    _pager.Adapter = new TransactionNewPagerAdapter(ChildFragmentManager, Activity);
                }
                // Cache Pages
                _pager.OffscreenPageLimit = 2;
            }
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent intent)
        {
            base.OnActivityResult(requestCode, resultCode, intent);
            if (_frgAttachment != null)
            {
                _frgAttachment.OnActivityResult(requestCode, resultCode, intent);
            }
        }
        #endregion
    }
}
