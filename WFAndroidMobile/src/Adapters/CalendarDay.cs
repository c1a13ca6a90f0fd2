/*
 * Holds one calendar grid cell: its date, weekday index and cell type.
 */
namespace WFAndroidMobile.Adapters
{
    public class CalendarDay
    {
        public int Day { get; set; }

        public int Month { get; set; }

        public int Year { get; set; }

        public int WeekDay { get; set; }

        public CalendarDayType DayType { get; set; }
    }
}
