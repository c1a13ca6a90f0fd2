// Stand-in for the phone the app runs on: a console program that boots the Android stand-in, starts
// the app's launcher activity and lets a person (or a test) use it by typed commands, one a line.
// After every command it runs the UI thread until the app is idle and prints the screen, then "> ".
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using AndroidStandIn;

namespace Device
{
    public static class Program
    {
        /// <summary>The console, where the screen goes; what the app itself writes to the console goes to stderr (Android's log).</summary>
        public static TextWriter Screen { get; private set; }

        public static int Main(string[] args)
        {
            Screen = Console.Out;
            Console.SetOut(Console.Error);
            bool tablet = false;
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wfmobile-phone");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--tablet") tablet = true;
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else { Console.Error.WriteLine("usage: Device [--tablet] [--data DIR]"); return 2; }
            }

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true };

            Platform.Start(typeof(WFAndroidMobile.Resource).Assembly, data, tablet);
            reader.Start();
            var phone = new Phone();
            phone.Settle();
            while (true)
            {
                string line;
                while (!lines.TryTake(out line, 50))
                {
                    if (lines.IsCompleted) return 0;
                    Looper.RunPending();
                }
                if (Console.IsInputRedirected) Screen.WriteLine(line);
                line = line.Trim();
                if (line == "quit") return 0;
                if (line.Length == 0 || line.StartsWith("#")) { Screen.Write("> "); Screen.Flush(); continue; }
                try { phone.Execute(line); }
                catch (CommandException e) { Screen.WriteLine("! " + e.Message); }
                catch (Exception e) { Platform.Crash(e); }
                phone.Settle();
            }
        }
    }

    /// <summary>A command the device cannot carry out (unknown view, wrong state...).</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }
}
