/*
 * Day kinds for calendar cells, numbered from one upward.
 */
namespace WFAndroidMobile.Adapters {
    public enum CalendarDayType {
        LeadingDay = 1,
        TrailingDay = 2,
        NormalDay = 3,
        EventDay = 4,
        Today = 5
    }
}
