/*
 * Supplies the seven weekday names, Sun to Sat, as the cells of the calendar header row. The
 * constructor keeps only the context. GetView inflates a header cell and writes the name for its
 * position.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Util;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace WFAndroidMobile.Adapters
{
    public class CalendarMonthHeaderAdapter : BaseAdapter
    {
        private Context _context;

        private string[] weekdays = new string[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

        public CalendarMonthHeaderAdapter(Context context, int month, int year)
        {
            this._context = context;
        }

        public override int Count
        {
            // Always 7, one cell per weekday, so positions run from 0 to 6.
            get { return 7; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // The C# string is turned into a Java.Lang.Object, and GetView turns it back with
            // ToString.
            return weekdays[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // The inflater is cloned with the app theme on every call, even when a recycled view
            // is reused.
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);

            var contextThemeWrapper = new ContextThemeWrapper(_context, Helpers.GlobalThemeHelper.GetThemeId(_context));
            var localInflater = inflater.CloneInContext(contextThemeWrapper);

            View view = convertView;
            if (view == null)
                view = localInflater.Inflate(Resource.Layout.ListItem_CalendarHeader, parent, false);

            TextView tv = view.FindViewById<TextView>(Resource.Id.lbl_calendarHeaderDayName);
            tv.Text = (GetItem(position)).ToString();

            return view;
        }
    }
}
