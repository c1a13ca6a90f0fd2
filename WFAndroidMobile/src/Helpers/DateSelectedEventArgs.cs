/*
 * Holds a year, month and day as plain integers with no range checks, set either one by one
 * through the properties or all at once by the three-argument constructor.
 */
namespace WFAndroidMobile.Helpers
{
    public class DateSelectedEventArgs
    {
        int year;
        public int Year
        {
            get { return year; }
            set { year = value; }
        }

        int month;
        public int Month
        {
            get { return month; }
            set { month = value; }
        }

        int day;
        public int Day
        {
            get { return day; }
            set { day = value; }
        }

        public DateSelectedEventArgs()
        {

        }

        public DateSelectedEventArgs(int Year, int Month, int Day)
        {
            year = Year;
            month = Month;
            day = Day;
        }
    }
}
