using Android.Content;
using Android.Webkit;

namespace WFAndroidMobile.Helpers
{
    /// <summary>
    /// File helpers of the attachment screens: where a picked file's copy goes and what kind of
    /// content an address holds.
    /// </summary>
    public static class IOUtil
    {
        /// <summary>
        /// A content:// address is read through the content resolver, not as a file path.
        /// </summary>
        public static bool IsMediaStore(string uri)
        {
            return uri.StartsWith("content://");
        }

        /// <summary>
        /// The full path of a picked file's copy in the attachments folder, which exists on return.
        /// </summary>
        public static string StoreLocation(string fileName)
        {
            Java.IO.File folder = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + GlobalFileHelper.FolderAttachments);
            folder.Mkdirs();
            return new Java.IO.File(folder, fileName).AbsolutePath;
        }

        /// <summary>
        /// The extension of the content's MIME type, or "" when the type is unknown.
        /// </summary>
        public static string GetExtensionFromUri(Context context, Android.Net.Uri uri)
        {
            return MimeTypeMap.Singleton.GetExtensionFromMimeType(context.ContentResolver.GetType(uri)) ?? "";
        }
    }
}
