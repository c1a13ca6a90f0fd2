/*
 * A plain data holder for a chosen time of day, with a mutable hour and minute. Neither the
 * constructor nor the setters check ranges, so any int is accepted.
 */
namespace WFAndroidMobile.Helpers
{
    public class TimeSelectedEventArgs
    {
        int hourOfDay;
        int minute;

        public int HourOfDay
        {
            get { return hourOfDay; }
            set { hourOfDay = value; }
        }

        public int Minute
        {
            get { return minute; }
            set { minute = value; }
        }


        public TimeSelectedEventArgs()
        {
        }

        public TimeSelectedEventArgs(int HourOfDay, int Minute)
        {
            hourOfDay = HourOfDay;
            minute = Minute;
        }

    }
}
