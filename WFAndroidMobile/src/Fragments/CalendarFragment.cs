/*
 * Hosts a one-month calendar with previous and next buttons and a month label. It embeds a
 * CalendarMonthFragment as a child and, on each button press, sets the label to the text the child
 * returns after changing its month.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace WFAndroidMobile.Fragments
{
    public class CalendarFragment : AndroidX.Fragment.App.Fragment
    {
        private CalendarMonthFragment _frgCalendar;
        private TextView _lblCurrentMonth;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
        }
        /// <summary>
        ///     Initialize the fragment interface
        /// </summary>
        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            // The theme wrapper and cloned inflater make the layout inflate with the theme chosen
            // by GlobalThemeHelper.
            Android.Content.Context ctw = new Android.Views.ContextThemeWrapper(Activity, Helpers.GlobalThemeHelper.GetThemeId(Activity));
            LayoutInflater localInflater = inflator.CloneInContext(ctw);
            View view = localInflater.Inflate(Resource.Layout.fragment_calendar, container, false);

            ImageButton imgBtnPreviousMonth = view.FindViewById<ImageButton>(Resource.Id.imgBtnPreviousMonth);
            ImageButton imgBtnNextMonth = view.FindViewById<ImageButton>(Resource.Id.imgBtnNextMonth);
            _lblCurrentMonth = view.FindViewById<TextView>(Resource.Id.lblCurrentMonth);

            imgBtnPreviousMonth.Click += btnPrevMonth_Click;
            imgBtnNextMonth.Click += btnNextMonth_Click;

            // A new child month fragment replaces whatever is in frmCalendarMonth each time the
            // view is created.
            FragmentTransaction trx = ChildFragmentManager.BeginTransaction();
            _frgCalendar = new CalendarMonthFragment();
            trx.Replace(Resource.Id.frmCalendarMonth, _frgCalendar);
            trx.Commit();

            return view;
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // The current month, written as the full month name and a four-digit year, replaces
            // the label only while the label still contains the word "current".
            if (_lblCurrentMonth.Text.ToLower().Contains("current"))
            {
                _lblCurrentMonth.Text = DateTime.Now.ToString("MMMM yyyy");
            }
        }
        private void btnNextMonth_Click(object sender, System.EventArgs e)
        {
            // The guard covers clicks that arrive before OnCreateView has created the child.
            if (_frgCalendar != null)
            {
                _lblCurrentMonth.Text = _frgCalendar.LoadNextMonth();
            }
        }

        private void btnPrevMonth_Click(object sender, System.EventArgs e)
        {
            if (_frgCalendar != null)
            {
                _lblCurrentMonth.Text = _frgCalendar.LoadPreviousMonth();
            }
        }
    }
}
