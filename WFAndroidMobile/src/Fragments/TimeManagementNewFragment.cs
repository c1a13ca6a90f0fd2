/*
 * Collects a new time-management entry. Two date buttons and two time buttons show their values as
 * text; setDefaults fills them with the current date and time, and the user changes them through
 * DatePickerFragment and TimePickerFragment. The menu action disables the form, builds a
 * brivoNorTimeManagement from the button texts and the comment, and runs Validate, which checks
 * that both date-times parse, checks their order, and checks them against the loaded
 * WorkflowBase.ViewModel_WFTimeManagement entries. A valid entry is posted as JSON with the user's
 * token, and refreshData is raised once the post succeeds. Failures go into
 * GlobalHelper._lastErrorMessage and the error dialog.
 */
using Android.App;
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.Text.Format;

using WFCoreLib;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

using System;

using Newtonsoft.Json;
using System.Net;
using WFAndroidMobile.Helpers;
using System.Text;
using WFAndroidMobile.Events;
using WFAndroidMobile.Dialogs;

namespace WFAndroidMobile.Fragments
{
    public class TimeManagementNewFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Set once in OnActivityCreated. The picker buttons cast it to FragmentActivity to reach
        /// its SupportFragmentManager, and the progress dialog is shown on it.
        /// </summary>
        private Activity _activity;

        private Button btnDateFrom;
        private Button btnDateTo;

        private Button btnTimeFrom;
        private Button btnTimeTo;

        private EditText txtComment;

        /// <summary>
        /// Found in OnCreateOptionsMenu; SetControlState hides it while an entry is being checked.
        /// </summary>
        private IMenuItem mnuAction;

        /// <summary>
        /// Raised with this fragment as sender after the server accepts the post.
        /// </summary>
        public event RefreshData refreshData;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = null;

            view = inflater.Inflate(Resource.Layout.TimeManagementNew, container, false);

            btnDateFrom = view.FindViewById<Button>(Resource.Id.btnDateFrom);
            btnDateTo = view.FindViewById<Button>(Resource.Id.btnDateTo);

            btnTimeFrom = view.FindViewById<Button>(Resource.Id.btnTimeFrom);
            btnTimeTo = view.FindViewById<Button>(Resource.Id.btnTimeTo);

            btnDateFrom.Click += btnDateFrom_Click;
            btnDateTo.Click += btnDateTo_Click;

            btnTimeFrom.Click += btnTimeFrom_Click;
            btnTimeTo.Click += btnTimeTo_Click;

            txtComment = view.FindViewById<EditText>(Resource.Id.txtComment);

            return view;
        }


        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            if (_activity == null)
            {
                _activity = Activity;
            }

            setDefaults();

        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.timemanagementnew, menu);

            mnuAction = menu.FindItem(Resource.Id.action_timemanagement_new);

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            switch (item.ItemId)
            {
                case Resource.Id.action_timemanagement_new:

                    WFAndroidMobile.Helpers.GlobalHelper.ShowProgressDialog(_activity);
                    brivoNorTimeManagement TimeManagement;

                    SetControlState(false);
                    
                    TimeManagement = new brivoNorTimeManagement();
                    // The entry carries the texts exactly as shown, yyyy/MM/dd for dates and HH:mm
                    // for times, not parsed values.
                    TimeManagement.FromDate = btnDateFrom.Text;
                    TimeManagement.FromTime = btnTimeFrom.Text;
                    TimeManagement.ToDate = btnDateTo.Text;
                    TimeManagement.ToTime = btnTimeTo.Text;
                    TimeManagement.Reason = txtComment.Text;

                    if (Validate(TimeManagement) == true)
                    {
                        CreateTimeManagementEntry(TimeManagement);
                    }

                    // CreateTimeManagementEntry is async void and returns at its first await, so
                    // the form is enabled again here while the post may still be running; the
                    // progress dialog stays up until the post finishes.
                    SetControlState(true);

                    // Returning false marks the item as not consumed here, whether or not the
                    // entry was sent.
                    return false;
            }

            return base.OnOptionsItemSelected(item);
        }

        public void btnTimeFrom_Click(object sender, EventArgs e)
        {
            // Instantiate and set the listener of the timePicker
            TimePickerFragment timePicker = new TimePickerFragment();
            // The picker gets no Arguments, so it always opens at the current time rather than at
            // the time on the button.
            timePicker.TimeSelected += timeFrom_TimeSelected;
            AndroidX.Fragment.App.FragmentManager fragmentManager = ((FragmentActivity)_activity).SupportFragmentManager;
            timePicker.Show(fragmentManager, "timePicker");
        }

        public void btnDateFrom_Click(object sender, EventArgs e)
        {
            // Instantiate and set the listener of the datePicker
            DatePickerFragment datePicker = new DatePickerFragment();
            // Without Arguments, the date picker opens on today's date, not on the date shown on
            // the button.
            datePicker.DateSelected += dateFrom_DateSelected;
            AndroidX.Fragment.App.FragmentManager fragmentManager = ((FragmentActivity)_activity).SupportFragmentManager;
            datePicker.Show(fragmentManager, "datePicker");
        }

        public void btnTimeTo_Click(object sender, EventArgs e)
        {
            // Instantiate and set the listener of the timePicker
            TimePickerFragment timePicker = new TimePickerFragment();
            timePicker.TimeSelected += timeTo_TimeSelected;
            AndroidX.Fragment.App.FragmentManager fragmentManager = ((FragmentActivity)_activity).SupportFragmentManager;
            timePicker.Show(fragmentManager, "timePicker");
        }

        public void btnDateTo_Click(object sender, EventArgs e)
        {

            // Instantiate and set the listener of the datePicker
            DatePickerFragment datePicker = new DatePickerFragment();
            datePicker.DateSelected += dateTo_DateSelected;
            AndroidX.Fragment.App.FragmentManager fragmentManager = ((FragmentActivity)_activity).SupportFragmentManager;
            datePicker.Show(fragmentManager, "datePicker");
        }

        public void dateFrom_DateSelected(object v, DateSelectedEventArgs e)
        {
            // The picker's month is zero-based, hence the + 1. Month 0 and day 5 end in /01/05,
            // the same yyyy/MM/dd form that setDefaults uses.
            btnDateFrom.Text = ConvertToString(e.Year, 4) + "/" + ConvertToString(e.Month + 1, 2) + "/" + ConvertToString(e.Day, 2);
        }

        public void timeFrom_TimeSelected(object sender, TimeSelectedEventArgs e)
        {
            // Always written as 24-hour HH:mm, even when the picker showed AM/PM, so hour 9 and
            // minute 5 give 09:05.
            btnTimeFrom.Text = ConvertToString(e.HourOfDay, 2) + ":" + ConvertToString(e.Minute, 2);
        }

        public void dateTo_DateSelected(object sender, DateSelectedEventArgs e)
        {
            // Same format as dateFrom_DateSelected, for the end date.
            btnDateTo.Text = ConvertToString(e.Year, 4) + "/" + ConvertToString(e.Month + 1, 2) + "/" + ConvertToString(e.Day, 2);
        }

        public void timeTo_TimeSelected(object sender, TimeSelectedEventArgs e)
        {
            btnTimeTo.Text = ConvertToString(e.HourOfDay, 2) + ":" + ConvertToString(e.Minute, 2);
        }

        public void setDefaults()
        {
            // These literals are replaced at once by the current local time below.
            string sDateValue = "1980/01/01";
            string sTimeValue = "00:00";

            Time time = new Time();
            time.SetToNow();

            // Time.Month is zero-based like the pickers' months, so it gets the same + 1; MonthDay
            // is the day of the month.
            sDateValue = ConvertToString(time.Year, 4) + "/" + ConvertToString(time.Month + 1, 2) + "/" + ConvertToString(time.MonthDay, 2);
            sTimeValue = ConvertToString(time.Hour, 2) + ":" + ConvertToString(time.Minute, 2);

            // From and to both start at the same moment, so an untouched form submits a
            // zero-length range.
            btnDateFrom.Text = sDateValue;
            btnDateTo.Text = sDateValue;
            btnTimeFrom.Text = sTimeValue;
            btnTimeTo.Text = sTimeValue;
            txtComment.Text = "";
        }

        /// <summary>
        /// Left-pads with zeros up to minLength and never truncates: 7 with 2 gives 07, and 123
        /// with 2 stays 123.
        /// </summary>
        private string ConvertToString(int value, int minLength)
        {
            string result = "";

            result = value.ToString();
            while (result.Length < minLength)
            {
                result = "0" + result;
            }
            return result;
        }

        /// <summary>
        /// Needs mnuAction, which exists only after OnCreateOptionsMenu has run; its only caller is
        /// that menu's own handler.
        /// </summary>
        private void SetControlState(bool State)
        {
            mnuAction.SetVisible(State);

            btnDateFrom.Enabled = State;
            btnDateTo.Enabled = State;

            btnTimeFrom.Enabled = State;
            btnTimeTo.Enabled = State;

            txtComment.Enabled = State;
        }

        /// <summary>
        /// Collects every failure message into one string and shows it in the error dialog; returns
        /// true only when nothing was collected.
        /// </summary>
        private bool Validate(brivoNorTimeManagement item)
        {
            bool result = true;

            StringBuilder sb = new StringBuilder();

            try
            {
                //Check From before to date
                DateTime FromDate = DateTime.Now;
                // The date and time texts are joined with a space before parsing. If parsing
                // fails, FromDate stays at DateTime.Now, so the order check below still has a
                // value.
                if (WFCoreLib.HelpersandExtensions.GenralHelpers.IsDateTime(item.FromDate + " " + item.FromTime) == true)
                {
                    FromDate = WFCoreLib.HelpersandExtensions.GenralHelpers.ConvertToDateTime(item.FromDate + " " + item.FromTime);
                }
                else
                {
                    // Messages are appended with no separator between them.
                    sb.Append("From Date cannot be converted to Datetime.");
                }

                DateTime ToDate = DateTime.Now;
                if (WFCoreLib.HelpersandExtensions.GenralHelpers.IsDateTime(item.ToDate + " " + item.ToTime) == true)
                {
                    ToDate = WFCoreLib.HelpersandExtensions.GenralHelpers.ConvertToDateTime(item.ToDate + " " + item.ToTime);
                }
                else
                {
                    sb.Append("To Date cannot be converted to Datetime.");
                }

                // Runs even after a parse failure, and then compares against the DateTime.Now
                // fallback.
                if (WFCoreLib.HelpersandExtensions.GenralHelpers.ValidateFromDateB4EndDate(FromDate, ToDate) == false)
                {
                    sb.Append("From date can not be before today.");
                }

                //Check if date range already exist
                try
                {
                    if (WorkflowBase.ViewModel_WFTimeManagement.TimeManagementCollection != null)
                    {
                        foreach (var existItem in WorkflowBase.ViewModel_WFTimeManagement.TimeManagementCollection)
                        {
                            // Only the date texts are compared, not the times. The first loaded
                            // entry for which DoesDatesOverlap returns false throws and ends the
                            // loop, so at most one such message is added.
                            if (WFCoreLib.HelpersandExtensions.GenralHelpers.DoesDatesOverlap(item.FromDate, item.ToDate, existItem.FromDate, existItem.ToDate) == false)
                            {
                                throw new Exception("Dates already exist.");
                            }
                        }
                    }
                    else
                    {
                        sb.Append("Time management collection was not loaded.");
                    }
                }
                catch (Exception ex2)
                {
                    // The inner catch turns that throw, or any failure while reading the
                    // collection, into one more message instead of leaving Validate.
                    sb.Append(ex2.Message);

                    if (ex2.InnerException != null)
                    {
                        sb.Append(ex2.InnerException.Message);
                    }
                }

                // Any collected text becomes one exception, so the outer catch reports every
                // message in a single dialog.
                if (sb.ToString().Trim() != "")
                {
                    throw new Exception(sb.ToString());
                }
            }
            catch (Exception ex)
            {
                // Also reached when a GenralHelpers call itself throws; the progress dialog is
                // hidden here because no post will follow.
                result = false;

                GlobalHelper.HideProgressDialog();

                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                }
                // The error dialog is expected to show GlobalHelper._lastErrorMessage.
                Activity.ShowDialog(GlobalHelper._error_Dialog);
            }

            return result;
        }

        private async void CreateTimeManagementEntry(brivoNorTimeManagement TimeManagement)
        {

            try
            {
                // BaseAddress holds the full endpoint URL and is passed again as the address, so
                // the post goes to WorkflowBase.BaseURL followed by /timemanagement.
                WebClient webclient = new WebClient();
                webclient.BaseAddress = WorkflowBase.BaseURL + "/timemanagement";
                // The user's token goes in an Authorization-Token header, and the body is declared
                // as JSON.
                webclient.Headers["Authorization-Token"] = WorkflowBase.CurrentUserCredentials.token;
                webclient.Headers["Content-Type"] = "application/json";

                var data = JsonConvert.SerializeObject(TimeManagement);
                // WebClient throws for HTTP error statuses, so refreshData is raised only when the
                // server accepted the post.
                await webclient.UploadStringTaskAsync(webclient.BaseAddress, "POST", data);

                refreshData(this, new EventArgs());

            }

            catch (Exception ex)
            {
                WFAndroidMobile.Helpers.GlobalHelper.HideProgressDialog();

                // Same error path as in Validate: the message plus any inner message, then the
                // error dialog.
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null)
                {
                    GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                }
                Activity.ShowDialog(GlobalHelper._error_Dialog);

            }

            // Runs after success and after the catch alike, so the progress dialog is hidden on
            // both paths.
            WFAndroidMobile.Helpers.GlobalHelper.HideProgressDialog();

        }

    }
}
