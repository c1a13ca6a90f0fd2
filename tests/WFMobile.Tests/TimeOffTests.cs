/*
 * Each test starts its own server, signs a phone session in as the seeded user, sends text
 * commands such as tap, date, time, type, menu, item and button, and asserts on the screen text
 * each command returns. Commands on the calendar or form need the time-off screen opened first
 * with btnTimeManLbl. Helpers find a day's grid cell from its month's first weekday, read that
 * cell's colours with a regex, and build the month label. The tests cover calendar marking and
 * month navigation, leap-year leading days, a successful request, and two refused ones.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace WFMobile.Tests
{
    /// <summary>
    /// Time off on the stand-in phone against the server stand-in (issue 10): the calendar with its
    /// markings and event dialog, a new request, and the form's two checks. msmith's seeded entry
    /// "Conference" runs from today+4 to today+5.
    /// </summary>
    public class TimeOffTests
    {
        /// <summary>The grid cell of a day in its month's grid: Sunday first, led by the previous month's days.</summary>
        static int Cell(DateTime day) => (int)new DateTime(day.Year, day.Month, 1).DayOfWeek + day.Day - 1;

        /// <summary>The colour resources a day's cell shows, e.g. "text black, bg wf_app_color2".</summary>
        static string Marking(string screen, DateTime day) =>
            Regex.Match(screen, $@"\[{Cell(day)}\] ""{day.Day}"" \(([^)]*)\)").Groups[1].Value;

        /// <summary>
        /// Formats the month name with the current culture, so the expected text matches a calendar
        /// that uses the same culture.
        /// </summary>
        static string Label(DateTime month) => $"lblCurrentMonth \"{month:MMMM yyyy}\"";

        /// <summary>
        /// Each date command comes straight after the tap that opens its picker, so the pairs must
        /// stay in this order; months are sent as DateTime.Month, 1 to 12.
        /// </summary>
        static void PickDates(Phone phone, DateTime from, DateTime to)
        {
            phone.Send("tap btnDateFrom");
            phone.Send($"date {from.Year} {from.Month} {from.Day}");
            phone.Send("tap btnDateTo");
            phone.Send($"date {to.Year} {to.Month} {to.Day}");
        }

        [Fact]
        public async Task TheCalendarMarksWeekendsTodayAndTimeOffMovesByMonthAndShowsAnEntrysComment()
        {
            // The server is started for this test alone and disposed asynchronously when the
            // method ends, after the phone.
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");
            var today = DateTime.Today;
            // The seeded entry starts here; four days ahead may already fall in next month, which
            // is handled further down.
            var conference = today.AddDays(4);

            var screen = phone.Send("tap btnTimeManLbl");
            Assert.Contains("[My time off]", screen);
            Assert.Contains(Label(today), screen);
            Assert.Contains("[0] \"Sun\"  [1] \"Mon\"", screen);
            Assert.StartsWith("text red", Marking(screen, today));
            // The seeded entry's two days are skipped because those cells show the time-off
            // background instead of lightgray. Only one of two consecutive days can be a Saturday
            // and every month has at least four, so First always finds one.
            var saturday = Enumerable.Range(1, DateTime.DaysInMonth(today.Year, today.Month)).Select(d => new DateTime(today.Year, today.Month, d))
                .First(d => d.DayOfWeek == DayOfWeek.Saturday && d != conference && d != conference.AddDays(1));
            Assert.EndsWith("bg lightgray", Marking(screen, saturday));

            // Going forward and then back must return to the current month's label.
            Assert.Contains(Label(today.AddMonths(1)), phone.Send("tap imgBtnNextMonth"));
            screen = phone.Send("tap imgBtnPreviousMonth");
            Assert.Contains(Label(today), screen);
            // Cell and Marking read the entry's day within its own month, so the calendar has to
            // show that month first.
            if (conference.Month != today.Month) screen = phone.Send("tap imgBtnNextMonth");
            Assert.Contains("bg wf_app_color", Marking(screen, conference));
            // The item index is the grid cell, leading days of the previous month included.
            screen = phone.Send("item grdMonth " + Cell(conference));
            Assert.Contains("-- dialog \"Event\"", screen);
            Assert.Contains("Event: Conference", screen);
            // The neutral button closes the event dialog.
            Assert.DoesNotContain("-- dialog", phone.Send("button neutral"));
        }

        /// <summary>Taps the calendar from this month to the given one and returns the screen.</summary>
        static string MoveTo(Phone phone, DateTime month)
        {
            var today = DateTime.Today;
            // Month difference counted from today's month, e.g. from November to the next February
            // gives 1*12 + 2 - 11 = 3 taps forward; zero returns the current screen untouched.
            int steps = (month.Year - today.Year) * 12 + month.Month - today.Month;
            var screen = phone.Screen;
            for (int i = 0; i < Math.Abs(steps); i++)
                screen = phone.Send(steps > 0 ? "tap imgBtnNextMonth" : "tap imgBtnPreviousMonth");
            return screen;
        }

        [Fact]
        public async Task MarchOfALeapYearIsLedByFebruarysLastDaysAndTodayIsMarkedOnlyInItsOwnYear()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");
            var today = DateTime.Today;
            var thisMonth = new DateTime(today.Year, today.Month, 1);
            // The nearest March of a leap year that does not start on a Sunday, so it has leading days.
            var march = Enumerable.Range(0, 60).SelectMany(n => new[] { thisMonth.AddMonths(n), thisMonth.AddMonths(-n) })
                .First(m => m.Month == 3 && DateTime.IsLeapYear(m.Year) && m.DayOfWeek != DayOfWeek.Sunday);

            phone.Send("tap btnTimeManLbl");
            var screen = MoveTo(phone, march);
            Assert.Contains(Label(march), screen);
            // March 1's weekday number equals the count of February days that lead the grid.
            int leading = (int)march.DayOfWeek;
            // A leap February ends on day 29, so cell i shows 30 - leading + i; for a Wednesday
            // start, leading is 3 and cells 0 to 2 show 27, 28 and 29 in gray.
            for (int i = 0; i < leading; i++)
                Assert.Matches($@"\[{i}\] ""{30 - leading + i}"" \(text gray", screen);
            Assert.Contains($"[{leading}] \"1\" ", screen);

            // MoveTo counts from the current month, so the screen is left and reopened to start
            // there again.
            phone.Send("back");
            phone.Send("tap btnTimeManLbl");
            screen = MoveTo(phone, thisMonth.AddMonths(12));
            var sameDay = today.AddYears(1);
            Assert.Contains(Label(sameDay), screen);
            // AddYears turns February 29 into February 28, and then the day check is skipped.
            if (sameDay.Day == today.Day)
                Assert.DoesNotContain("text red", Marking(screen, sameDay));
        }

        [Fact]
        public async Task ANewRequestIsSentTheFormResetAndTheEntryIsInTheCalendarWhenOpenedAgain()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");
            // Ten days ahead keeps the request clear of the seeded entry.
            var from = DateTime.Today.AddDays(10);

            phone.Send("tap btnTimeManLbl");
            // Page 1 of the pager holds the request form.
            Assert.Contains("[New time off]", phone.Send("page pager 1"));
            PickDates(phone, from, from.AddDays(2));
            phone.Send("tap btnTimeFrom");
            phone.Send("time 9 0");
            phone.Send("tap btnTimeTo");
            Assert.Contains("btnTimeTo \"17:30\"", phone.Send("time 17 30"));
            phone.Send("type txtComment Family visit");
            // Submits the request; a successful send shows no dialog and resets the form.
            var screen = phone.Send("menu action_timemanagement_new");
            Assert.DoesNotContain("-- dialog", screen);
            // The reset From button shows today as yyyy/MM/dd; the quoted slashes stay literal
            // whatever the culture.
            Assert.Contains("btnDateFrom \"" + DateTime.Today.ToString("yyyy'/'MM'/'dd", CultureInfo.InvariantCulture) + "\"", screen);
            Assert.DoesNotContain("Family visit", screen);

            phone.Send("back");
            screen = phone.Send("tap btnTimeManLbl");
            // Ten days ahead is at most one month forward.
            if (from.Month != DateTime.Today.Month) screen = phone.Send("tap imgBtnNextMonth");
            Assert.Contains("bg wf_app_color", Marking(screen, from));
            Assert.Contains("Event: Family visit", phone.Send("item grdMonth " + Cell(from)));
        }

        [Fact]
        public async Task ARequestEndingBeforeItStartsOrOverlappingAnEntryIsRefused()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");
            var today = DateTime.Today;
            phone.Send("tap btnTimeManLbl");
            phone.Send("page pager 1");

            // The end is two days before the start.
            PickDates(phone, today.AddDays(10), today.AddDays(8));
            var screen = phone.Send("menu action_timemanagement_new");
            Assert.Contains("-- dialog \"Error\"", screen);
            Assert.Contains("From date can not be before today.", screen);
            // Closes the error dialog before the next attempt.
            phone.Send("button neutral");

            // Days 3 to 6 cover the seeded entry's days 4 and 5.
            PickDates(phone, today.AddDays(3), today.AddDays(6));
            screen = phone.Send("menu action_timemanagement_new");
            Assert.Contains("Dates already exist.", screen);
            Assert.DoesNotContain("From date can not be before today.", screen);
        }
    }
}
