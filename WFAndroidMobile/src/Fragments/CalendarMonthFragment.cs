/*
 * Shows one month as two grids, a header grid and a day grid, each backed by an adapter built from
 * _month and _year. The previous and next methods step the month, rolling the year over when
 * needed, then rebuild both adapters and return the label text.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace WFAndroidMobile.Fragments
{
    public class CalendarMonthFragment : AndroidX.Fragment.App.Fragment
    {
        private GridView _grdMonthHeader;
        private GridView _grdMonth;

        /// <summary>
        /// Zero in both fields means no month is chosen yet; LoadCalendarAdapters then sets them to
        /// the current month and year.
        /// </summary>
        private int _year;
        private int _month;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        /// <summary>
        ///     Initialize the fragment interface
        /// </summary>
        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            Android.Content.Context ctw = new Android.Views.ContextThemeWrapper(Activity, Helpers.GlobalThemeHelper.GetThemeId(Activity));
            inflator.CloneInContext(ctw);
            View view = inflator.Inflate(Resource.Layout.fragment_calendar_month, container, false);

            _grdMonth = view.FindViewById<GridView>(Resource.Id.grdMonth);
            _grdMonthHeader = view.FindViewById<GridView>(Resource.Id.grdMonthHeader);

            return view;
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            LoadCalendarAdapters();
        }
        /// <summary>
        /// Runs from OnActivityCreated, after OnCreateView has found both grids.
        /// </summary>
        private void LoadCalendarAdapters()
        {
            if (_month == 0 && _year==0)
            {
                _month = DateTime.Now.Month;
                _year = DateTime.Now.Year;
            }
			_grdMonthHeader.Adapter = new Adapters.CalendarMonthHeaderAdapter(Activity, _month, _year);
			_grdMonth.Adapter = new Adapters.CalendarMonthDetailAdapter(Activity, _month, _year);

		}
        /// <summary>
        /// Unlike LoadCalendarAdapters, this uses _month and _year exactly as stored, with no
        /// fallback to today.
        /// </summary>
        public void ReloadCalendarAdapters()
        {
            _grdMonthHeader.Adapter = new Adapters.CalendarMonthHeaderAdapter(Activity, _month, _year);
			_grdMonth.Adapter = new Adapters.CalendarMonthDetailAdapter(Activity, _month, _year);

		}

        public string LoadPreviousMonth()
        {
            // January of year Y becomes December of year Y-1; every other month just moves back by
            // one.
            if (_month <= 1)
            {
                _month = 12;
                _year = _year - 1;
            }
            else
            {
                _month = _month - 1;
            }
            ReloadCalendarAdapters();
            // Parses a year-month-01 string with no zero padding and formats it as the full month
            // name and year.
            return DateTime.Parse(_year.ToString() + "-" + _month.ToString() + "-01").ToString("MMMM yyyy");
        }

        public string LoadNextMonth()
        {
            // December of year Y becomes January of year Y+1; every other month just moves forward
            // by one.
            if (_month > 11)
            {
                _month = 1;
                _year = _year + 1;
            }
            else
            {
                _month = _month + 1;
            }
            ReloadCalendarAdapters();
            return DateTime.Parse(_year.ToString() + "-" + _month.ToString() + "-01").ToString("MMMM yyyy");
        }
    }
}
