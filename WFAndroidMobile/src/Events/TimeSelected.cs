/*
 * Declares the handler signature for time-selection events with TimeSelectedEventArgs.
 */
using WFAndroidMobile.Helpers;

namespace WFAndroidMobile.Events {
    public delegate void TimeSelectedEventHandler(object sender, TimeSelectedEventArgs e);
}
