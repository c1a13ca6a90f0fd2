// The stand-in's own machinery, which Android itself provides on a phone: the main (UI) thread with
// its looper, the system's record of running activities, the app's resources read from the XML files
// copied beside the program, and the device's storage folder. The Device program drives it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace AndroidStandIn
{
    /// <summary>
    /// The UI thread's message queue and SynchronizationContext (Android's main looper). Events,
    /// lifecycle calls and the continuations of the app's async methods run here, one at a time.
    /// It counts the async void methods in progress so a caller can run until the app is idle.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        internal static readonly Looper Main = new Looper();
        static readonly Queue<Action> Queue = new Queue<Action>();
        static int _outstanding;
        static int _httpInFlight;
        static long _lastPost = Stopwatch.GetTimestamp();
        /// <summary>When the UI queue last got an item, and when the last HTTP response came in.</summary>
        static long _lastQueued, _lastResponse;
        static Thread _thread;

        /// <summary>Makes the calling thread the UI thread.</summary>
        internal static void Prepare()
        {
            _thread = Thread.CurrentThread;
            SetSynchronizationContext(Main);
            DiagnosticListener.AllListeners.Subscribe(new HttpWatch());
        }

        internal static void Post(Action action)
        {
            lock (Queue)
            {
                Queue.Enqueue(action);
                _lastPost = _lastQueued = Stopwatch.GetTimestamp();
                Monitor.PulseAll(Queue);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == _thread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(() => { try { d(state); } finally { done.Set(); } });
            done.Wait();
        }

        public override void OperationStarted() => Interlocked.Increment(ref _outstanding);
        public override void OperationCompleted() => Interlocked.Decrement(ref _outstanding);
        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs what is queued now and what those items queue in turn.</summary>
        public static bool RunPending()
        {
            bool ran = false;
            while (true)
            {
                Action next;
                lock (Queue)
                {
                    if (Queue.Count == 0) return ran;
                    next = Queue.Dequeue();
                }
                ran = true;
                try { next(); }
                catch (Exception e) { Platform.Crash(e); }
            }
        }

        /// <summary>Waits up to the given time for something to be queued.</summary>
        public static void WaitForWork(int milliseconds)
        {
            lock (Queue)
                if (Queue.Count == 0) Monitor.Wait(Queue, milliseconds);
        }

        /// <summary>
        /// Runs the queue until no async operation is outstanding. An operation that waits on no
        /// HTTP request and has queued nothing for a moment (a timer, or a picker waiting for the
        /// user) counts as idle. Gives up after the cap and returns false.
        /// </summary>
        public static bool RunUntilIdle(TimeSpan cap)
        {
            var until = DateTime.UtcNow + cap;
            Interlocked.Exchange(ref _lastPost, Stopwatch.GetTimestamp());
            while (true)
            {
                // Time the UI thread spends running queued work is not quiet time.
                if (RunPending()) Interlocked.Exchange(ref _lastPost, Stopwatch.GetTimestamp());
                if (Volatile.Read(ref _outstanding) <= 0) return true;
                long quietMs = (Stopwatch.GetTimestamp() - Interlocked.Read(ref _lastPost)) * 1000 / Stopwatch.Frequency;
                // A response is handled once its continuation is queued; on a busy machine reading
                // its body can take longer than the quiet time, so that wait is longer.
                bool handled = Interlocked.Read(ref _lastQueued) >= Interlocked.Read(ref _lastResponse) || quietMs > 3000;
                if (Volatile.Read(ref _httpInFlight) <= 0 && quietMs > 300 && handled) return true;
                if (DateTime.UtcNow > until) return false;
                WaitForWork(50);
            }
        }

        /// <summary>Counts the HTTP requests in flight, from the events HttpClient publishes.</summary>
        sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref _httpInFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref _httpInFlight);
                    _lastResponse = Stopwatch.GetTimestamp();
                }
                _lastPost = Stopwatch.GetTimestamp();
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }

    /// <summary>What a request to the device's user (a file picker or the camera) waits for.</summary>
    public sealed class PendingPick
    {
        public string Title;
        internal Action<string> Complete;
    }

    /// <summary>
    /// The phone's system side: the app's package and resources, the device's data folder, the
    /// task of running activities, and what the device shows beside the app (notices, toasts,
    /// a pending file pick).
    /// </summary>
    public static class Platform
    {
        public static string DataDir { get; private set; }
        public static bool Tablet { get; private set; }
        public static Assembly App { get; private set; }
        public static PendingPick Pick;
        internal static readonly List<Activity> Activities = new List<Activity>();
        internal static readonly List<string> Notices = new List<string>();
        internal static Application Application;
        internal static string ExternalStorage => Path.Combine(DataDir, "sdcard");
        static HashSet<string> _granted;

        public static Activity Top => Activities.Count == 0 ? null : Activities[Activities.Count - 1];

        /// <summary>
        /// Boots the phone on the calling thread (it becomes the UI thread) and queues the start of
        /// the app's launcher activity, the class whose [Activity] says MainLauncher = true.
        /// </summary>
        public static void Start(Assembly app, string dataDir, bool tablet)
        {
            App = app;
            DataDir = Path.GetFullPath(dataDir);
            Tablet = tablet;
            Directory.CreateDirectory(DataDir);
            Directory.CreateDirectory(ExternalStorage);
            // .NET's isolated storage, which the core library uses, lives under the XDG data folder.
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataDir);
            Looper.Prepare();
            Res.Load(app);
            Application = new Application();
            var launcher = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Launch(new Intent(Application, launcher), null, -1, null);
        }

        /// <summary>Starts an activity from outside the app, as a tapped notification would.</summary>
        public static void StartFromOutside(string activityName, IDictionary<string, string> extras)
        {
            var type = App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.Name == activityName)
                ?? throw new ArgumentException("no activity " + activityName);
            var intent = new Intent(Application, type);
            foreach (var e in extras) intent.Extras[e.Key] = e.Value;
            intent.AddFlags(ActivityFlags.NewTask);
            Launch(intent, null, -1, null);
        }

        internal static void Notice(string text) => Notices.Add(text);

        /// <summary>The activity a context belongs to (through theme wrappers), else the top one.</summary>
        internal static Activity ActivityOf(Context context)
        {
            while (!(context is Activity) && context is ContextWrapper w && w.BaseContext != null) context = w.BaseContext;
            return context as Activity ?? Top;
        }

        internal static void Crash(Exception e)
        {
            var inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
            Notice("FATAL EXCEPTION " + inner.GetType().Name + ": " + inner.Message + System.Environment.NewLine + inner.StackTrace);
        }

        /// <summary>A file of the device's data folder, created on first use.</summary>
        internal static string DataFile(params string[] parts)
        {
            var path = Path.Combine(new[] { DataDir }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return path;
        }

        /// <summary>The device grants every permission asked for and remembers it.</summary>
        internal static void Grant(IEnumerable<string> permissions)
        {
            var granted = GrantedPermissions();
            foreach (var p in permissions)
                if (granted.Add(p)) Notice("permission granted: " + p);
            File.WriteAllLines(DataFile("permissions"), granted.OrderBy(p => p));
        }

        internal static bool IsGranted(string permission) => GrantedPermissions().Contains(permission);

        static HashSet<string> GrantedPermissions()
        {
            if (_granted == null)
            {
                var file = DataFile("permissions");
                _granted = new HashSet<string>(File.Exists(file) ? File.ReadAllLines(file) : new string[0]);
            }
            return _granted;
        }

        /// <summary>Android's id of this device: made once, kept in the data folder.</summary>
        internal static string AndroidId
        {
            get
            {
                var file = DataFile("android_id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file).Trim();
            }
        }

        /// <summary>Asks the device's user for a file; the answer (null when cancelled) goes to done.</summary>
        internal static void AskForFile(string title, Action<string> done)
        {
            Pick = new PendingPick { Title = title, Complete = path => { Pick = null; done(path); } };
        }

        /// <summary>Queues an activity start (Android starts it after the current event).</summary>
        internal static void Launch(Intent intent, Activity caller, int requestCode, AndroidX.Fragment.App.Fragment fragment)
        {
            Looper.Post(() => DoLaunch(intent, caller, requestCode, fragment));
        }

        static void DoLaunch(Intent intent, Activity caller, int requestCode, AndroidX.Fragment.App.Fragment fragment)
        {
            var type = intent.Component;
            if ((intent.Flags & ActivityFlags.ClearTop) != 0)
            {
                int at = Activities.FindIndex(a => a.GetType() == type);
                if (at >= 0)
                    for (int i = Activities.Count - 1; i >= at; i--) Destroy(Activities[i]);
            }
            var previous = Top;
            previous?.PerformPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Attach(intent, caller, requestCode, fragment);
            Activities.Add(activity);
            activity.PerformCreate();
            activity.PerformResume();
            if (previous != null && Activities.Contains(previous))
            {
                if (previous.NoHistory) previous.Finish();
                previous.PerformStop();
            }
        }

        /// <summary>Removes a finished activity; the one below it resumes after queued starts.</summary>
        internal static void DoFinish(Activity activity)
        {
            if (!Activities.Contains(activity)) return;
            activity.PerformPause();
            Activities.Remove(activity);
            activity.DeliverResultToCaller();
            activity.PerformStop();
            activity.PerformDestroy();
            Looper.Post(() => Top?.PerformResume());
        }

        static void Destroy(Activity activity)
        {
            activity.Finishing = true;
            activity.PerformPause();
            Activities.Remove(activity);
            activity.PerformStop();
            activity.PerformDestroy();
        }

        static readonly HashSet<Android.Views.View> DirtyViews = new HashSet<Android.Views.View>();

        /// <summary>
        /// Asks for a layout pass, in which lists ask their adapters for rows and pagers create
        /// their pages (Android does it after the current event).
        /// </summary>
        internal static void RequestLayout(Android.Views.View view)
        {
            if (DirtyViews.Count == 0) Looper.Post(LayoutPass);
            DirtyViews.Add(view);
        }

        static void LayoutPass()
        {
            while (DirtyViews.Count > 0)
            {
                var view = DirtyViews.First();
                DirtyViews.Remove(view);
                view.Layout();
            }
        }
    }

    /// <summary>
    /// The app's resources: the generated Resource class (names to ids, read by reflection) and the
    /// XML files under Resources/ beside the program (layout, layout-large, menu, values, xml).
    /// </summary>
    internal static class Res
    {
        static readonly Dictionary<string, Dictionary<string, int>> Ids = new Dictionary<string, Dictionary<string, int>>();
        static readonly Dictionary<string, Dictionary<int, string>> Names = new Dictionary<string, Dictionary<int, string>>();
        static readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        static readonly Dictionary<string, string[]> Arrays = new Dictionary<string, string[]>();
        static int _nextId = 0x7f990000;
        internal static string Dir;

        internal static void Load(Assembly app)
        {
            Dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var resource = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Id") != null);
            if (resource != null)
                foreach (var kind in resource.GetNestedTypes())
                    foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                        if (f.FieldType == typeof(int)) Register(kind.Name, f.Name, (int)f.GetValue(null));
            var values = Path.Combine(Dir, "values");
            if (!Directory.Exists(values)) return;
            foreach (var file in Directory.GetFiles(values, "*.xml"))
                foreach (var e in XDocument.Load(file).Root.Elements())
                {
                    string name = (string)e.Attribute("name");
                    if (name == null) continue;
                    if (e.Name.LocalName.EndsWith("-array"))
                        Arrays[name] = e.Elements("item").Select(i => Unescape(i.Value)).ToArray();
                    else
                        Values[e.Name.LocalName + "/" + name] = Unescape(e.Value);
                }
        }

        static void Register(string kind, string name, int id)
        {
            if (!Ids.TryGetValue(kind, out var ids)) { Ids[kind] = ids = new Dictionary<string, int>(); Names[kind] = new Dictionary<int, string>(); }
            ids[name] = id;
            Names[kind].TryAdd(id, name);
        }

        static string Unescape(string s) =>
            s.Replace("\\n", "\n").Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\\\", "\\");

        /// <summary>The name of a resource id (kind as in Resource: Id, Layout, String...), or null.</summary>
        internal static string Name(string kind, int id) =>
            Names.TryGetValue(kind, out var names) && names.TryGetValue(id, out var n) ? n : null;

        /// <summary>The id of a named resource; an id name the Resource class lacks gets a new id.</summary>
        internal static int Id(string kind, string name)
        {
            if (Ids.TryGetValue(kind, out var ids) && ids.TryGetValue(name, out var id)) return id;
            if (kind != "Id") throw new InvalidOperationException("no resource " + kind + "." + name);
            Register(kind, name, ++_nextId);
            return _nextId;
        }

        internal static string Value(string type, int id)
        {
            string kind = char.ToUpperInvariant(type[0]) + type.Substring(1);
            string name = Name(kind, id) ?? throw new InvalidOperationException("no " + type + " resource 0x" + id.ToString("x"));
            return Values.TryGetValue(type + "/" + name, out var v) ? v : throw new InvalidOperationException("no " + type + " " + name + " in values");
        }

        /// <summary>An attribute value: "@string/x" (or @color, @bool...) is looked up, anything else is literal.</summary>
        internal static string Text(string value)
        {
            if (value == null || !value.StartsWith("@") || !value.Contains('/')) return value;
            var parts = value.Substring(1).Split('/');
            return Values.TryGetValue(parts[0] + "/" + parts[1], out var v) ? v : value;
        }

        internal static string[] Array(string reference) =>
            reference != null && Arrays.TryGetValue(reference.Substring(reference.IndexOf('/') + 1), out var a) ? a : new string[0];

        /// <summary>The XML file of a resource: Resources/{folder}/{name}.xml, layout-large first on a tablet.</summary>
        internal static XElement Xml(string folder, string kind, int id)
        {
            string name = Name(kind, id) ?? throw new InvalidOperationException("no " + kind + " resource 0x" + id.ToString("x"));
            foreach (var dir in Tablet(folder))
            {
                var path = Path.Combine(Dir, dir);
                if (!Directory.Exists(path)) continue;
                var file = Directory.GetFiles(path, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
                if (file != null) return XDocument.Load(file).Root;
            }
            throw new InvalidOperationException("no file Resources/" + folder + "/" + name + ".xml");
        }

        static IEnumerable<string> Tablet(string folder) =>
            Platform.Tablet ? new[] { folder + "-large", folder } : new[] { folder };

        internal static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        internal static string Attr(XElement e, string name) => (string)e.Attribute(AndroidNs + name);

        /// <summary>The id of an android:id value ("@+id/x", "@id/x").</summary>
        internal static int ViewId(string value) => Id("Id", value.Substring(value.IndexOf('/') + 1));

        /// <summary>A style's name as written in styles.xml ("Theme.X.Y" for Resource.Style.Theme_X_Y).</summary>
        internal static string StyleName(int id)
        {
            var name = Name("Style", id);
            if (name == null) return null;
            return Values.Keys.Where(k => k.StartsWith("style/")).Select(k => k.Substring(6))
                .FirstOrDefault(k => k.Replace('.', '_') == name) ?? name;
        }

        /// <summary>The manifest copied beside the program.</summary>
        internal static XElement Manifest()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
            return File.Exists(path) ? XDocument.Load(path).Root : null;
        }
    }
}
