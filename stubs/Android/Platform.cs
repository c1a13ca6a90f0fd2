// Stand-in for the smaller Android namespaces the app uses: Android (framework ids), OS, Net,
// Graphics, Media, Provider, Preferences, Runtime, Text, Util, Webkit, Database.
// Storage is the device's data folder; pictures keep their encoded bytes and nothing is drawn;
// the microphone records empty files and the speaker plays instantly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidStandIn;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
        }
    }

    /// <summary>The framework's own resource ids.</summary>
    public sealed class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
        }

        public static class Attribute
        {
            public const int TextAppearanceLarge = 16842816;
            public const int TextAppearanceMedium = 16842817;
            public const int TextAppearanceSmall = 16842818;
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public int GetInt(string key, int defaultValue) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public string GetString(string key) => _values.TryGetValue(key, out var v) ? v as string : null;
        public void PutString(string key, string value) => _values[key] = value;
    }

    public enum BuildVersionCodes { Kitkat = 19 }

    public static class Build
    {
        public static string Device => Platform.Tablet ? "standin_tablet" : "standin_phone";

        public static class VERSION
        {
            /// <summary>
            /// Fixed at API level 29 in this stub, whatever the host; Android reports the device's
            /// own release.
            /// </summary>
            public static string Sdk => "29";
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)29;
        }
    }

    /// <summary>External storage is the "sdcard" folder in the device's data folder.</summary>
    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Platform.ExternalStorage);
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(Platform.ExternalStorage, type));
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);
        public abstract string Scheme { get; }
        public abstract string Path { get; }
        public abstract string Authority { get; }
    }

    internal sealed class StringUri : Uri
    {
        readonly string _text;
        readonly System.Uri _uri;

        public StringUri(string text)
        {
            _text = text;
            // A string that is not an absolute URI leaves Scheme, Path and Authority null here;
            // Android's Uri.Parse still gives a path for a relative string.
            System.Uri.TryCreate(text, UriKind.Absolute, out _uri);
        }

        public override string Scheme => _uri?.Scheme;
        public override string Path => _uri == null ? null : System.Uri.UnescapeDataString(_uri.AbsolutePath);
        public override string Authority => _uri?.Authority;
        public override string ToString() => _text;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        internal readonly uint Argb;
        internal readonly string Name; // the colour resource it was read from, if any
        internal Color(uint argb, string name = null) { Argb = argb; Name = name; }
        public static Color Black => new Color(0xff000000);
        public static Color White => new Color(0xffffffff);

        internal static Color Parse(string value)
        {
            var hex = value.TrimStart('#');
            if (hex.Length == 6) hex = "ff" + hex;
            return new Color(Convert.ToUInt32(hex, 16));
        }
    }

    /// <summary>A picture, kept as its encoded bytes.</summary>
    public class Bitmap : Java.Lang.Object
    {
        internal readonly byte[] Bytes;
        internal Bitmap(byte[] bytes) { Bytes = bytes; }

        /// <summary>
        /// Format and quality are ignored, and the bitmap's original encoded bytes are written.
        /// Android encodes the pixels in the requested format.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(Bytes, 0, Bytes.Length);
            return true;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Png { get; } = new CompressFormat();
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        static readonly byte[][] Signatures =
        {
            new byte[] { 0x89, 0x50, 0x4e, 0x47 }, new byte[] { 0xff, 0xd8, 0xff }, new byte[] { 0x47, 0x49, 0x46, 0x38 },
            new byte[] { 0x42, 0x4d }, new byte[] { 0x52, 0x49, 0x46, 0x46 }
        };

        /// <summary>A bitmap for image data (PNG, JPEG, GIF, BMP, WebP), null for anything else.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = data.Skip(offset).Take(length).ToArray();
            // Nothing is decoded here. Data is kept as is when its first bytes match an entry of
            // Signatures and it runs longer than that entry, so broken image data after those
            // bytes still gives a bitmap, where Android's decoder returns null.
            return Signatures.Any(s => bytes.Length > s.Length && bytes.Take(s.Length).SequenceEqual(s)) ? new Bitmap(bytes) : null;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        internal string Name;
        internal Drawable() { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }
        internal BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }
}

namespace Android.Media
{
    public enum AudioSource { Mic = 1 }
    public enum OutputFormat { ThreeGpp = 1 }
    public enum AudioEncoder { AmrNb = 1 }

    /// <summary>The device's microphone: recording writes an empty audio file.</summary>
    public class MediaRecorder : Java.Lang.Object
    {
        string _file;
        public void SetAudioSource(AudioSource source) { }
        public void SetOutputFormat(OutputFormat format) { }
        public void SetAudioEncoder(AudioEncoder encoder) { }
        public void SetOutputFile(string path) { _file = path; }
        public void Prepare() { }

        public void Start()
        {
            File.WriteAllBytes(_file, new byte[0]);
            Platform.Notice("microphone: recording to " + _file);
        }

        public void Stop() => Platform.Notice("microphone: stopped");
        public void Reset() { _file = null; }
        public void Release() { }
    }

    /// <summary>The device's speaker: playing completes at once.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        string _source;
        public event EventHandler Completion;
        public void SetDataSource(string path) { _source = path; }
        public void Prepare() { }

        public void Start()
        {
            Platform.Notice("speaker: playing " + _source);
            Looper.Post(() => Completion?.Invoke(this, EventArgs.Empty));
        }

        public void Reset() { _source = null; }
        public void Release() { }
    }
}

namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
        public class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// The resolver is ignored and every other name gives null; Android reads the named
            /// setting from the device.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => name switch
            {
                AndroidId => Platform.AndroidId,
                "bluetooth_name" => Android.OS.Build.Device,
                _ => null
            };
        }
    }

    public class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";

        public class Images { public class Media { public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/images/media"); } }
        public class Video { public class Media { public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/video/media"); } }
        public class Audio { public class Media { public static Android.Net.Uri ExternalContentUri => Android.Net.Uri.Parse("content://media/external/audio/media"); } }

        public class MediaColumns
        {
            public const string DisplayName = "_display_name";
        }
    }

    public class DocumentsContract : Java.Lang.Object
    {
        public static bool IsDocumentUri(Context context, Android.Net.Uri uri) =>
            uri?.Scheme == "content" && uri.Path?.StartsWith("/document/") == true;

        public static string GetDocumentId(Android.Net.Uri uri) => uri.Path.Substring("/document/".Length);
    }
}

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        internal static string PackageName =>
            (string)Res.Manifest()?.Attribute("package") ?? Platform.App.GetName().Name;

        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            SharedPreferences.Get(PackageName + "_preferences");
    }

    /// <summary>
    /// Shows the preferences of a Resources/xml screen, each as a view named by its key: an
    /// EditText (EditTextPreference), a CheckBox (CheckBoxPreference) or a Button that opens a
    /// choice dialog (ListPreference). Changes are saved at once; a default value is saved when the
    /// key has none, as Android does.
    /// </summary>
    public class PreferenceActivity : Activity
    {
        public void AddPreferencesFromResource(int preferencesResId)
        {
            var list = new LinearLayout(this) { Orientation = Orientation.Vertical };
            Window.AddView(list);
            Add(list, Res.Xml("xml", "Xml", preferencesResId), (SharedPreferences)PreferenceManager.GetDefaultSharedPreferences(this));
        }

        void Add(ViewGroup list, XElement screen, SharedPreferences prefs)
        {
            foreach (var e in screen.Elements())
            {
                string key = Res.Attr(e, "key"), title = Res.Text(Res.Attr(e, "title")), def = Res.Text(Res.Attr(e, "defaultValue"));
                switch (e.Name.LocalName)
                {
                    case "PreferenceCategory":
                    case "PreferenceScreen":
                        list.AddView(new TextView(this) { Text = title });
                        Add(list, e, prefs);
                        break;
                    case "EditTextPreference":
                        if (!prefs.Contains(key) && def != null) prefs.Edit().PutString(key, def).Commit();
                        var edit = new EditText(this) { Name = key, Hint = title, Text = prefs.GetString(key, "") };
                        edit.TextChanged += (s, a) => prefs.Edit().PutString(key, edit.Text).Commit();
                        list.AddView(edit);
                        break;
                    case "CheckBoxPreference":
                        if (!prefs.Contains(key) && def != null) prefs.Edit().PutBoolean(key, def == "true").Commit();
                        var box = new CheckBox(this) { Name = key, Text = title, Checked = prefs.GetBoolean(key, false) };
                        box.CheckedChange += (s, a) => prefs.Edit().PutBoolean(key, box.Checked).Commit();
                        list.AddView(box);
                        break;
                    case "ListPreference":
                        if (!prefs.Contains(key) && def != null) prefs.Edit().PutString(key, def).Commit();
                        list.AddView(ListButton(key, title, Res.Array(Res.Attr(e, "entries")), Res.Array(Res.Attr(e, "entryValues")), prefs));
                        break;
                    default:
                        // Only the element names above are known here; Android also inflates other
                        // preference classes, such as switch preferences, where this stub throws.
                        throw new InvalidOperationException("no preference <" + e.Name.LocalName + ">");
                }
            }
        }

        Button ListButton(string key, string title, string[] entries, string[] values, SharedPreferences prefs)
        {
            var button = new Button(this) { Name = key };
            void Show()
            {
                var value = prefs.GetString(key, null);
                int i = Array.IndexOf(values, value);
                button.Text = title + ": " + (i >= 0 ? entries[i] : value);
            }
            Show();
            button.Click += (s, a) =>
            {
                var dialog = new AlertDialog(this) { Title = title, Items = entries };
                dialog.Buttons[AlertDialog.ButtonNegative] = ("Cancel", null);
                dialog.ItemClick = (d, c) => { prefs.Edit().PutString(key, values[c.Which]).Commit(); Show(); };
                ((Dialog)dialog).Show();
            };
            return button;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public enum JniHandleOwnership { DoNotTransfer = 0 }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0, ClassNumber = 2, DatetimeVariationDate = 16, NumberFlagDecimal = 8192,
        TextFlagAutoComplete = 65536, TextFlagMultiLine = 131072
    }

    public class TextChangedEventArgs : EventArgs
    {
        internal TextChangedEventArgs() { }
    }
}

namespace Android.Text.Format
{
    public class DateFormat : Java.Lang.Object
    {
        /// <summary>
        /// Always true in this stub; Android answers from the user's clock setting.
        /// </summary>
        public static bool Is24HourFormat(Context context) => true;
    }

    public class Time : Java.Lang.Object
    {
        public int Year, Month, MonthDay, Hour, Minute;

        public void SetToNow()
        {
            var now = DateTime.Now;
            Year = now.Year; Month = now.Month - 1; MonthDay = now.Day; Hour = now.Hour; Minute = now.Minute;
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet { }

    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        /// <summary>
        /// Only these extensions are known here; Android's map covers many more types.
        /// </summary>
        static readonly Dictionary<string, string> Types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf", ["txt"] = "text/plain", ["html"] = "text/html", ["xml"] = "text/xml",
            ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif", ["bmp"] = "image/bmp",
            ["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["zip"] = "application/zip", ["3gp"] = "video/3gpp", ["mp4"] = "video/mp4", ["mp3"] = "audio/mpeg"
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && Types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;

        /// <summary>The usual extension of a MIME type, or null.</summary>
        public string GetExtensionFromMimeType(string mimeType) =>
            Types.Where(t => t.Value == mimeType).Select(t => t.Key).FirstOrDefault();
    }
}

namespace Android.Database
{
    public interface ICursor
    {
        bool MoveToFirst();
        int GetColumnIndexOrThrow(string columnName);
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>A one-row result of the content resolver.</summary>
    internal sealed class Cursor : Java.Lang.Object, ICursor
    {
        readonly List<KeyValuePair<string, string>> _row;
        public Cursor(Dictionary<string, string> row) { _row = row.ToList(); }
        public bool MoveToFirst() => true;

        public int GetColumnIndexOrThrow(string columnName)
        {
            int i = _row.FindIndex(c => c.Key == columnName);
            return i >= 0 ? i : throw new ArgumentException("column '" + columnName + "' does not exist");
        }

        public string GetString(int columnIndex) => _row[columnIndex].Value;
        public void Close() { }
    }
}

namespace Android.Hardware
{
    // Imported by the app, nothing of it used; the type only makes the namespace exist.
    internal static class NamespaceMarker { }
}

namespace Android.Telephony
{
    // Imported by the app, nothing of it used; the type only makes the namespace exist.
    internal static class NamespaceMarker { }
}
