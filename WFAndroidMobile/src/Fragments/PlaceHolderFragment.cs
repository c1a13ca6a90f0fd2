/*
 * Inflates placeholder_layout into the container and returns it; it keeps no state, binds no
 * controls and wires no events.
 */
using AndroidX.Fragment.App;
using Android.Views;
using Android.OS;
using WFAndroidMobile.Helpers;

namespace WFAndroidMobile.Fragments
{
    public class PlaceHolderFragment : Fragment
    {
        #region Life Cycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            ContextThemeWrapper contextThemeWrapper = new ContextThemeWrapper(this.Activity, GlobalThemeHelper.GetThemeId(this.Activity));
            inflator.CloneInContext(contextThemeWrapper);

            // attachToRoot is false because the fragment manager adds the view to container.
            return inflator.Inflate(Resource.Layout.placeholder_layout, container, false);
        }


        #endregion
    }
}
