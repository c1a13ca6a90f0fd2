/*
 * Drives the subprocess phone through the profile screen and the sign-out menus, each test against
 * its own in-process server from ServerHost.StartAsync. The profile test edits fields and picks an
 * image file on one phone, then signs in on a second phone with a fresh data folder, so what it
 * sees must come back from the server. The unreachable-save test stops the server once the profile
 * is reached, so only the save meets it stopped. The sign-out test walks one phone through seven
 * screens, signing out and back in on each.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

using static WFMobile.Tests.Phone;

namespace WFMobile.Tests
{
    /// <summary>
    /// Profile and sign-out on the stand-in phone against the server stand-in (issue 11).
    /// </summary>
    public class ProfileAndSignOutTests
    {
        [Fact]
        public async Task EditedProfileFieldsAndAPickedPictureAreSavedAndShownAtTheNextSignIn()
        {
            await using var server = await ServerHost.StartAsync();
            // The picture is written to a uniquely named temp file so the phone's pick command can
            // read it by path; the finally block deletes it even when an assertion fails.
            var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP4z8AARAwQCgAf7gP9i18U1AAAAABJRU5ErkJggg==");
            var file = Path.Combine(Path.GetTempPath(), "profile-" + Guid.NewGuid().ToString("N") + ".png");
            File.WriteAllBytes(file, png);
            // A picture appears on screen as its byte count, so this text identifies the picked
            // file wherever the image is shown.
            var picture = "(picture, " + png.Length + " bytes)";
            try
            {
                using (var phone = new Phone())
                {
                    phone.SignIn(server.ApiUrl, "msmith");
                    var screen = phone.Send("tap btnProfileLbl");
                    Assert.StartsWith("[ProfileActivity]", Activity(screen));
                    foreach (var field in new[] { "lblContactName \"Mary Smith\"", "txtEmail \"msmith@acme.example\"", "txtPhone1 \"+1 555 0102\"", "txtlExtension \"102\"", "txtFax \"+1 555 0199\"", "txtDept \"Sales\"", "txtLocation \"HQ\"", "imgContact (picture" })
                        Assert.Contains(field, screen);
                    // The seeded picture must not match this size, otherwise the later checks
                    // could pass without any upload.
                    Assert.DoesNotContain(picture, screen);
                    phone.Send("type txtPhone1 555-0101");
                    phone.Send("type txtDept Operations");
                    Assert.Contains("file picker", phone.Send("tap imgContact"));
                    Assert.Contains("imgContact " + picture, phone.Send("pick " + file));
                    // No line with "-- " means no dialog or progress overlay is left on screen, so
                    // the save ended without an error shown.
                    Assert.DoesNotContain("-- ", phone.Send("menu mnuSave"));
                }

                // A new Phone gets a new temp data folder, so anything shown after this sign-in
                // had to come from the server.
                using var again = new Phone();
                // The uploaded picture already shows on the home screen's profile button right
                // after sign-in.
                Assert.Contains("btnProfileIcon " + picture, again.SignIn(server.ApiUrl, "msmith"));
                var profile = again.Send("tap btnProfileIcon");
                foreach (var field in new[] { "txtPhone1 \"555-0101\"", "txtDept \"Operations\"", "txtEmail \"msmith@acme.example\"", "imgContact " + picture })
                    Assert.Contains(field, profile);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public async Task SavingTheProfileWhenTheServerCannotBeReachedSaysItWasNotSaved()
        {
            // Declared outside the try so the using below can own the phone after the server is
            // gone.
            Phone phone;
            var server = await ServerHost.StartAsync();
            try
            {
                phone = Phone.SignedIn(server.ApiUrl, "msmith", false, "tap btnProfileLbl", "type txtDept Operations");
            }
            finally
            {
                // The server is stopped right after the phone reaches the edited profile, so only
                // the save below runs with no server.
                await server.DisposeAsync();
            }
            using (phone)
            {
                // The save must show a toast, leave no progress overlay behind and stay on the
                // profile screen.
                var screen = phone.Send("menu mnuSave");
                Assert.Contains("* toast: The profile could not be saved.", screen);
                Assert.DoesNotContain("-- progress", screen);
                Assert.StartsWith("[ProfileActivity]", Activity(screen));
            }
        }

        [Fact]
        public async Task SigningOutFromEachScreensMenuEndsOnTheSignInScreenWithTheStackClearedAndTheRememberedUserForgotten()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone();
            phone.SignIn(server.ApiUrl, "msmith", remember: true);
            // Each entry gives the activity to reach, the commands that reach it from home, and
            // the menu item that signs out there; the item names differ between screens, so each
            // one is exercised.
            var screens = new (string activity, string[] steps, string signOut)[]
            {
                ("InboxActivity", new[] { "tap btnInboxLbl" }, "mnu_logout"),
                ("InboxDetailActivity", new[] { "tap btnInboxLbl", "item lvInbox 0" }, "signOutMenu"),
                ("DocumentActivity", new[] { "tap btnInboxLbl", "item lvInbox 0", "tap btnActions" }, "mnu_logout"),
                ("ProfileActivity", new[] { "tap btnProfileLbl" }, "signOutMenu"),
                ("TimeManagementActivity", new[] { "tap btnTimeManLbl" }, "action_logout"),
                ("TransactionNewSelectActivity", new[] { "tap btnNewLbl" }, "action_logout"),
                ("TransactionNewActivity", new[] { "tap btnNewLbl", "group lvTransactions 1", "tap btnRoleArrow" }, "action_logoff"),
            };
            // Every round starts on the home screen, because the round before ended by signing in
            // again.
            foreach (var (activity, steps, signOut) in screens)
            {
                string screen = null;
                foreach (var step in steps) screen = phone.Send(step);
                Assert.StartsWith("[" + activity + "]", Activity(screen));

                screen = phone.Send("menu " + signOut);
                // Signing out lands on an empty sign-in form with remember unchecked, even though
                // the sign-in asked to be remembered.
                Assert.StartsWith("[LoginActivity]", Activity(screen));
                Assert.Contains("EditText txtUser hint=", screen);
                Assert.Contains("CheckBox chkRmbr [ ]", screen);
                // Back from the sign-in screen closes the app, which shows the sign-out cleared
                // the activity stack beneath it.
                Assert.Equal("[no activity: the app is closed]", Activity(phone.Send("back")));
                // Starting again from the splash stops at the sign-in form, so no remembered user
                // is signed in automatically.
                Assert.StartsWith("[LoginActivity]", Activity(phone.Send("start SplashActivity")));

                phone.Send("type txtUser msmith");
                phone.Send("type txtPass password");
                // Remember is checked again so the next round signs out a remembered user too.
                phone.Send("check chkRmbr");
                Assert.StartsWith("[MainActivity]", Activity(phone.Send("tap btnLogin")));
            }
        }
    }
}
