/*
 * Manages files in the device's external storage. ValidateFolders creates a fixed set of
 * subfolders under one base folder. readFile and Copy move file bytes through Java IO streams, and
 * OpenFile hands a file to another app for viewing. OpenFile depends on fileExt to turn the file
 * path into an extension and then a MIME type, and on a FileProvider to expose the file as a
 * content URI. The methods share no state, and each one takes its paths or files as arguments.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.App;
using Android.Webkit;
using Android.Content;
using AndroidX.Core.Content;

using Java.Net;
using Java.IO;
using Java.Lang;

using WFCoreLib;
using WFCoreLib.DataModels.Generic;

using WFAndroidMobile;
using WFAndroidMobile.Helpers;
using Android.Widget;

namespace WFAndroidMobile.Helpers
{
    public static class GlobalFileHelper
    {
        /// <summary>
        /// Base folder for the constants below. Each one starts and ends with "/", so it can be
        /// appended straight to the storage root string, as ValidateFolders does.
        /// </summary>
        public const string folderValsaBex = "/ValsaBex/";

        public const string FolderProfiles = folderValsaBex + "Profiles/";
        public const string FolderAttachments = folderValsaBex + "Attachments/";
        public const string FolderLogs = folderValsaBex + "Logs/";
        public const string FolderData = folderValsaBex + "DataFiles/";

        /// <summary>
        /// Creates each of the four app folders if it is missing. Mkdirs also creates any missing
        /// parent, so the base folder does not need a separate step.
        /// </summary>
        static public void ValidateFolders()
        {
            // If ExternalStorageDirectory is null, SDCard is null. C# concatenation treats null as
            // empty, so the paths below then become just the relative constants, such as
            // "/ValsaBex/Profiles/".
            string SDCard = Android.OS.Environment.ExternalStorageDirectory?.ToString();

            Java.IO.File folder = new Java.IO.File(SDCard + FolderProfiles);
            if (!folder.Exists())
                folder.Mkdirs();

            folder = new Java.IO.File(SDCard + FolderAttachments);
            if (!folder.Exists())
                folder.Mkdirs();

            folder = new Java.IO.File(SDCard + FolderLogs);
            if (!folder.Exists())
                folder.Mkdirs();

            folder = new Java.IO.File(SDCard + FolderData);
            if (!folder.Exists())
                folder.Mkdirs();

        }

        /// <summary>
        /// Opens the file in whatever app handles its type. It first tries a direct view intent,
        /// then an app chooser, and finally shows a toast if neither can start.
        /// </summary>
        public static void OpenFile(Context context, Java.IO.File file)
        {
            MimeTypeMap myMime = MimeTypeMap.Singleton;
            Intent newIntent = new Intent(Intent.ActionView);

            // Marks the file readable on disk before its URI is handed to another app.
            file.SetReadable(true);

            // FileProvider.GetUriForFile throws IllegalArgumentException if the file lies outside
            // the paths configured for that provider authority. The application context is used
            // rather than the caller's context.
            Android.Net.Uri uri = FileProvider.GetUriForFile(context.ApplicationContext, 
                                    "eWorkflow.x2013.R2.fileprovider", file);

            newIntent.SetFlags(ActivityFlags.NewTask);

            newIntent.SetFlags(ActivityFlags.GrantReadUriPermission);

            newIntent.SetAction(Intent.ActionView);
            
            // fileExt returns the extension with its dot, and Substring(1) drops the dot. For
            // example, "/x/report.PDF" gives ".pdf", then "pdf", then the MIME type for pdf. A
            // path with no dot makes fileExt return null, and the ?. operator passes null on.
            string mimeType = myMime.GetMimeTypeFromExtension(fileExt(file.ToString())?.Substring(1));
            newIntent.SetDataAndType(uri, mimeType);
            newIntent.AddFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);

            try
            {
                context.StartActivity(newIntent);
            }
            catch (ActivityNotFoundException)
            {
                try
                {
                    // Reached only when no app claims the view intent directly. The chooser wraps
                    // the same intent, so the data, type and flags carry over.
                    Intent chooserIntent = Intent.CreateChooser(newIntent, "Default app not found, please select app?");
                    context.StartActivity(chooserIntent);
                }
                catch (ActivityNotFoundException ex)
                {
                    Android.Widget.Toast.MakeText(context, "Default app not found: " + ex.Message, Android.Widget.ToastLength.Long).Show();
                }
            }
        }

        /// <summary>
        /// Extracts a lowercase extension, keeping the leading dot, from a path or URL. Input with
        /// no dot gives null, including the empty string. A null input throws.
        /// </summary>
        public static string fileExt(string url)
        {
            if (url.IndexOf("?") > -1)
            {
                // Drops any query part first, so a "?x=1" after the name cannot be mistaken for
                // part of the extension.
                url = url.Substring(0, url.IndexOf("?"));
            }
            if (url.LastIndexOf(".") == -1)
            {
                return null;
            }
            else
            {
                var ext = url.Substring(url.LastIndexOf("."));
                if (ext.IndexOf("%") > -1)
                {
                    // Cuts at a percent-encoded character, so ".pdf%20x" becomes ".pdf".
                    ext = ext.Substring(0, ext.IndexOf("%"));
                }
                if (ext.IndexOf("/") > -1)
                {
                    ext = ext.Substring(0, ext.IndexOf("/"));
                }
                return ext.ToLower();
            }
        }

        /// <summary>
        /// Copies src to dst in 1 KB chunks. dst is created, or truncated if it already exists.
        /// </summary>
        public static void Copy(Java.IO.File src, Java.IO.File dst)
        {
            Java.IO.InputStream inputStream = new Java.IO.FileInputStream(src);
            Java.IO.OutputStream outputStream = new Java.IO.FileOutputStream(dst);
            // Transfer bytes from in to out
            byte[] buf = new byte[1024];
            int len;
            // Java's Read returns -1 at end of stream, so the loop stops there.
            while ((len = inputStream.Read(buf)) > 0)
            {
                outputStream.Write(buf, 0, len);
            }
            inputStream.Close();
            outputStream.Close();
        }

        /// <summary>
        /// Reads a file from external storage
        /// </summary>
        /// <param name="file">file</param>
        /// <returns>file bytes</returns>
        public static byte[] readFile(string file)
        {
            // Convenience overload that wraps the path in a Java.IO.File and delegates to the
            // overload below.
            return readFile(new Java.IO.File(file));
        }

        /// <summary>
        /// Reads a file from external storage
        /// </summary>
        /// <param name="file">file</param>
        /// <returns></returns>
        public static byte[] readFile(Java.IO.File file)
        {
            // Opening in "r" mode throws FileNotFoundException if the file is missing. The finally
            // block closes the handle on every path after it opens.
            Java.IO.RandomAccessFile f = new Java.IO.RandomAccessFile(file, "r");
            try
            {
                long longlength = f.Length();
                // The cast drops the high bits when the length exceeds int.MaxValue. For a
                // 3,000,000,000-byte file, the cast gives a negative number that differs from
                // longlength, so the check below throws.
                int length = (int)longlength;
                if (length != longlength)
                    throw new Java.IO.IOException("File size >= 2 GB");
                byte[] data = new byte[length];
                // ReadFully fills the whole array or throws, for example if the file shrinks after
                // its length is read.
                f.ReadFully(data);
                return data;
            }
            finally
            {
                f.Close();
            }
        }

    }
}
