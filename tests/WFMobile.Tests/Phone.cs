using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace WFMobile.Tests
{
    /// <summary>
    /// The stand-in phone (stubs/Device) run as a subprocess with a data folder of its own: Send
    /// types a command and returns the screen the phone prints after it.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        readonly Process _process;
        readonly bool _ownData;
        readonly char[] _buffer = new char[4096];

        /// <summary>Starts the phone: on a new temp data folder unless one is given (to start again on it).</summary>
        public Phone(string dataDir = null, bool tablet = false, IDictionary<string, string> environment = null)
        {
            _ownData = dataDir == null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Device.dll"));
            start.ArgumentList.Add("--data");
            start.ArgumentList.Add(DataDir);
            if (tablet) start.ArgumentList.Add("--tablet");
            foreach (var e in environment ?? new Dictionary<string, string>()) start.Environment[e.Key] = e.Value;
            _process = Process.Start(start);
            Screen = ReadScreen();
        }

        public string DataDir { get; }

        /// <summary>The screen printed after the last command (or at the start).</summary>
        public string Screen { get; private set; }

        public string Send(string command)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.Flush();
            var output = ReadScreen();
            // The phone echoes a command it reads from a pipe; the screen follows that line.
            Screen = output.Substring(output.IndexOf('\n') + 1);
            return Screen;
        }

        /// <summary>A phone (a tablet if asked) signed in as the user, then running the commands.</summary>
        public static Phone SignedIn(string apiUrl, string user, bool tablet = false, params string[] commands)
        {
            var phone = new Phone(tablet: tablet);
            phone.SignIn(apiUrl, user);
            phone.Run(commands);
            return phone;
        }

        /// <summary>Sends the commands in turn and returns the screen after the last one.</summary>
        public string Run(params string[] commands)
        {
            foreach (var command in commands) Send(command);
            return Screen;
        }

        /// <summary>The activity line of a screen: [Name] "Title" theme=...</summary>
        public static string Activity(string screen) => screen.Split('\n').First(l => l.StartsWith("["));

        /// <summary>
        /// Signs in the way a user does: the server address in Settings, back, Refresh, user,
        /// password (and "remember"), Login. Returns the screen after Login.
        /// </summary>
        public string SignIn(string apiUrl, string user, string password = "password", bool remember = false)
        {
            Send("menu Settings");
            Send("type PreferencesWFURL " + apiUrl);
            Send("back");
            Send("menu Refresh");
            Send("type txtUser " + user);
            Send("type txtPass " + password);
            if (remember) Send("check chkRmbr");
            return Send("tap btnLogin");
        }

        /// <summary>Reads up to the prompt "> " that ends every screen.</summary>
        string ReadScreen()
        {
            var text = new StringBuilder();
            while (!(text.Length >= 2 && text[text.Length - 2] == '>' && text[text.Length - 1] == ' ' && (text.Length == 2 || text[text.Length - 3] == '\n')))
            {
                var read = _process.StandardOutput.ReadAsync(_buffer, 0, _buffer.Length);
                if (!read.Wait(TimeSpan.FromSeconds(90)) || read.Result == 0)
                    throw new InvalidOperationException("the phone stopped answering; its output so far:\n" + text);
                text.Append(_buffer, 0, read.Result);
            }
            return text.ToString(0, text.Length - 2);
        }

        public void Dispose()
        {
            try
            {
                _process.StandardInput.WriteLine("quit");
                _process.StandardInput.Close();
                if (!_process.WaitForExit(10000)) _process.Kill(true);
            }
            finally
            {
                _process.Dispose();
                if (_ownData && Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
            }
        }
    }
}
