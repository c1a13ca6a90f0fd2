/*
 * Checks the phone's start with no server: the screen the launcher reaches and the theme it
 * stores, the error for signing in with no address, and that a separately started popup screen
 * opens. Expected dialog text is read from the app's strings.xml beside the test binaries, so the
 * checks follow that resource rather than fixed wording.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace WFMobile.Tests
{
    /// <summary>The app's start on the stand-in phone: splash, sign-in screen and its own checks.</summary>
    public class StartTests
    {
        /// <summary>
        /// Single throws if strings.xml has no string of that name or has it more than once.
        /// </summary>
        static string AppString(string name) =>
            XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources", "values", "strings.xml"))
                .Root.Elements("string").Single(e => (string)e.Attribute("name") == name).Value;

        [Fact]
        public void StartingTheLauncherReachesTheLoginFormAndStoresTheDefaultTheme()
        {
            using var phone = new Phone();

            Assert.StartsWith("[LoginActivity]", phone.Screen.Split('\n').First(l => l.StartsWith("[")));
            foreach (var view in new[] { "EditText txtUser", "EditText txtPass", "CheckBox chkRmbr [ ]", "Button btnLogin", "Button btnDemo", "Button btnMulti" })
                Assert.Contains(view, phone.Screen);
            // The default theme must be on screen and also written as the Theme string in the one
            // preferences file.
            Assert.Contains("theme=Theme.ValsaBex.Holo.Green", phone.Screen);
            var prefs = XDocument.Load(Directory.GetFiles(Path.Combine(phone.DataDir, "shared_prefs"), "*_preferences.xml").Single());
            Assert.Equal("Theme.ValsaBex.Holo.Green", prefs.Root.Elements("string").Single(e => (string)e.Attribute("name") == "Theme").Value);
        }

        [Fact]
        public void SigningInWithNoServerAddressShowsTheSignInErrorUntilOk()
        {
            using var phone = new Phone();

            // With no server address set, Login shows the error dialog titled by the error string.
            var screen = phone.Send("tap btnLogin");
            Assert.Contains("-- dialog \"" + AppString("error") + "\"", screen);
            Assert.Contains(AppString("errorLoginNothingReturned"), screen);

            // The neutral button dismisses the dialog and leaves the form in place.
            screen = phone.Send("button neutral");
            Assert.DoesNotContain("-- dialog", screen);
            Assert.Contains("Button btnLogin", screen);
        }

        [Fact]
        public void TheDetailEntryPopupStartsWithItsHeadingAndButtonAndTheButtonOpensThePopup()
        {
            using var phone = new Phone();

            var screen = phone.Send("start DetailEntryPopup");
            // The screen must not report FATAL and must list the heading then the button,
            // two-space indented.
            Assert.DoesNotContain("FATAL", screen);
            Assert.Contains("[DetailEntryPopup]", screen);
            Assert.Contains("  TextView \"Blah!!!\"\n  Button \"Click Me\"\n", screen);

            Assert.Contains("-- popup --", phone.Send("tap Button"));
        }
    }
}
