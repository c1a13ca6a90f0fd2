/*
 * Runs the two-pane screens on a phone started with --tablet and signed in through Phone.SignedIn,
 * each test against a fresh server. Assertions match the screen's indented view tree, so a pane
 * name followed by a newline and a deeper line checks that the list or pager sits inside that
 * pane. The routing tests end by signing in as the receiving user via
 * DocumentActionJobsTests.SignInAs and opening that user's inbox, so each job is checked where it
 * lands.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

using static WFMobile.Tests.Phone;

namespace WFMobile.Tests
{
    /// <summary>
    /// Issue 12: the two-pane screens on the stand-in phone started as a tablet (layout-large, wide
    /// display) against the server stand-in; each job is checked where it ends.
    /// </summary>
    public class TabletJobsTests
    {
        /// <summary>
        /// Formats today plus offset days as yyyy/MM/dd with the invariant culture, matching the
        /// seed's dates that are set relative to today.
        /// </summary>
        static string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);

        [Fact]
        public async Task HomeOpensTheInboxAndTheNewListInTheRightPane()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith", tablet: true);

            // On a tablet the inbox list opens in home's right pane instead of a new screen, so
            // the activity stays MainActivity.
            var screen = phone.Send("tap btnInboxLbl");
            Assert.StartsWith("[MainActivity]", Activity(screen));
            Assert.Contains("RelativeLayout layoutRight\n    ListView lvInbox (2 rows)", screen);
            // Picking a row then opens InboxActivity with the process documents in its own
            // fragment.
            screen = phone.Send("item lvInbox 0");
            Assert.StartsWith("[InboxActivity]", Activity(screen));
            Assert.Contains("RelativeLayout processdocs_fragment\n    ExpandableListView lvInboxDetail (2 rows)", screen);

            Assert.StartsWith("[MainActivity]", Activity(phone.Send("back")));
            // The new-transaction list likewise opens in home's right pane.
            screen = phone.Send("tap btnNewLbl");
            Assert.Contains("RelativeLayout layoutRight\n    ExpandableListView lvTransactions (2 rows)", screen);
            phone.Send("group lvTransactions 0");
            screen = phone.Send("tap btnRoleArrow");
            // The role arrow opens the form pager beside the list, with field #806 shown filled
            // and disabled.
            Assert.StartsWith("[TransactionNewSelectActivity]", Activity(screen));
            Assert.Contains("RelativeLayout trx_new_detail_frag\n    ViewPager pager page 0 of 4: [Form] | Detail | Attachments | Comments", screen);
            Assert.Contains("EditText #806 \"Mary Smith\" (disabled)", screen);
        }

        [Fact]
        public async Task InboxShowsTheChosenProcessDocumentsBesideTheListWithTheBackStack()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith", tablet: true);
            phone.Send("tap btnInboxLbl");
            // The first inbox row shows its purchase documents beside the list.
            Assert.Contains("txtDescription@1 \"Office chairs\"", phone.Send("item lvInbox 0"));

            // Picking the second row replaces them with that row's single leave document; the
            // title carries the count in parentheses.
            var screen = phone.Send("item lvInbox 1");

            Assert.StartsWith("[InboxActivity] \"Leave Request (1)\"", Activity(screen));
            Assert.Contains("RelativeLayout processdocs_fragment\n    ExpandableListView lvInboxDetail (1 rows)", screen);
            // The seed's description is "Leave {today+20} - {today+24}".
            Assert.Contains($"txtDescription \"Leave {Day(20)} - {Day(24)}\"", screen);
            // Back restores the previous pick with its title and two rows before a further back
            // leaves for home, so each pick went on the back stack.
            screen = phone.Send("back");
            Assert.StartsWith("[InboxActivity] \"Purchase Requisition (2)\"", Activity(screen));
            Assert.Contains("ExpandableListView lvInboxDetail (2 rows)", screen);
            Assert.Contains("txtDescription@1 \"Office chairs\"", screen);
            Assert.StartsWith("[MainActivity]", Activity(phone.Send("back")));
        }

        [Fact]
        public async Task InboxDetailRoutesTheDocumentInTheSplitPane()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "msmith", tablet: true);
            phone.Send("tap btnInboxLbl");
            phone.Send("item lvInbox 0");
            phone.Send("item lvInbox 1");
            // Actions opens the document with a four-page pager in the split pane.
            var screen = phone.Send("tap btnActions");
            Assert.StartsWith("[InboxDetailActivity] \"LV000010\"", Activity(screen));
            Assert.Contains("RelativeLayout pnlSplitPane\n    ViewPager pager page 0 of 4: [Header]", screen);
            // Approving without a comment is refused with a dialog that cannot be cancelled.
            Assert.Contains("-- dialog \"An error occurred\" (not cancelable) --\n  Comments must be supplied on approval.", phone.Send("menu Approve"));
            phone.Send("button neutral");

            // Home, then the first inbox row, to route the purchase document instead.
            phone.Send("menu home");
            phone.Send("tap btnInboxLbl");
            phone.Send("item lvInbox 0");
            phone.Send("tap btnActions");
            Assert.StartsWith("[InboxDetailActivity] \"PR000122\"", Activity(phone.Send("tap btnActions@1")));
            // The comment is typed on pager page 3 before Ad hoc lists the users to route to.
            phone.Send("page pager 3");
            phone.Send("type txtComment Bob, please check the chairs.");
            Assert.Contains("choose 1: Bob Jones\n", phone.Send("menu Ad hoc"));
            // Choosing index 1 routes to that user; the dialog names the transaction and the
            // recipient.
            screen = phone.Send("choose 1");
            Assert.Contains("-- dialog \"Route document\" (not cancelable) --\n  The transaction PR000122 was routed to Bob Jones.", screen);
            Assert.StartsWith("[MainActivity]", Activity(phone.Send("button neutral")));

            // Signing in as the recipient shows the routed document in their inbox.
            DocumentActionJobsTests.SignInAs(phone, "bjones");
            phone.Send("tap btnInboxLbl");
            Assert.Contains("TextView txtDescription \"Office chairs\"", phone.Send("item lvInbox 0"));
        }

        [Fact]
        public async Task NewTransactionBesideTheRoleListIsSubmittedToTheNextUser()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe", tablet: true);
            phone.Send("tap btnNewLbl");
            phone.Send("group lvTransactions 0");
            Assert.Contains("txtFormCardViewLabel \"Requisition\"", phone.Send("tap btnRoleArrow"));

            // Group 1 is the leave request, whose pager has three pages and no Detail page.
            phone.Send("group lvTransactions 1");
            var screen = phone.Send("tap btnRoleArrow");
            Assert.StartsWith("[TransactionNewSelectActivity] \"Leave Request\"", Activity(screen));
            Assert.Contains("RelativeLayout trx_new_detail_frag\n    ViewPager pager page 0 of 3: [Form] | Attachments | Comments", screen);
            // The date command fills the field tapped as #822; #823 and #824 are the remaining
            // form fields.
            phone.Send("tap #822");
            phone.Send("date 2031 3 9");
            phone.Send("type #823 3");
            phone.Send("type #824 Family visit");
            phone.Send("page pager 2");
            phone.Send("type txtCreateComment Visiting family");
            // Submitting reports the new transaction's number and the user it was routed to.
            Assert.Contains("-- dialog \"Notice\" (not cancelable) --\n  The transaction LV000011 was routed to Mary Smith.", phone.Send("menu Submit"));
            Assert.StartsWith("[MainActivity]", Activity(phone.Send("button neutral")));

            DocumentActionJobsTests.SignInAs(phone, "msmith");
            phone.Send("tap btnInboxLbl");
            // The submitted date shows at the end of the description in the next user's inbox, in
            // the yyyy/MM/dd form.
            Assert.Contains(" - 2031/03/09\"", phone.Send("item lvInbox 1"));
        }

        [Fact]
        public async Task ANewTransactionPickedAfterBackReplacesTheDetailBesideTheRoleList()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe", tablet: true);
            phone.Send("tap btnNewLbl");
            phone.Send("group lvTransactions 0");
            phone.Send("tap btnRoleArrow");
            phone.Send("group lvTransactions 1");
            phone.Send("tap btnRoleArrow");
            // Back after opening two transactions returns to the role list.
            phone.Send("back");

            phone.Send("group lvTransactions 0");
            // Picking the first group again must replace the detail pane: the purchase pager shows
            // and no second pager sits beside it.
            var screen = phone.Send("tap btnRoleArrow");
            Assert.StartsWith("[TransactionNewSelectActivity] \"Purchase Requisition\"", Activity(screen));
            Assert.Contains("RelativeLayout trx_new_detail_frag\n    ViewPager pager page 0 of 4: [Form] | Detail | Attachments | Comments", screen);
            Assert.DoesNotContain("ViewPager pager@1", screen);
        }
    }
}
