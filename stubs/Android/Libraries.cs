// Stand-ins for the outside libraries the app names: Xamarin.Essentials, Plugin.Media,
// Plugin.CurrentActivity, Plugin.Permissions and PushSharp.Client. Pickers and the camera are the
// device's: they ask its user for a file (the device's "pick PATH").
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidStandIn;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    /// <summary>Values kept in a preferences file of their own, as the library does.</summary>
    public static class Preferences
    {
        static ISharedPreferences Store => SharedPreferences.Get(Android.Preferences.PreferenceManager.PackageName + ".xamarinessentials");
        public static int Get(string key, int defaultValue) => Store.GetInt(key, defaultValue);
        public static void Set(string key, int value) => Store.Edit().PutInt(key, value).Commit();
    }

    public class PickOptions { }

    public class FileResult
    {
        public FileResult(string fullPath) { FullPath = fullPath; }
        public string FullPath { get; }
        public string FileName => Path.GetFileName(FullPath);
    }

    public static class FilePicker
    {
        /// <summary>The file the device's user picks, or null when the pick is cancelled.</summary>
        public static Task<FileResult> PickAsync(PickOptions options = null)
        {
            var result = new TaskCompletionSource<FileResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            AndroidStandIn.Platform.AskForFile("file picker", path => result.SetResult(path == null ? null : new FileResult(path)));
            return result.Task;
        }
    }

    public class ReadOnlyFile
    {
        internal readonly string FullPath;
        /// <summary>A file to hand to another app; like the library, it takes no null path.</summary>
        public ReadOnlyFile(string fullPath) { FullPath = fullPath ?? throw new ArgumentNullException(nameof(fullPath)); }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        /// <summary>Hands the file to another app: the device shows it.</summary>
        public static Task OpenAsync(OpenFileRequest request)
        {
            AndroidStandIn.Platform.Notice("open file in another app: " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Medium }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class MediaFile
    {
        internal MediaFile(string path) { Path = path; }
        public string Path { get; }
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new Camera();

        /// <summary>The device's camera: the picture is the file its user picks, saved under Pictures/Directory/Name.</summary>
        sealed class Camera : IMedia
        {
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var result = new TaskCompletionSource<MediaFile>(TaskCreationOptions.RunContinuationsAsynchronously);
                AndroidStandIn.Platform.AskForFile("camera", path =>
                {
                    if (path == null) { result.SetResult(null); return; }
                    var target = System.IO.Path.Combine(Platform.ExternalStorage, "Pictures", options.Directory ?? "", options.Name ?? System.IO.Path.GetFileName(path));
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                    File.Copy(path, target, true);
                    result.SetResult(new MediaFile(target));
                });
                return result.Task;
            }
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        void Init(Android.App.Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Tracker();

        sealed class Tracker : ICurrentActivity
        {
            internal Android.App.Activity Activity;
            public void Init(Android.App.Activity activity, Bundle bundle) { Activity = activity; }
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}

namespace PushSharp.Client
{
    /// <summary>
    /// Push registration: the device's push service issues a registration id for the sender ids,
    /// kept in a preferences file until the app unregisters.
    /// </summary>
    public static class PushClient
    {
        static ISharedPreferences Store => SharedPreferences.Get("pushsharp");

        public static void Register(Context context, params string[] senderIds)
        {
            var id = Guid.NewGuid().ToString("N");
            Store.Edit().PutString("registrationId", id).PutString("senderIds", string.Join(",", senderIds)).Commit();
            AndroidStandIn.Platform.Notice("push: registered for " + string.Join(",", senderIds) + " as " + id);
        }

        public static string GetRegistrationId(Context context) => Store.GetString("registrationId", "");

        public static void UnRegister(Context context) => Store.Edit().PutString("registrationId", null).Commit();
    }
}
