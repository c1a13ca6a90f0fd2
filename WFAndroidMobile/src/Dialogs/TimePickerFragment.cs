/*
 * Shows a time picker dialog that starts at the time in Arguments, or at the current time when
 * there are none, and reports the chosen hour and minute through TimeSelected.
 */
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Text.Format;
using WFCoreLib;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.Events;
using Android.Widget;
using Java.Util;


namespace WFAndroidMobile.Dialogs
{
    public class TimePickerFragment : AndroidX.Fragment.App.DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        public static string EXTRA_HOUR = "biz.ValsaBex.eWorkflow7.EXTRA_HOUR";
        public static string EXTRA_MINUTE = "biz.ValsaBex.eWorkflow7.EXTRA_MINUTE";
        bool timeSet;
        int hour;
        int minute;

        public event TimeSelectedEventHandler TimeSelected;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
          
            var args = this.Arguments;

            if (args != null)
            {
                // Missing keys read as 0, so Arguments without them start the picker at midnight.
                hour = args.GetInt(EXTRA_HOUR, 0);
                minute = args.GetInt(EXTRA_MINUTE, 0);
                timeSet = true;
            }

            if (!timeSet)
            {
                Calendar today = Calendar.GetInstance(Java.Util.Locale.Default);
                hour = today.Get(CalendarField.HourOfDay);
                minute = today.Get(CalendarField.Minute);
            }

            // The dialog uses 12-hour or 24-hour mode according to the device setting, but
            // OnTimeSet receives hourOfDay from 0 to 23 in either mode.
            return new TimePickerDialog(Activity, this, hour, minute, DateFormat.Is24HourFormat(Activity));
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // For 2:30 PM this carries hourOfDay 14 and minute 30.
            TimeSelectedEventArgs e = new TimeSelectedEventArgs(hourOfDay, minute);
            TimeSelected(view, e);
        }


    }
}
