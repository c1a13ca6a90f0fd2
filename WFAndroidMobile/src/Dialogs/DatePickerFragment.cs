/*
 * Shows a date picker dialog that starts on the date in the fragment's Arguments, or on today's
 * date when there are none, and reports the picked date through DateSelected or a dismissal
 * through Cancelled.
 */
using Android.App;
using AndroidX.Fragment.App;
using Android.OS;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using WFAndroidMobile.Events;
using Android.Widget;
using Java.Util;
namespace WFAndroidMobile.Dialogs
{
    public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        public static string EXTRA_YEAR = "biz.ValsaBex.eWorkflow7.EXTRA_YEAR";
        public static string EXTRA_MONTH = "biz.ValsaBex.eWorkflow7.EXTRA_MONTH";
        public static string EXTRA_DAY = "biz.ValsaBex.eWorkflow7.EXTRA_DAY";

        /// <summary>
        /// OnCreateDialog replaces these starting values every time, with values from Arguments or
        /// from today's date.
        /// </summary>
        int year = 2013;
        int month = 1;
        int day = 1;
        bool dateSet;

        /// <summary>
        /// Copied into the picker view's Tag just before DateSelected is raised with that view as
        /// sender; it stays -1 unless a caller sets it.
        /// </summary>
        public int _callerId = -1;

        public event DateSelectedEventHandler DateSelected;

        /// <summary>Raised when the picker is closed without a date (back or Cancel).</summary>
        public event System.EventHandler Cancelled;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
           
            var args = this.Arguments;

            if (args != null)
            {
                // A key missing from Arguments reads as 0, and the month is zero-based (0 is
                // January), as DatePickerDialog expects.
                year = args.GetInt(EXTRA_YEAR, 0);
                month = args.GetInt(EXTRA_MONTH, 0);
                day = args.GetInt(EXTRA_DAY, 0);

                dateSet = true;
            }

            if (!dateSet)
            {
                // Calendar.Month is also zero-based, so these values go to the dialog unchanged.
                Calendar today = Calendar.GetInstance(Java.Util.Locale.Default);
                year = today.Get(CalendarField.Year);
                month = today.Get(CalendarField.Month);
                day = today.Get(CalendarField.DayOfMonth);
            }


            return new DatePickerDialog(Activity, this, year, month, day);
        }

        public void OnDateSet(DatePicker view, int year, int month, int day)
        {

            view.Tag = _callerId;
            // The month is still zero-based here; TimeManagementNewFragment adds 1 before it shows
            // the month.
            DateSelectedEventArgs e = new DateSelectedEventArgs(year, month, day);

            DateSelected(view, e);
        }

        public override void OnCancel(Android.Content.IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            Cancelled?.Invoke(this, System.EventArgs.Empty);
        }



    }
}
