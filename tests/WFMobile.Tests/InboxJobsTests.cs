/*
 * End-to-end tests of the home screen, inbox, process list and document pager. Each test starts
 * its own server with a freshly seeded store and drives a `Phone` with text commands such as tap,
 * item, group, page, menu and back. Each command returns a text dump of the screen, and the test
 * asserts on substrings of it. `Activity` reads the heading line of a dump. `using` disposes both
 * the phone and the server at the end of each test, so no state carries between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

using static WFMobile.Tests.Phone;

namespace WFMobile.Tests
{
    /// <summary>Issue 7: home, inbox and document review on the stand-in phone against the server stand-in.</summary>
    public class InboxJobsTests
    {

        /// <summary>
        /// Signs in, opens the inbox, picks the first process and taps the first document's actions
        /// button. The phone it returns is left on the document pager.
        /// </summary>
        static Phone OpenFirstDocument(string apiUrl, string user) =>
            Phone.SignedIn(apiUrl, user, false, "tap btnInboxLbl", "item lvInbox 0", "tap btnActions");

        [Fact]
        public async Task HomeGreetsTheUserWithPictureAndInboxCount()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone();

            var screen = phone.SignIn(server.ApiUrl, "msmith");

            Assert.StartsWith("[MainActivity]", Activity(screen));
            Assert.Contains("TextView lblGreeting \"Hello Mary\"", screen);
            Assert.Contains("ImageButton btnProfileIcon (picture, ", screen);
            // The seed gives this user three documents: counts 1 + 0 + 1 for the first process and
            // 0 + 0 + 1 for the second.
            Assert.Contains("TextView lblInboxCount \"3\"", screen);
        }

        [Fact]
        public async Task InboxListsEachProcessWithItsCounts()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith");

            var screen = phone.Send("tap btnInboxLbl");

            Assert.StartsWith("[InboxActivity] \"Inbox\"", Activity(screen));
            Assert.Contains("ListView lvInbox (2 rows)", screen);
            // The dump indents child views, and an @n suffix marks the nth repeat of the same id,
            // here the second list row.
            Assert.Contains("lblProcessName \"Purchase Requisition\"\n        TextView lblHighCount \"1\"\n        TextView lblMeduimCount \"0\"\n        TextView lblLowCount \"1\"", screen);
            Assert.Contains("lblProcessName@1 \"Leave Request\"\n        TextView lblHighCount@1 \"0\"\n        TextView lblMeduimCount@1 \"0\"\n        TextView lblLowCount@1 \"1\"", screen);
        }

        [Fact]
        public async Task EmptyInboxShowsTheMessageOnHome()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "twilson");

            var screen = phone.Send("tap btnInboxLbl");
            Assert.StartsWith("[MainActivity]", Activity(screen));
            // With an empty inbox the app stays on the home screen. The dialog cannot be
            // cancelled, so only the neutral button closes it.
            Assert.Contains("-- dialog \"Error\" (not cancelable) --\n  There's nothing in your inbox.", screen);

            Assert.DoesNotContain("-- dialog", phone.Send("button neutral"));
        }

        [Fact]
        public async Task ProcessShowsItsDocumentsAndExpandsTheirInfoAndActions()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith", false, "tap btnInboxLbl");

            // The server counts whole days since the document arrived ({today-6} 09:35 in the seed),
            // read between the clock before and after the list is loaded.
            var arrived = DateTime.Today.AddDays(-6).AddHours(9).AddMinutes(35);
            // Whole days are sampled before and after the load so the check holds if the count
            // ticks over meanwhile. For example, before 6 and after 7 accepts either value. Before
            // and after both 6 gives a range of just {6}.
            int before = (int)(DateTime.Now - arrived).TotalDays;
            var screen = phone.Send("item lvInbox 0");
            int after = (int)(DateTime.Now - arrived).TotalDays;
            Assert.StartsWith("[InboxDetailActivity] \"Purchase Requisition (2)\"", Activity(screen));
            Assert.Contains(Enumerable.Range(before, after - before + 1), days => screen.Contains(
                $"ImageView imgUrgency (circle1)\n        Button btnDuration \"{days}\"\n        TextView txtDescription \"Laptops for new hires\"\n        TextView txtDateTime \""));
            Assert.Contains("TextView txtDescription@1 \"Office chairs\"", screen);

            // Expanding group 0 adds its info lines and action buttons under the first document.
            screen = phone.Send("group lvInboxDetail 0");
            foreach (var line in new[] { "txtInfo1Label \"Document No\"", "txtInfo1Value \"PR000121\"", "txtInfo2Value \"John Doe\"", "txtInfo3Value \"2400.00\"",
                                         "(btn_action_approve)", "(btn_action_return)", "(btn_action_save)" })
                Assert.Contains(line, screen);
        }

        [Fact]
        public async Task DocumentShowsHeaderDetailAttachmentsAndHistoryTabs()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = OpenFirstDocument(server.ApiUrl, "msmith");

            Assert.StartsWith("[DocumentActivity] \"PR000121\"", Activity(phone.Screen));
            // Brackets mark the current tab of the four.
            Assert.Contains("page 0 of 4: [Header] | Detail | Attachments | History", phone.Screen);
            Assert.Contains("TextView@4 \"Vendor name\" (text black)\n          TextView@5 \"Acme Supplies\"", phone.Screen);

            var screen = phone.Send("page pager 1");
            Assert.Contains("TextView \"Row #1\"", screen);
            Assert.Contains("txtLabel@4 \"Line total\" (text black)\n          TextView txtText@4 \"2400.00\"", screen);
            // The Detail tab ends with a column total line for the line total field.
            Assert.Contains("\"Line total Total:2400\"", screen);

            Assert.Contains("TextView lblName \"quote.txt\"\n          TextView lblDescription \"Supplier quote\"", phone.Send("page pager 2"));

            screen = phone.Send("page pager 3");
            Assert.Contains("ImageView imgUserPhoto (picture, ", screen);
            Assert.Contains("TextView txtActionedFor \"Two laptops for the new hires.\"\n          TextView txtActionedBy \"Actioned by John Doe ", screen);
        }

        [Fact]
        public async Task AttachmentIsFetchedStoredAndHandedToAViewer()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = OpenFirstDocument(server.ApiUrl, "msmith");
            phone.Send("page pager 2");

            var screen = phone.Send("item lvAttachments 0");

            // Captures the local path the attachment was written to before the view intent was
            // raised. The asserts below require it to be under the phone's data directory and to
            // hold the served content.
            var intent = Regex.Match(screen, @"\* intent for another app: android.intent.action.VIEW data=content://eWorkflow.x2013.R2.fileprovider/\S+ type=text/plain file=(.+)\n");
            Assert.True(intent.Success, screen);
            var file = intent.Groups[1].Value;
            Assert.StartsWith(Path.GetFullPath(phone.DataDir), file);
            Assert.Equal("Supplier quote: 2 x Laptop 14 inch @ 1200.00\n", File.ReadAllText(file));
        }

        [Fact]
        public async Task AnAttachmentNamedWithoutAnExtensionIsHandedToAViewerToo()
        {
            await using var server = await ServerHost.StartAsync();
            // The server's stored file name is changed before the phone fetches the document. The
            // phone therefore only ever sees a name with no extension.
            server.Store.Routings.Single(r => r.RoutingID == 5001).Attachments[0].FileName = "quote";
            using var phone = OpenFirstDocument(server.ApiUrl, "msmith");
            phone.Send("page pager 2");

            var screen = phone.Send("item lvAttachments 0");

            // The content URI and the stored file both end in the bare name, and the view intent
            // is still raised.
            Assert.Matches(@"\* intent for another app: android.intent.action.VIEW data=content://eWorkflow.x2013.R2.fileprovider/\S+/quote .*file=.+/quote\n", screen);
        }

        [Fact]
        public async Task TappingAnApproversPictureDialsTheirPhone()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = OpenFirstDocument(server.ApiUrl, "bjones");
            // This user sees the seeded approval in History as the second entry. That entry's
            // picture is tapped below.
            Assert.Contains("\"Actioned by Mary Smith ", phone.Send("page pager 3"));

            var screen = phone.Send("tap imgUserPhoto@1");

            Assert.Contains("* intent for another app: android.intent.action.DIAL data=tel:+1 555 0102\n", screen);
        }

        [Fact]
        public async Task RefreshOnTheInboxShowsADocumentRoutedFromAnotherPhone()
        {
            await using var server = await ServerHost.StartAsync();
            // The first phone is left on the inbox with a high count of 0 before another phone
            // changes the server.
            using var phone = Phone.SignedIn(server.ApiUrl, "aford", false, "tap btnInboxLbl");
            Assert.Contains("lblHighCount \"0\"", phone.Screen);
            // A second phone approves the first document, which routes it to the first phone's
            // user. The `using` block disposes that phone before the refresh.
            using (var other = OpenFirstDocument(server.ApiUrl, "msmith"))
                Assert.Contains("was routed to Alice Ford.", other.Run("page pager 3", "type txtComment Fine", "menu Approve"));

            // Only the refresh re-reads the server: the high count becomes 1 and the medium count
            // 1.
            var screen = phone.Send("menu mnu_refresh");

            Assert.StartsWith("[InboxActivity]", Activity(screen));
            Assert.Contains("lblProcessName \"Purchase Requisition\"\n        TextView lblHighCount \"1\"\n        TextView lblMeduimCount \"1\"", screen);
        }

        [Fact]
        public async Task RefreshRestartsInboxProcessAndDocumentScreens()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith", false, "tap btnInboxLbl", "item lvInbox 0");
            // After Back from a process, the inbox's current-process marker is invisible.
            Assert.Contains("ImageView imgCurrentProcess (invisible)", phone.Send("back"));

            // The restarted inbox marks the process chosen last; Back leaves it for Home.
            Assert.Contains("ImageView imgCurrentProcess\n", phone.Send("menu mnu_refresh"));
            Assert.StartsWith("[MainActivity]", Activity(phone.Send("back")));

            phone.Send("tap btnInboxLbl");
            phone.Send("item lvInbox 0");
            // Expanding a document adds one child row, giving 3 rows for the 2 documents.
            Assert.Contains("(3 rows)", phone.Send("group lvInboxDetail 0"));
            // The process refresh collapses the list back to its 2 document rows.
            var screen = phone.Send("menu refreshMenu");
            Assert.StartsWith("[InboxDetailActivity] \"Purchase Requisition (2)\"", Activity(screen));
            Assert.Contains("ExpandableListView lvInboxDetail (2 rows)", screen);

            phone.Send("tap btnActions");
            phone.Send("page pager 3");
            // The document refresh returns the pager to its first tab. The two Backs after it
            // prove the Back stack below it is unchanged.
            screen = phone.Send("menu mnu_refresh");
            Assert.StartsWith("[DocumentActivity] \"PR000121\"", Activity(screen));
            Assert.Contains("page 0 of 4: [Header]", screen);
            Assert.StartsWith("[InboxDetailActivity]", Activity(phone.Send("back")));
            Assert.StartsWith("[InboxActivity]", Activity(phone.Send("back")));
        }
    }
}
