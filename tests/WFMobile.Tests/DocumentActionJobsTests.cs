/*
 * Drives a scripted phone session against a server started per test with ServerHost.StartAsync,
 * checking document routing from start to finish. It covers approving, holding, sending back,
 * discarding, ad hoc routing with a reply, a required comment, a quick action from the inbox
 * summary, and attachments. A test acts as one user and checks the text of the status dialog. It
 * then signs in as the receiving user to see the document, its history comment or its attachments
 * arrive. Some tests also read server.Store.Routings directly. The static helpers hold the
 * navigation: reaching a document, routing it from the history page, and returning to sign-in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

using static WFMobile.Tests.Phone;

namespace WFMobile.Tests
{
    /// <summary>
    /// Issue 8: acting on documents on the stand-in phone against the server stand-in; each job is
    /// checked where it ends, in the next user's inbox.
    /// </summary>
    public class DocumentActionJobsTests
    {

        /// <summary>
        /// Assert.Contains needs this exact header, indentation and trailing newline as the phone
        /// prints the dialog.
        /// </summary>
        static string Status(string message) => "-- dialog \"Routing status\" (not cancelable) --\n  " + message + "\n";

        /// <summary>Inbox → the process in that row → its first document (DocumentActivity).</summary>
        static string Open(Phone phone, int processRow)
        {
            // processRow is the position in lvInbox, so which process it picks depends on the
            // signed-in user's inbox order.
            phone.Send("tap btnInboxLbl");
            phone.Send("item lvInbox " + processRow);
            return phone.Send("tap btnActions");
        }

        /// <summary>History tab, the comment (if any), then the action from the actions menu.</summary>
        static string Route(Phone phone, string comment, string action)
        {
            // Page 3 is the history tab holding txtComment; the comment is typed before the menu
            // action so it is sent with the routing.
            phone.Send("page pager 3");
            if (comment != null) phone.Send("type txtComment " + comment);
            return phone.Send("menu " + action);
        }

        /// <summary>Back to the sign-in screen, then in as the user.</summary>
        internal static void SignInAs(Phone phone, string user)
        {
            // Presses back until LoginActivity shows, which works from the main screen or from
            // deeper screens; the loop gives up after five presses either way.
            for (int i = 0; i < 5 && !Activity(phone.Screen).StartsWith("[LoginActivity]"); i++) phone.Send("back");
            phone.Send("type txtUser " + user);
            phone.Send("type txtPass password");
            phone.Send("tap btnLogin");
        }

        /// <summary>
        /// The offset from UTC (hours) of a time zone where it is mid-afternoon now, and a phone's
        /// environment in that zone (Etc/GMT-N is N hours ahead of UTC).
        /// </summary>
        internal static (int Offset, Dictionary<string, string> Environment) Afternoon()
        {
            // Picks the offset that makes local time 15:00. At 09 UTC, (15-9+24)%24=6, giving
            // UTC+6. At 20 UTC the result is 19, which is over 12 and becomes -5. The result
            // always lies between -11 and +12.
            int offset = (15 - DateTime.UtcNow.Hour + 24) % 24;
            if (offset > 12) offset -= 24;
            // Etc zones use the opposite sign, so +6 becomes Etc/GMT-6 and -5 becomes Etc/GMT+5.
            return (offset, new Dictionary<string, string> { ["TZ"] = "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset) });
        }

        [Fact]
        public async Task RoutingSaysWhereTheDocumentWentAndTheNextUserHasIt()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");

            Open(phone, 0);
            // Row 0 is reopened after each action. Approve moves the first requisition on. Hold
            // only saves the next one, so it stays at row 0 and is then sent back.
            Assert.Contains(Status("The transaction PR000121 was routed to Alice Ford."), Route(phone, "Approved, go ahead.", "Approve"));
            Assert.StartsWith("[MainActivity]", Activity(phone.Send("button neutral")));
            Open(phone, 0);
            Assert.Contains(Status("The transaction PR000122 was saved."), Route(phone, null, "Hold"));
            phone.Send("button neutral");
            Open(phone, 0);
            Assert.Contains(Status("The transaction PR000122 was routed to John Doe."), Route(phone, "Please get a second quote.", "Send back"));
            phone.Send("button neutral");
            // Once both requisitions have left, the leave request LV000010 is first in this inbox.
            Assert.StartsWith("[DocumentActivity] \"LV000010\"", Activity(Open(phone, 0)));
            Assert.Contains(Status("The transaction LV000010 was discarded."), Route(phone, "Dates clash with the release.", "Discard"));
            phone.Send("button neutral");

            SignInAs(phone, "aford");
            Open(phone, 0);
            // The approval comment shows as the second entry of the receiver's history list,
            // credited to the user who approved it.
            Assert.Contains("txtActionedFor@1 \"Approved, go ahead.\"\n          TextView txtActionedBy@1 \"Actioned by Mary Smith ", phone.Send("page pager 3"));
            SignInAs(phone, "jdoe");
            phone.Send("tap btnInboxLbl");
            var screen = phone.Send("item lvInbox 0");
            // The sent-back requisition appears in the other user's inbox, whose process header
            // then counts two documents.
            Assert.StartsWith("[InboxDetailActivity] \"Purchase Requisition (2)\"", Activity(screen));
            Assert.Contains("txtDescription \"Office chairs\"", screen);
        }

        [Fact]
        public async Task AdHocRoutingSendsTheDocumentToTheChosenUserWhoReplies()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");
            Open(phone, 0);

            var screen = Route(phone, "Bob, please check the price.", "Ad hoc");
            // The ad hoc dialog lists the candidate users in a fixed order, so "choose 1" selects
            // the second one.
            Assert.Contains("-- dialog \"Choose an ad hoc user\" --\n  choose 0: Alice Ford\n  choose 1: Bob Jones\n  choose 2: John Doe\n", screen);
            Assert.Contains(Status("The transaction PR000121 was routed to Bob Jones."), phone.Send("choose 1"));
            phone.Send("button neutral");

            SignInAs(phone, "bjones");
            Open(phone, 0);
            Assert.Contains("txtActionedFor@1 \"Bob, please check the price.\"", phone.Send("page pager 3"));
            // Reply sends the document back to the user who routed it ad hoc.
            Assert.Contains(Status("The transaction PR000121 was routed to Mary Smith."), Route(phone, "The price is fine.", "Reply"));
        }

        [Fact]
        public async Task RoutingWithoutTheCommentTheActivityAsksForSendsNothing()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");
            // A comment typed on another document does not count for this one.
            Open(phone, 0);
            Route(phone, "Approved, go ahead.", "Approve");
            phone.Send("button neutral");

            Open(phone, 1);
            // Approving the leave request without a comment must raise the note dialog and leave
            // the document open.
            var screen = Route(phone, null, "Approve");

            Assert.Contains("-- dialog \"Note\" (not cancelable) --\n  Comments must be supplied on approval.", screen);
            Assert.StartsWith("[DocumentActivity] \"LV000010\"", Activity(phone.Send("button neutral")));
            // The server's routing 5006 must be unchanged: still at activity 20, Active, with a
            // single history entry.
            var leave = server.Store.Routings.Single(r => r.RoutingID == 5006);
            Assert.Equal((20, "Active", 1), (leave.ActivityID, leave.Status, leave.History.Count));
        }

        [Fact]
        public async Task QuickActionOnTheSummaryRoutesTheDocument()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");
            phone.Send("tap btnInboxLbl");
            phone.Send("item lvInbox 0");
            // The first summary group shows an approve icon, so tapping the ImageView routes the
            // document without opening it.
            Assert.Contains("LinearLayout layoutActions\n          ImageView (btn_action_approve)", phone.Send("group lvInboxDetail 0"));

            var screen = phone.Send("tap ImageView");

            Assert.Contains("-- dialog \"Route document\" (not cancelable) --\n  The document PR000121 was routed to Alice Ford.", screen);
            Assert.StartsWith("[MainActivity]", Activity(phone.Send("button neutral")));
            SignInAs(phone, "aford");
            Open(phone, 0);
            // A quick action stores a fixed comment in the history in place of one typed by the
            // user.
            Assert.Contains("txtActionedFor@1 \"Actioned on summary information\"\n          TextView txtActionedBy@1 \"Actioned by Mary Smith ", phone.Send("page pager 3"));
        }

        [Fact]
        public async Task AttachmentsAddedAndRemovedUnderReviewReachTheServerWithTheRouting()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone();
            // Files are written under the phone's data directory so the picker can return their
            // paths.
            var picked = Directory.CreateDirectory(Path.Combine(phone.DataDir, "picked")).FullName;
            File.WriteAllText(Path.Combine(picked, "invoice.txt"), "Invoice 42\n");
            File.WriteAllText(Path.Combine(picked, "photo.jpg"), "a photo");
            phone.SignIn(server.ApiUrl, "msmith");
            Open(phone, 0);
            phone.Send("page pager 2");

            phone.Send("menu action_attach_file");
            phone.Send("pick " + Path.Combine(picked, "invoice.txt"));
            phone.Send("menu action_attach_image");
            phone.Send("pick " + Path.Combine(picked, "photo.jpg"));
            phone.Send("menu action_attach_recording");
            var screen = phone.Send("tap btnStopRecording");
            // The file, the image and the recording, together with the document's existing
            // attachment, make four rows; the picked image is listed under a camera-style name.
            Assert.Contains("ListView lvAttachments (4 rows)", screen);
            Assert.Contains("lblName@1 \"invoice.txt\"", screen);
            Assert.Contains("lblName@2 \"eWF_Camera_1.jpg\"", screen);
            Assert.Contains("lblName@3 \"eWF_Recording_", screen);
            // Long-pressing removes an attachment: first the recording at row 3, then the existing
            // quote.txt at row 0.
            Assert.DoesNotContain("eWF_Recording_", phone.Send("long lvAttachments 3"));
            Assert.DoesNotContain("quote.txt", phone.Send("long lvAttachments 0"));
            Assert.Contains(Status("The transaction PR000121 was routed to Alice Ford."), Route(phone, "Invoice and photo added.", "Approve"));
            phone.Send("button neutral");

            SignInAs(phone, "aford");
            Open(phone, 0);
            screen = phone.Send("page pager 2");
            // Only the two remaining new attachments reach the next user.
            Assert.Contains("ListView lvAttachments (2 rows)\n        [0]\n          TextView lblName \"invoice.txt\"", screen);
            Assert.Contains("lblName@1 \"eWF_Camera_1.jpg\"", screen);
            var stored = server.Store.Routings.Single(r => r.RoutingID == 5001).Attachments;
            // The server keeps the file's bytes base64-encoded in Attachment, so decoding must
            // give back the original text.
            Assert.Equal("Invoice 42\n", Encoding.UTF8.GetString(Convert.FromBase64String((string)stored[0].Attachment)));
        }

        [Fact]
        public async Task AFileAttachedUnderReviewOpensFromItsDataAndKeepsTheHourItWasAttached()
        {
            await using var server = await ServerHost.StartAsync();
            var (offset, environment) = Afternoon();
            using var phone = new Phone(environment: environment);
            var file = Path.Combine(phone.DataDir, "invoice.txt");
            File.WriteAllText(file, "Invoice 42\n");
            phone.SignIn(server.ApiUrl, "msmith");
            Open(phone, 0);
            // The hour is captured before and after attaching in case the clock crosses an hour in
            // between. It is in the phone's zone, so the stored date must use local time rather
            // than UTC.
            var hours = new[] { DateTime.UtcNow.AddHours(offset).ToString("yyyy/MM/dd HH"), null };
            phone.Run("page pager 2", "menu action_attach_file", "pick " + file);
            hours[1] = DateTime.UtcNow.AddHours(offset).ToString("yyyy/MM/dd HH");

            var screen = phone.Send("item lvAttachments 1");

            // Opening the attachment must produce a VIEW intent whose file contains the attached
            // text.
            var intent = Regex.Match(screen, @"\* intent for another app: android.intent.action.VIEW data=\S+ type=text/plain file=(.+)\n");
            Assert.True(intent.Success, screen);
            Assert.Equal("Invoice 42\n", File.ReadAllText(intent.Groups[1].Value));
            Route(phone, "Invoice added.", "Approve");
            var attached = server.Store.Routings.Single(r => r.RoutingID == 5001).Attachments.Single(a => a.FileName == "invoice.txt");
            // The first 13 characters of AttachedDate are its yyyy/MM/dd HH part.
            Assert.Contains(attached.AttachedDate.Substring(0, 13), hours);
        }
    }
}
