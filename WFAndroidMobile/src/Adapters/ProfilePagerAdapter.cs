/*
 * Feeds a state-saving fragment pager with a single page: position 0 gets a new profile main
 * fragment titled "eWorkflow", and any other position gets a null fragment and an empty title.
 */
using AndroidX.Fragment.App;
using Java.Lang;
using WFAndroidMobile.Fragments;

namespace WFAndroidMobile.Adapters
{
    public class ProfilePagerAdapter : FragmentStatePagerAdapter
    {
        
        public ProfilePagerAdapter(FragmentManager fm)
            : base(fm)
        {
        }

        /// <summary>
        /// A new fragment is created on every call; the adapter caches none.
        /// </summary>
        public override AndroidX.Fragment.App.Fragment GetItem(int position)
        {
            AndroidX.Fragment.App.Fragment fragment = null;

            if (position == 0)
            {
                fragment = new ProfileMainFragment();
            }
           
            return fragment;
        }

        public override int Count
        {
            get
            {
                return 1;
            }            
        }

        public int getItemPosition(object item)
        {
            return PositionUnchanged;
        }

        public override ICharSequence GetPageTitleFormatted(int position)
        {
            string pageTitle = "";

            if (position == 0)
            {
                pageTitle = "eWorkflow";
            }
           
            return new String(pageTitle);
        }
      
    }
}
