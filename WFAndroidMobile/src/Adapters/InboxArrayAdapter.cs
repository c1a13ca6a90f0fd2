/*
 * Binds inbox summary rows for a list or drop-down: each position in the list shows a process name
 * beside its High, Medium and Low counts. GetView inflates a layout only when no view is recycled,
 * fills the labels from the item at that position and shows the marker image when the item's
 * ProcessID equals GlobalHelper._currentProcessID. GetDropDownView fills the same labels from the
 * same list. getPosition searches that list by name, so the index it returns is the position the
 * view methods bind.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using WFAndroidMobile.Activities;
using WFAndroidMobile.Helpers;
using WFCoreLib.DataModels.Workflow;

namespace WFAndroidMobile.Adapters
{
    /// <summary>
    /// One row per process showing High, Medium and Low counts, with a marker on the current
    /// process.
    /// </summary>
    class InboxArrayAdapter : ArrayAdapter<brivoNorInboxItem>
    {
        private Context _context;
        /// <summary>
        /// The view methods and getPosition all index this list directly, so a position must stay
        /// below its count.
        /// </summary>
        private List<brivoNorInboxItem> _values;

        public InboxArrayAdapter(Context context, List<brivoNorInboxItem> values) : base(context, Resource.Layout.ListItem_InboxCount, values)
        {
            // The application context is used, so inflation adds a theme wrapper.
            this._context = context.ApplicationContext;
            this._values = values;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = null;
            if (convertView == null)
            {
                LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
                // The theme is applied only when a row is first inflated; a recycled row keeps the
                // theme it was built with.
                var localInflater = inflater.CloneInContext(new ContextThemeWrapper(_context, Helpers.GlobalThemeHelper.GetThemeId(_context)));
                view = localInflater.Inflate(Resource.Layout.ListItem_InboxCount, parent, false);
            }
            else
            {
                view = convertView;
            }

            TextView lblProcessName = view.FindViewById<TextView>(Resource.Id.lblProcessName);
            TextView lblHighCount = view.FindViewById<TextView>(Resource.Id.lblHighCount);
            TextView lblMeduimCount = view.FindViewById<TextView>(Resource.Id.lblMeduimCount);
            TextView lblLowCount = view.FindViewById<TextView>(Resource.Id.lblLowCount);
            ImageView imgViewCurrent = view.FindViewById<ImageView>(Resource.Id.imgCurrentProcess);

            lblProcessName.Text = this._values[position].ProcessName;
            // Counts are shown as plain integers, so a High of 3 shows "3".
            lblHighCount.Text = this._values[position].High.ToString();
            lblMeduimCount.Text = this._values[position].Medium.ToString();
            lblLowCount.Text = this._values[position].Low.ToString();

            // Visibility is set on both branches because rows are recycled.
            if (GlobalHelper._currentProcessID == this._values[position].ProcessID)
            {
                imgViewCurrent.Visibility = ViewStates.Visible;
            }
            else
            {
                imgViewCurrent.Visibility = ViewStates.Invisible;
            }

            return view;
        }

        /// <summary>
        /// The drop-down inflates with the plain inflater, without the theme wrapper, and has no
        /// current-process marker.
        /// </summary>
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // A recycled view is reused as it stands, and only its four labels are rewritten.
            View view = convertView ?? inflater.Inflate(Resource.Layout.ListItem_InboxCount, parent, false);

            TextView lblProcessName = view.FindViewById<TextView>(Resource.Id.lblProcessName);
            TextView lblHighCount = view.FindViewById<TextView>(Resource.Id.lblHighCount);
            TextView lblMeduimCount = view.FindViewById<TextView>(Resource.Id.lblMeduimCount);
            TextView lblLowCount = view.FindViewById<TextView>(Resource.Id.lblLowCount);
            lblProcessName.Text = this._values[position].ProcessName;
            lblHighCount.Text = this._values[position].High.ToString();
            lblMeduimCount.Text = this._values[position].Medium.ToString();
            lblLowCount.Text = this._values[position].Low.ToString();

            return view;
        }

        /// <summary>
        /// Matches on the trimmed name and returns the last match, or -1 when none. A null
        /// ProcessName throws.
        /// </summary>
        public int getPosition(string Process)
        {
            int position = -1;
            // The loop has no break, so every item is compared and a later match replaces an
            // earlier one.
            for (int i = 0; i < this._values.Count; i++)
            {
                // Both sides are trimmed, so " Sales " matches "Sales"; with matches at 1 and 4
                // the result is 4.
                if (this._values[i].ProcessName.Trim() == Process.Trim())
                {
                    position = i;
                }
            }
            return position;
        }
    }
}
