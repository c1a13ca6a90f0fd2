/*
 * Builds a month grid once, in the constructor. The grid has previous-month filler cells, one cell
 * per day of the month, and next-month filler cells up to a whole week. GetView then shows each
 * cell as a button. Its colors depend on the cell type, whether it falls on a weekend, and whether
 * any time-management event spans that date. Events come from a copy of TimeManagementCollection
 * taken at construction. Tapping an event day writes the events' comments into
 * TimeManagementActivity._eventMessage and shows dialog _eventDialog, so the context must be that
 * activity. _dayClicks keeps one handler per button, so recycled buttons drop the handler of the
 * day they showed before.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Util;
using System.Linq;
using Fragment = AndroidX.Fragment.App.Fragment;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.Activities;

namespace WFAndroidMobile.Adapters
{
    public class CalendarMonthDetailAdapter : BaseAdapter
    {
        private Context _context;
        private List<CalendarDay> _calendarDays = null;
        /// <summary>
        /// Indexed by CalendarDay.WeekDay, with 0 for Sunday. GetView detects weekends from these
        /// strings.
        /// </summary>
        private string[] _weekdays = new string[]{"Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat"};
        /// <summary>
        /// Indexed 0 to 11, so callers pass Month - 1.
        /// </summary>
        private string[] _months = new string[]{"January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December"};

        /// <summary>
        /// Lengths for a non-leap year, indexed 0 to 11. LoadCalendarMonth adds the leap day
        /// itself.
        /// </summary>
        private int[] _daysOfMonth = new int[]{ 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

        /// <summary>
        /// A ToList copy, so changes to TimeManagementCollection after construction are not seen by
        /// this adapter.
        /// </summary>
        private List<brivoNorTimeManagementGet> _calendarEventList = null;

        /// <summary>
        /// The click handler each day button has now, so a recycled button loses the one of the
        /// day it showed before.
        /// </summary>
        private Dictionary<View, EventHandler> _dayClicks = new Dictionary<View, EventHandler>();

        /// <summary>
        /// Month as passed in, from 1 to 12.
        /// </summary>
        private int _month;
        private int _year;
        private int _daysInMonth;
        /// <summary>
        /// These three values are captured from DateTime.Now at construction. LoadCalendarMonth
        /// uses the day and month to pick the Today cell.
        /// </summary>
        private int _currentDayOfMonth;
        private int _currentWeekDay;
        private int _currentMonth;

        /// <summary>
        /// Passed to ShowDialog when an event day is tapped. The hosting activity must be able to
        /// create a dialog for this id.
        /// </summary>
        public const int _eventDialog = 9002;

        /// <summary>
        /// Changes only the colors of filler cells from the neighbouring months.
        /// </summary>
        bool _showOnlyCurrentMonth = true;

        /// <summary>
        /// Makes the filler count end on the previous month's last day. For example, with 31 days
        /// and 3 filler cells, the cells are 31 - 3 + 1 + i, which gives 29, 30 and 31.
        /// </summary>
        private static int _dayOffSet = 1;

        public CalendarMonthDetailAdapter(Context context, int month, int year)
        {
            this._context = context;
            this._month = month;
            this._year = year;

            _calendarDays = new List<CalendarDay>();

            // The snapshot is taken before LoadCalendarMonth, so every cell is checked against the
            // same event list.
            _calendarEventList = WFCoreLib.WorkflowBase.ViewModel_WFTimeManagement.TimeManagementCollection.ToList();

            setCurrentDayOfMonth(DateTime.Now.Day);
            // DayOfWeek counts from Sunday as 0, the same numbering used for CalendarDay.WeekDay.
            setCurrentWeekDay(Convert.ToInt32(DateTime.Now.DayOfWeek));
            setCurrentMonth(DateTime.Now.Month);

            LoadCalendarMonth(month, year);
        }

        /// <summary>
        /// Always returns null. GetView reads cells from _calendarDays by position instead.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        /// <summary>
        /// Includes the filler cells, so it is always a multiple of 7 once LoadCalendarMonth has
        /// run.
        /// </summary>
        public override int Count
        {
            get { return _calendarDays.Count; }
        }

        public bool getShowOnlyCurrentMonth()
        {
            return _showOnlyCurrentMonth;
        }

        public void setShowOnlyCurrentMonth(bool showOnlyCurrentMonth)
        {
            _showOnlyCurrentMonth = showOnlyCurrentMonth;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            var contextThemeWrapper = new ContextThemeWrapper(_context, Helpers.GlobalThemeHelper.GetThemeId(_context));
            var localInflater = inflater.CloneInContext(contextThemeWrapper);

            View view = convertView;
            if (view == null)
            {
                view = localInflater.Inflate(Resource.Layout.ListItem_CalendarDay, parent, false);
            }

            CalendarDay calendarDay = _calendarDays[position];

            string weekDay = getWeekDayAsString(calendarDay.WeekDay);

            // Builds this cell's date from its own year, month and day, so filler cells are
            // checked against the events of their real dates.
            DateTime _date = (DateTime.Parse(calendarDay.Year.ToString() + "-" + calendarDay.Month.ToString() + "-" + calendarDay.Day.ToString()));

            bool IsWeekend = false;
            if (weekDay.ToLower() == "sat" || weekDay.ToLower() == "sun")
            {
                IsWeekend = true;
            }

            List<brivoNorTimeManagementGet> theEventList = new List<brivoNorTimeManagementGet>();
            bool isEvent = false;

            if (_calendarEventList != null)
            {
                if (_calendarEventList.Count > 0)
                {
                    foreach (brivoNorTimeManagementGet calendarEvent in _calendarEventList)
                    {
                        // Each fallback parse runs only when the one before it throws. A date that
                        // never parses keeps DateTime.Now, so such an event can match today's
                        // cell.
                        DateTime calEventStart = DateTime.Now;
                        DateTime calEventEnd = DateTime.Now;

                        try
                        {
                            calEventStart = Convert.ToDateTime(calendarEvent.FromDate);
                            calEventEnd = Convert.ToDateTime(calendarEvent.ToDate);
                        }
                        catch (Exception)
                        {
                            try
                            {
                                calEventStart = DateTime.Parse(calendarEvent.FromDate, System.Globalization.CultureInfo.InvariantCulture);
                                calEventEnd = DateTime.Parse(calendarEvent.ToDate, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    calEventStart = DateTime.Parse(calendarEvent.FromDate, new System.Globalization.CultureInfo("en-US"));
                                    calEventEnd = DateTime.Parse(calendarEvent.ToDate, new System.Globalization.CultureInfo("en-US"));
                                }
                                catch (Exception)
                                {
                                    //Do Nothing
                                }
                            }
                        }

                        // The check is inclusive and compares dates only. An event from the 3rd to
                        // the 5th marks the 3rd, the 4th and the 5th.
                        if (_date.Date >= calEventStart.Date && _date.Date <= calEventEnd.Date)
                        {
                            theEventList.Add(calendarEvent);
                        }                  
                    }
                    if(theEventList != null && theEventList.Count() > 0)
                    {
                        isEvent = true;
                    }
                }
            }

            Button btnDay = view.FindViewById<Button>(Resource.Id.btn_day);
            // A recycled button may still have the handler of the day it showed last. It is taken
            // off before this day is bound.
            if (_dayClicks.Remove(btnDay, out EventHandler dayClick))
            {
                btnDay.Click -= dayClick;
            }
            btnDay.Text = calendarDay.Day.ToString();
            // Gives values such as "5-March-" followed by the year, because month 3 maps to index
            // 2 of _months.
            btnDay.Tag = calendarDay.Day.ToString() + "-" + getMonthAsString(calendarDay.Month - 1) + "-" + calendarDay.Year.ToString();

            // These color blocks run in order, and a later block overrides an earlier one. An
            // event day's colors replace those of the filler, normal and Today cases, so Today's
            // red text does not show on an event day.
            if (calendarDay.DayType == CalendarDayType.LeadingDay || calendarDay.DayType == CalendarDayType.TrailingDay)
            {
                if (_showOnlyCurrentMonth)
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.gray));
                    btnDay.SetBackgroundResource(Resource.Color.white);
                }
                else
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.darkgray));
                    btnDay.SetBackgroundResource(Resource.Color.lightgray);
                }
            }
            if (calendarDay.DayType == CalendarDayType.NormalDay)
            {
                if (IsWeekend)
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.black));
                    btnDay.SetBackgroundResource(Resource.Color.lightgray);
                }
                else
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.black));
                    btnDay.SetBackgroundResource(Resource.Color.white);
                }
            }
            if (calendarDay.DayType == CalendarDayType.Today)
            {
                if (IsWeekend)
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.red));
                    btnDay.SetBackgroundResource(Resource.Color.lightgray);
                }
                else
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.red));
                    btnDay.SetBackgroundResource(Resource.Color.white);
                }
            }
            // Only event days get a click handler. Other days are left with none after the removal
            // above.
            if (isEvent)
            {
                if (IsWeekend)
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.white));
                    btnDay.SetBackgroundResource(Resource.Color.wf_app_color);
                }
                else
                {
                    btnDay.SetTextColor(_context.Resources.GetColor(Resource.Color.black));
                    btnDay.SetBackgroundResource(Resource.Color.wf_app_color2);
                }
                
                // The handler is kept with the button, so the next GetView on a recycled view
                // takes it off before binding another day.
                dayClick = (object obj, EventArgs args) =>
                {
                    // theEventList is created fresh for each GetView call, so each handler lists
                    // only the events of its own day.
                    StringBuilder sb = new StringBuilder();

                    foreach (brivoNorTimeManagementGet calendarEvent in theEventList)
                    {
                        sb.Append("Event: ");
                        sb.Append(calendarEvent.Comments);
                        sb.AppendLine();
                    }                        

                    // Throws if the adapter was created with any other context.
                    TimeManagementActivity timeManagementActivity = ((TimeManagementActivity)_context);
                    timeManagementActivity._eventMessage = sb.ToString();
                    //Show event details on App
                    ((Activity)_context).ShowDialog(_eventDialog);
                };
                btnDay.Click += dayClick;
                // Stored so the next GetView for this button can unhook the handler.
                _dayClicks[btnDay] = dayClick;
            }

            return view;
        }

        /// <summary>
        /// Fills _calendarDays in three passes: previous-month filler, the month's own days, then
        /// next-month filler. Java GregorianCalendar counts months from 0, so the 1-based month
        /// becomes asMonth, and the arrays use the same index.
        /// </summary>
        private void LoadCalendarMonth(int month, int year)
        {
            int weekdayNumber = 0;
            int trailingSpaces = 0;
            int daysInPrevMonth = 0;

            int asMonth = month - 1;

            _daysInMonth = getNumberOfDaysOfMonth(asMonth);

            GregorianCalendar cal = new GregorianCalendar(year, asMonth, 1);

            int prevMonth = 0;
            int prevYear = 0;
            int nextMonth = 0;
            int nextYear = 0;

            // For December (11), the previous month is November (10) and the next month is January
            // (0) of the following year.
            if (asMonth == 11)
            {
                prevMonth = asMonth - 1;
                daysInPrevMonth = getNumberOfDaysOfMonth(prevMonth);
                nextMonth = 0;
                prevYear = year;
                nextYear = year + 1;

            }
            else
            {
                // For January (0), the previous month is December (11) of the year before, and the
                // next month is February (1).
                if (asMonth == 0)
                {
                    prevMonth = 11;
                    prevYear = year - 1;
                    nextYear = year;
                    daysInPrevMonth = getNumberOfDaysOfMonth(prevMonth);
                    nextMonth = 1;
                }
                else
                {
                    prevMonth = asMonth - 1;
                    nextMonth = asMonth + 1;
                    nextYear = year;
                    prevYear = year;
                    daysInPrevMonth = getNumberOfDaysOfMonth(prevMonth);
                }
            }

            // Java's DAY_OF_WEEK gives 1 for Sunday, so subtracting 1 gives 0 to 6. That is also
            // the number of filler cells before day 1: a month that starts on a Wednesday (4) gets
            // 3 of them.
            int currentWeekDay = cal.Get(CalendarField.DayOfWeek) - 1;
            trailingSpaces = currentWeekDay;

            // These are the leap-year checks for the shown year: February gets its 29th day,
            if (cal.IsLeapYear(cal.Get(CalendarField.Year)) && asMonth == 1)
            {
                ++_daysInMonth;
            }
            // and March's filler from the previous month counts back from 29 February.
            if (cal.IsLeapYear(cal.Get(CalendarField.Year)) && prevMonth == 1)
            {
                ++daysInPrevMonth;
            }

            CalendarDay day = null;

            for (int i = 0; i < trailingSpaces; i++)
            {
                currentWeekDay = new GregorianCalendar(year, asMonth, daysInPrevMonth - trailingSpaces + _dayOffSet + i).Get(CalendarField.DayOfWeek) - 1;

                day = new CalendarDay();
                // Day numbers come from daysInPrevMonth, which already includes a leap day if
                // there is one.
                day.Day = daysInPrevMonth - trailingSpaces + _dayOffSet + i;
                day.Month = prevMonth + 1;
                day.Year = prevYear;
                day.WeekDay = currentWeekDay;
                day.DayType = CalendarDayType.TrailingDay;

                _calendarDays.Add(day);
            }

            // One cell per day of the shown month. Only the cell matching today's day, month and
            // year gets the Today type.
            for (int j = 1; j <= _daysInMonth; j++)
            {
                currentWeekDay = new GregorianCalendar(year, asMonth, j).Get(CalendarField.DayOfWeek) - 1;

                // The day, month and year are compared, so the same date in another year is not
                // marked Today.
                if (j == getCurrentDayOfMonth() && asMonth + 1 == getCurrentMonth() && year == DateTime.Now.Year)
                {
                    day = new CalendarDay();
                    day.Day = j;
                    day.Month = asMonth + 1;
                    day.Year = year;
                    day.WeekDay = currentWeekDay;
                    day.DayType = CalendarDayType.Today;

                    _calendarDays.Add(day);
                }
                else
                {
                    day = new CalendarDay();
                    day.Day = j;
                    day.Month = asMonth + 1;
                    day.Year = year;
                    day.WeekDay = currentWeekDay;
                    day.DayType = CalendarDayType.NormalDay;

                    _calendarDays.Add(day);
                }
            }

            // The bound is computed again on every pass, so the loop stops as soon as the count
            // reaches a multiple of 7. For example, 33 cells add 2 (making 35), 29 cells add 6,
            // and 35 cells add none.
            for (int i = 0; i < (_calendarDays.Count % 7); i++)
            {
                currentWeekDay = new GregorianCalendar(year, asMonth, i + 1).Get(CalendarField.DayOfWeek) - 1;

                day = new CalendarDay();
                // Next-month filler always counts up from day 1.
                day.Day = (i + 1);
                // nextMonth is 0-based, so 1 is added to store it 1-based like the other cells.
                day.Month = nextMonth + 1;
                day.Year = nextYear;
                day.WeekDay = currentWeekDay;
                day.DayType = CalendarDayType.LeadingDay;

                _calendarDays.Add(day);
            }
        }

        private string getMonthAsString(int i)
        {
            return _months[i];
        }

        private string getWeekDayAsString(int i)
        {
            return _weekdays[i];
        }

        private int getNumberOfDaysOfMonth(int i)
        {
            return _daysOfMonth[i];
        }

        /// <summary>
        /// The values returned here reflect the time the adapter was created, not the current time.
        /// </summary>
        public int getCurrentDayOfMonth()
        {
            return _currentDayOfMonth;
        }

        public int getCurrentMonth()
        {
            return _currentMonth;
        }

        private void setCurrentDayOfMonth(int currentDayOfMonth)
        {
            this._currentDayOfMonth = currentDayOfMonth;
        }

        public void setCurrentWeekDay(int currentWeekDay)
        {
            this._currentWeekDay = currentWeekDay;
        }

        private void setCurrentMonth(int currentMonth)
        {
            this._currentMonth = currentMonth;
        }

        public int getCurrentWeekDay()
        {
            return _currentWeekDay;
        }
    }
}
