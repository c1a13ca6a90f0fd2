/*
 * Declares the handler signature for date-selection events with DateSelectedEventArgs.
 */
using WFAndroidMobile.Helpers;

namespace WFAndroidMobile.Events {
    public delegate void DateSelectedEventHandler(object sender, DateSelectedEventArgs e);
}
