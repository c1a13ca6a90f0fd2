/*
 * Shows routing history rows: each row has the comment with HTML stripped, who actioned it and on
 * what date, and that user's photo from a shared cache keyed by user id. Tapping the photo opens
 * the dialer with the user's phone number when one is known. A separate key set can mark items as
 * downloading, keyed by process id and item id.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

using System;
using System.Collections.ObjectModel;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using WFCoreLib;
using System.Text.RegularExpressions;
using Android.Net;

namespace WFAndroidMobile.Adapters
{
    public class RoutingArrayAdapter : ArrayAdapter<brivoNorRoutingHistory>
    {
        private Context _context;
        private ObservableCollection<brivoNorRoutingHistory> _values;
        /// <summary>
        /// Keys are "processId|id", for example process 7 and item 3 give "7|3"; the value is
        /// always "Downloading".
        /// </summary>
        Dictionary<string, string> DownloadingItems = new Dictionary<string, string>();

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            Context contextThemeWrapper = new ContextThemeWrapper(_context, GlobalThemeHelper.GetThemeId(_context));
            LayoutInflater localInflater = inflater.CloneInContext(contextThemeWrapper);
            // A recycled view is reused, otherwise item_inbox is inflated through an inflater
            // cloned with the app's current theme; that inflater is built on every call, even when
            // the view is reused.
            var view = convertView ?? localInflater.Inflate(Resource.Layout.item_inbox, parent, false);

            TextView txtActionedFor = view.FindViewById<TextView>(Resource.Id.txtActionedFor);
            TextView txtActionedBy = view.FindViewById<TextView>(Resource.Id.txtActionedBy);
            ImageView imgUserPhoto = view.FindViewById<ImageView>(Resource.Id.imgUserPhoto);
 
            brivoNorRoutingHistory routingHistory = _values[position];
            txtActionedFor.Text = StripHTML(routingHistory.Comments);
            // The "d" format is the current culture's short date pattern, so only the date part of
            // RoutedDate is shown.
            txtActionedBy.Text = "Actioned by " + routingHistory.UserFullName + " " + routingHistory.RoutedDate.ToString("d");

            // This row's phone number goes in the photo's tag on every call, and the dial handler,
            // attached only on first inflation, reads it there, so a recycled view dials the user
            // it now shows. A user without a number leaves the tag empty.
            imgUserPhoto.Tag = null;
            if (GlobalHelper._historyImageList.ContainsKey(routingHistory.UserID))
            {
                // The phone number is read from the phone list only for users that have an entry
                // in the image list.
                var phone = GlobalHelper._historyPhoneList[routingHistory.UserID];
                if (!string.IsNullOrEmpty(phone))
                {
                    imgUserPhoto.Tag = phone;
                }
            }
            if (convertView == null)
            {
                imgUserPhoto.Click += (obj, args) =>
                {
                    if (imgUserPhoto.Tag == null)
                    {
                        return;
                    }
                    try
                    {
                        // ActionDial only opens the dialer with the number filled in; it places no
                        // call.
                        Intent intent = new Intent(Intent.ActionDial);
                        intent.SetData(Android.Net.Uri.Parse("tel:" + imgUserPhoto.Tag.ToString()));
                        // NewTask is set because _context is the application context, and starting
                        // an activity from a non-activity context needs a new task.
                        intent.SetFlags(ActivityFlags.NewTask);
                        _context.StartActivity(intent);
                    }
                    catch (System.Exception)
                    {

                    }
                };
            }

            // The previous photo is cleared first, and a photo is set only when one decodes, so a
            // recycled view never keeps the previous user's photo.
            imgUserPhoto.SetImageBitmap(null);
            if (GlobalHelper._historyImageList.ContainsKey(routingHistory.UserID))
            {
                // When nothing decodes, the helper's result is null and the photo stays cleared.
                Bitmap bitmap = GlobalHelper.GetImagefromString(GlobalHelper._historyImageList[routingHistory.UserID]);
                if (bitmap != null)
                {
                    imgUserPhoto.SetImageBitmap(bitmap);
                }
            }

            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            // The drop-down uses the same row layout and binding as the list.
            return GetView(position, convertView, parent);
        }

        public RoutingArrayAdapter(Context context, ObservableCollection<brivoNorRoutingHistory> values)
            : base(context, Resource.Layout.item_inbox, values)
        {
            // The application context is kept, not the activity, and is used for the inflater, the
            // theme lookup and starting the dialer.
            _context = context.ApplicationContext;

            _values = values;
        }

        public void AddDownloadIndicator(int ProcessId, int id)
        {
            // Adding a key that is already present does nothing, as does removing one that is
            // absent below.
            if (!DownloadingItems.ContainsKey(ProcessId.ToString() + "|" + id.ToString()))
            {
                DownloadingItems.Add(ProcessId.ToString() + "|" + id.ToString(), "Downloading");
            }
        }

        public void RemoveDownloadIndicator(int ProcessId, int id)
        {
            if (DownloadingItems.ContainsKey(ProcessId.ToString() + "|" + id.ToString()))
            {
                DownloadingItems.Remove(ProcessId.ToString() + "|" + id.ToString());
            }
        }

        public string StripHTML(string html)
        {
            // Null, empty or whitespace-only input gives an empty string.
            if (string.IsNullOrWhiteSpace(html)) return "";

            // Replace is case-sensitive, so only exact "<div>" and "<br/>" become newlines;
            // "<DIV>" or "<br />" are just removed by the regex with no line break.
            html = html.Replace("<div>", "\n");
            html = html.Replace("<br/>", "\n");
            // Removes every tag and every run of two whitespace characters, so "a  b" becomes "ab"
            // and three spaces shrink to one; "\na</div>\nb" becomes "\na\nb".
            html = new Regex(@"<[^>]+>|\s{2}", RegexOptions.IgnoreCase).Replace(html, "");
            // Entities are decoded after tag removal, so an encoded "&lt;b&gt;" survives as
            // literal text "<b>".
            html = html.Replace("&nbsp;", " ");
            html = html.Replace("&lt;", "<");
            html = html.Replace("&gt;", ">");

            return html;
        }
    }
}
