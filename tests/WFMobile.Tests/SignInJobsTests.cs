/*
 * Covers the ways a user signs in on the subprocess phone: the typed form, a remembered user on
 * restart, the demo list, the multi-installation list and a push-notification start, plus the
 * theme and push id settings. Each test starts its own server. SignIns reads back from the
 * server's store the credentials each sign-in sent, which is how several tests check what the
 * phone transmitted. The demo and theme tests give the phone proxy variables pointing at the
 * server.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using Xunit;

using static WFMobile.Tests.Phone;

namespace WFMobile.Tests
{
    /// <summary>The sign-in jobs (issue 6) on the stand-in phone against the server stand-in.</summary>
    public class SignInJobsTests
    {
        static Dictionary<string, string> Proxy(ServerHost server) =>
            new Dictionary<string, string> { ["http_proxy"] = server.BaseAddress, ["no_proxy"] = "127.0.0.1,localhost" };

        /// <summary>
        /// Returns the credentials of every session whose user name matches, in the order the
        /// store's Sessions values give them; the theme test indexes them as first and second
        /// sign-in.
        /// </summary>
        static List<brivoNorUserCredentials> SignIns(ServerHost server, string user) =>
            server.Store.Sessions.Values.Where(s => s.Login.username == user).Select(s => s.Login).ToList();

        /// <summary>Settings → multi-install address → back → Refresh (the address takes effect on the new sign-in screen).</summary>
        static void SetMultiInstallAddress(Phone phone, ServerHost server)
        {
            phone.Send("menu Settings");
            phone.Send("type MultiInstallUrl " + server.ApiUrl);
            phone.Send("back");
            phone.Send("menu Refresh");
        }

        [Fact]
        public async Task SignInToTheConfiguredServerOpensHomeAfterTheServersErrorForAWrongPassword()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone();

            var screen = phone.SignIn(server.ApiUrl, "msmith", "wrong");
            // A wrong password shows the server's message in a dialog that cannot be cancelled, so
            // it must be dismissed with its neutral button.
            Assert.Contains("-- dialog \"Error\" (not cancelable) --\n  Invalid user name or password.", screen);

            phone.Send("button neutral");
            // The user name typed earlier stays in the form; only the password is retyped.
            phone.Send("type txtPass password");
            screen = phone.Send("tap btnLogin");
            Assert.StartsWith("[MainActivity]", Activity(screen));
            Assert.Contains("TextView lblGreeting \"Hello Mary\"", screen);
        }

        [Fact]
        public async Task ARememberedUserIsSignedInByItselfOnTheNextStart()
        {
            await using var server = await ServerHost.StartAsync();
            // The data folder is chosen here rather than by Phone, so both phones share it and the
            // finally deletes it.
            var data = Path.Combine(Path.GetTempPath(), "phone-" + System.Guid.NewGuid().ToString("N"));
            try
            {
                using (var phone = new Phone(data))
                    Assert.StartsWith("[MainActivity]", Activity(phone.SignIn(server.ApiUrl, "msmith", remember: true)));

                using var again = new Phone(data);
                // The second phone's first screen is already home, so the remembered credentials
                // signed in by themselves at start.
                Assert.StartsWith("[MainActivity]", Activity(again.Screen));
                Assert.Contains("Hello Mary", again.Screen);
                // Two sessions for the user on the server: one from the typed sign-in and one from
                // the automatic one.
                Assert.Equal(2, SignIns(server, "msmith").Count);
                // Back from home returns to the sign-in form, which still holds the remembered
                // user and a checked box.
                var form = again.Send("back");
                Assert.StartsWith("[LoginActivity]", Activity(form));
                Assert.Contains("EditText txtUser \"msmith\"", form);
                Assert.Contains("CheckBox chkRmbr [x]", form);
            }
            finally { Directory.Delete(data, true); }
        }

        [Fact]
        public async Task ASignInWithoutRememberLeavesNoPasswordInThePreferences()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone();

            Assert.StartsWith("[MainActivity]", Activity(phone.SignIn(server.ApiUrl, "msmith")));
            // Single fails if shared_prefs holds no *_preferences.xml file or more than one.
            var prefs = File.ReadAllText(Directory.GetFiles(Path.Combine(phone.DataDir, "shared_prefs"), "*_preferences.xml").Single());
            Assert.Contains("<string name=\"LoginUser\">msmith</string>", prefs);
            // Searching for the element text rather than a key name catches the password stored
            // under any key.
            Assert.DoesNotContain(">password<", prefs);
        }

        [Fact]
        public async Task ADemoServerPickedFromTheDemoListSignsInWithItsUser()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone(environment: Proxy(server));

            // The server sends its list in seed order (Zulu, Alpha, Mike); the dialog shows it by name.
            var screen = phone.Send("tap btnDemo");
            Assert.Contains("-- dialog \"Select Demo Server:\" --\n  choose 0: Alpha server (msmith)\n  choose 1: Mike server (aford)\n  choose 2: Zulu server (jdoe)\n", screen);

            // Index 2 is the last entry after sorting, whose user differs from the first, so the
            // greeting shows the pick was honoured.
            screen = phone.Send("choose 2");
            Assert.StartsWith("[MainActivity]", Activity(screen));
            Assert.Contains("Hello John", screen);
        }

        [Fact]
        public async Task MultiListsTheInstallationsAndSignsInToThePickedOneButDoesNothingWithAnEmptyField()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone();
            // Multi needs its own address in Settings; the Refresh inside the helper reopens the
            // sign-in screen so the address is used.
            SetMultiInstallAddress(phone, server);

            phone.Send("type txtUser jdoe");
            // With a user but no password, Multi opens nothing.
            Assert.DoesNotContain("-- ", phone.Send("tap btnMulti"));
            // type with no text empties the user field; with only a password Multi again opens
            // nothing.
            phone.Send("type txtUser");
            phone.Send("type txtPass password");
            Assert.DoesNotContain("-- ", phone.Send("tap btnMulti"));

            phone.Send("type txtUser jdoe");
            // With both fields filled Multi lists the installations from the configured address.
            Assert.Contains("choose 0: Head office\n  choose 1: Branch office", phone.Send("tap btnMulti"));
            var screen = phone.Send("choose 1");
            Assert.StartsWith("[MainActivity]", Activity(screen));
            Assert.Contains("Hello John", screen);
            // Choosing index 1 sends installation ID 2 with the credentials, and Single shows it
            // was this user's only sign-in.
            Assert.Equal(2, SignIns(server, "jdoe").Single().MultiInstallationID);
        }

        [Fact]
        public async Task APushNotificationsStartSignsTheRememberedUserInToItsInstallation()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone();
            SetMultiInstallAddress(phone, server);
            phone.Send("type txtUser jdoe");
            phone.Send("type txtPass password");
            phone.Send("check chkRmbr");
            // Signing in through Multi to installation 0 with remember checked stores the user for
            // later starts.
            phone.Send("tap btnMulti");
            phone.Send("choose 0");
            // Sign-ins are counted now so only those after the push start are examined below.
            int before = SignIns(server, "jdoe").Count;

            // The sign-in screen started with a multiInstallID extra names installation 2, not the
            // one chosen before.
            var screen = phone.Send("start LoginActivity multiInstallID=2");

            Assert.StartsWith("[MainActivity]", Activity(screen));
            Assert.Contains("Hello John", screen);
            // At least one new sign-in must carry installation ID 2, so the extra overrode the
            // stored choice.
            Assert.Contains(SignIns(server, "jdoe").Skip(before), l => l.MultiInstallationID == 2);
        }

        [Fact]
        public async Task TheChosenThemeAppliesOnEachScreensNextStartAndTheRegisteredPushIdIsSentUnlessAlertsAreOff()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = new Phone(environment: Proxy(server));
            phone.Send("menu Settings");
            phone.Send("tap Theme");
            // Choosing entry 0 does not restyle running screens: Settings and, after back, the old
            // sign-in screen keep the theme they started with, and only the sign-in screen
            // reopened by Refresh shows the chosen one.
            Assert.Equal("[PreferencesActivity] \"Settings\" theme=Theme.ValsaBex.Holo.Green", Activity(phone.Send("choose 0")));
            Assert.Equal("[LoginActivity] \"Workflow\" theme=Theme.ValsaBex.Holo.Green", Activity(phone.Send("back")));
            Assert.Equal("[LoginActivity] \"Workflow\" theme=Theme.ValsaBex.Holo", Activity(phone.Send("menu Refresh")));
            await Task.Delay(11000); // the sign-in screen registers for push 10 s after it starts

            // Each sign-in screen started registers; the sign-in sends the id registered last.
            var registered = Regex.Matches(phone.Send("tap btnDemo"), @"\* push: registered for (\w+) as (\w+)").Last();
            // The two groups captured above become the expected device id and push address of this
            // first demo sign-in.
            Assert.Equal("[MainActivity] \"Workflow\" theme=Theme.ValsaBex.Holo", Activity(phone.Send("choose 0")));
            Assert.Equal("[AlertPreferencesActivity] \"Alerts\" theme=Theme.ValsaBex.Holo", Activity(phone.Send("tap btnAlertsLbl")));
            // Checking the box turns push alerts off; two backs return to the sign-in screen for a
            // second demo sign-in.
            Assert.Contains("CheckBox enablePushNotifications [ ]", phone.Send("check enablePushNotifications"));
            phone.Send("back");
            phone.Send("back");
            phone.Send("tap btnDemo");
            Assert.StartsWith("[MainActivity]", Activity(phone.Send("choose 0")));

            var signIns = SignIns(server, "msmith");
            // The first sign-in sent the registered pair; the second, made with alerts off, sent
            // an empty push address.
            Assert.Equal(2, signIns.Count);
            Assert.Equal((registered.Groups[1].Value, registered.Groups[2].Value), (signIns[0].deviceid, signIns[0].pushUrl));
            Assert.Equal("", signIns[1].pushUrl);
        }
    }
}
