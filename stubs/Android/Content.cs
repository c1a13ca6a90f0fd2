// Stand-in for Android.Content (contexts, intents, the content resolver, shared preferences kept as
// XML files in the device's data folder), Android.Content.PM and Android.Content.Res.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using AndroidStandIn;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        static ContentResolver _contentResolver;

        public virtual Context ApplicationContext => Platform.Application;
        public Resources Resources => Resources.System;
        public ContentResolver ContentResolver => _contentResolver ??= new ContentResolver();

        /// <summary>
        /// Only the layout inflater name gives a service here, and any other name gives null;
        /// Android returns its other system services by name.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == LayoutInflaterService ? new LayoutInflater(this) : null;

        public virtual void StartActivity(Intent intent)
        {
            if (intent.Component != null) Platform.Launch(intent, null, -1, null);
            else intent.Serve(null, -1, null);
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
        public string GetString(int resId) => Resources.GetString(resId);
        /// <summary>
        /// The theme is ignored in this stub, unlike Android, which sets it as the context's theme.
        /// </summary>
        public virtual void SetTheme(int resid) { }

        /// <summary>Starts an IntentService, which handles the intent after the current event.</summary>
        public void StartService(Intent service)
        {
            // Each call makes a new service instance, and the cast throws unless the component is
            // an IntentService; Android reuses a running service and queues the intent to it.
            var instance = (IntentService)Activator.CreateInstance(service.Component);
            Looper.Post(() => instance.Handle(service));
        }

        /// <summary>An IntentService stops by itself once its intent is handled, so none is left to stop.</summary>
        public bool StopService(Intent service) => false;
    }

    public class ContextWrapper : Context
    {
        internal readonly Context BaseContext;
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        NoAnimation = 0x10000,
        ClearWhenTaskReset = 0x80000,
        NewTask = 0x10000000,
        ClearTop = 0x4000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionView = "android.intent.action.VIEW";
        const string ActionChooser = "android.intent.action.CHOOSER";

        internal string Action;
        internal Type Component;
        internal ActivityFlags Flags;
        internal string MimeType;
        internal Intent Target;
        internal readonly Dictionary<string, string> Extras = new Dictionary<string, string>();
        Android.Net.Uri _data;

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public Android.Net.Uri Data => _data;
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent SetType(string type) { MimeType = type; _data = null; return this; }
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { _data = data; MimeType = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { _data = data; MimeType = type; return this; }

        public short GetShortExtra(string name, short defaultValue) =>
            Extras.TryGetValue(name, out var v) && short.TryParse(v, out var s) ? s : defaultValue;

        /// <summary>
        /// The title is dropped here; Android shows it as the chooser's title.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser) { Target = target };

        Intent Resolved => Action == ActionChooser ? Target : this;

        /// <summary>Whether the device answers this implicit intent (pickers, camera, viewer, dialler).</summary>
        internal bool Served => Resolved.Action != null;

        /// <summary>
        /// An implicit intent is the device's: a file picker or the camera asks the device's user
        /// for a file and returns it as content; any other is shown by the device with its data and
        /// the file a content address points at.
        /// </summary>
        internal void Serve(Activity caller, int requestCode, AndroidX.Fragment.App.Fragment fragment)
        {
            var target = Resolved;
            if (target.Action == ActionGetContent || target.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                string what = target.Action == ActionGetContent ? "file picker (" + (target.MimeType ?? "*/*") + ")" : "camera";
                Platform.AskForFile(what, path =>
                {
                    if (caller == null || requestCode < 0) return;
                    var data = path == null ? null : new Intent().SetData(ContentResolver.Publish(path));
                    Looper.Post(() => caller.DispatchResult(requestCode, path == null ? Result.Canceled : Result.Ok, data, fragment));
                });
                return;
            }
            Platform.Notice("intent for another app: " + target.Action
                + (target._data != null ? " data=" + target._data : "")
                + (target.MimeType != null ? " type=" + target.MimeType : "")
                + (target._data != null && ContentResolver.PathOf(target._data) is string file ? " file=" + file : ""));
            if (caller != null && requestCode >= 0)
                Looper.Post(() => caller.DispatchResult(requestCode, Result.Canceled, null, fragment));
        }
    }

    /// <summary>Serves content:// addresses of files the device published (picked files, FileProvider).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        static readonly Dictionary<string, string> Files = new Dictionary<string, string>();

        internal static Android.Net.Uri Publish(string path) =>
            Publish(path, "content://media/external/file/" + (Files.Count + 1));

        internal static Android.Net.Uri Publish(string path, string uri)
        {
            Files[uri] = Path.GetFullPath(path);
            return Android.Net.Uri.Parse(uri);
        }

        internal static string PathOf(Android.Net.Uri uri)
        {
            if (uri.Scheme == "file") return uri.Path;
            return Files.TryGetValue(uri.ToString(), out var path) ? path : null;
        }

        /// <summary>One row with the file's display name, path and size, or null for an unknown address.</summary>
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = uri == null ? null : PathOf(uri);
            if (path == null) return null;
            // Projection, selection, arguments and sort order are ignored here, and the row always
            // has these three columns; Android's resolver passes them to the provider.
            return new Android.Database.Cursor(new Dictionary<string, string>
            {
                ["_display_name"] = Path.GetFileName(path),
                ["_data"] = path,
                ["_size"] = new FileInfo(path).Length.ToString()
            });
        }

        public Stream OpenInputStream(Android.Net.Uri uri) =>
            File.OpenRead(PathOf(uri) ?? throw new FileNotFoundException("no content at " + uri));

        /// <summary>The MIME type of the content, from its file extension; null if unknown.</summary>
        public string GetType(Android.Net.Uri uri)
        {
            var path = PathOf(uri);
            var ext = Path.GetExtension(path ?? "").TrimStart('.');
            return ext == "" ? null : Android.Webkit.MimeTypeMap.Singleton.GetMimeTypeFromExtension(ext);
        }
    }

    public class ContentUris : Java.Lang.Object
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
    }

    /// <summary>A dialog, as a DialogFragment's OnCancel receives it.</summary>
    public interface IDialogInterface { }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        bool GetBoolean(string key, bool defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        bool Commit();
    }

    /// <summary>Preferences kept in an XML file of the data folder, as Android keeps them.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open = new Dictionary<string, SharedPreferences>();
        readonly string _file;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        SharedPreferences(string file)
        {
            _file = file;
            if (!File.Exists(file)) return;
            // Only string and int elements are read as such here. Any other element is read as a
            // boolean from its value attribute, including the long, float and set entries that
            // Android's files can hold.
            foreach (var e in XDocument.Load(file).Root.Elements())
            {
                string key = (string)e.Attribute("name");
                _values[key] = e.Name.LocalName switch
                {
                    "string" => e.Value,
                    "int" => (int)e.Attribute("value"),
                    _ => (object)(bool)e.Attribute("value")
                };
            }
        }

        internal static SharedPreferences Get(string name)
        {
            if (!Open.TryGetValue(name, out var prefs))
                Open[name] = prefs = new SharedPreferences(Platform.DataFile("shared_prefs", name + ".xml"));
            return prefs;
        }

        internal bool Contains(string key) => _values.ContainsKey(key);

        T Read<T>(string key, T defValue) =>
            _values.TryGetValue(key, out var v) ? (v is T t ? t : throw new InvalidCastException(key + " is not a " + typeof(T).Name)) : defValue;

        public string GetString(string key, string defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            public Editor(SharedPreferences prefs) { _prefs = prefs; }

            public ISharedPreferencesEditor PutString(string key, string value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutInt(string key, int value) { _changes[key] = value; return this; }
            public ISharedPreferencesEditor PutBoolean(string key, bool value) { _changes[key] = value; return this; }

            /// <summary>
            /// Saves the whole file at once and returns true; a failed save throws here, where
            /// Android's commit returns false.
            /// </summary>
            public bool Commit()
            {
                foreach (var c in _changes)
                    if (c.Value == null) _prefs._values.Remove(c.Key); else _prefs._values[c.Key] = c.Value;
                new XDocument(new XElement("map", _prefs._values.Select(v => v.Value switch
                {
                    string s => new XElement("string", new XAttribute("name", v.Key), s),
                    int i => new XElement("int", new XAttribute("name", v.Key), new XAttribute("value", i)),
                    _ => new XElement("boolean", new XAttribute("name", v.Key), new XAttribute("value", (bool)v.Value))
                }))).Save(_prefs._file);
                return true;
            }
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        internal DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    public interface DialogInterface { }

    public class ActivityNotFoundException : Java.Lang.Throwable
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80 }

    [Flags]
    public enum PackageInfoFlags { MatchDefaultOnly = 0x10000 }

    public class ResolveInfo : Java.Lang.Object { }

    public class PackageManager : Java.Lang.Object
    {
        /// <summary>One entry when the device or the app answers the intent, none otherwise.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) =>
            intent.Component != null || intent.Served ? new List<ResolveInfo> { new ResolveInfo() } : new List<ResolveInfo>();
    }
}

namespace Android.Content.Res
{
    [Flags]
    public enum ScreenLayout { LongYes = 0x20 }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public class ColorStateList : Java.Lang.Object
    {
        internal readonly Android.Graphics.Color Color;
        internal ColorStateList(Android.Graphics.Color color) { Color = color; }
    }

    /// <summary>The screen: a phone (1080x1920, portrait) or with --tablet a large one (2560x1600, landscape).</summary>
    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// A fixed value in this stub; Android reports the device's actual screen layout.
        /// </summary>
        public ScreenLayout ScreenLayout => ScreenLayout.LongYes;
        public Orientation Orientation => Platform.Tablet ? Orientation.Landscape : Orientation.Portrait;
    }

    /// <summary>The app's resources, read from the Resource class and the XML files (see Runtime.cs).</summary>
    public class Resources : Java.Lang.Object
    {
        static Resources _system;
        /// <summary>
        /// Here the system resources also hold the app's own strings, colours and drawables, and
        /// every context shares them. On Android, Resources.System holds framework resources only.
        /// </summary>
        public static Resources System => _system ??= new Resources();

        public Android.Util.DisplayMetrics DisplayMetrics => Platform.Tablet
            ? new Android.Util.DisplayMetrics { WidthPixels = 2560, HeightPixels = 1600, Density = 2f }
            : new Android.Util.DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3f };

        public Configuration Configuration => new Configuration();
        public string GetString(int id) => AndroidStandIn.Res.Value("string", id);
        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(Android.Graphics.Color.Parse(AndroidStandIn.Res.Value("color", id)).Argb, AndroidStandIn.Res.Name("Color", id));
        public ColorStateList GetColorStateList(int id) => new ColorStateList(GetColor(id));
        public Android.Graphics.Drawables.Drawable GetDrawable(int id) =>
            new Android.Graphics.Drawables.Drawable { Name = AndroidStandIn.Res.Name("Drawable", id) };
    }
}
