/*
 * Shows attachment entries as list rows with a file name, a description and a progress bar. The
 * progress bar is visible while the attachment's key is in the DownloadingItems set. Callers mark
 * and clear downloads with AddDownloadIndicator and RemoveDownloadIndicator, which build the same
 * "ProcessID|UniqueID" key that GetView looks up. GetView reads that set only when a row is bound.
 * GetItem(ProcessId, id) finds an entry in the same collection, and an entry with ProcessID 0
 * matches any process.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Util;
using System.Collections.ObjectModel;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentPagerAdapter = AndroidX.Fragment.App.FragmentPagerAdapter;
using WFAndroidMobile.Fragments;
using WFCoreLib.ViewModels.Generic;
using WFCoreLib.DataModels.Generic;
using Android.Util;

namespace WFAndroidMobile.Adapters
{
    public class AttachmentArrayAdapter : ArrayAdapter<brivoNorAttachmentList>
    {
        /// <summary>
        /// Set to the application context. GetView wraps it with the theme from GlobalThemeHelper
        /// before inflating rows.
        /// </summary>
        private Context _context;
        /// <summary>
        /// The same collection that is handed to the base ArrayAdapter. GetView and GetItem index
        /// it directly.
        /// </summary>
        private ObservableCollection<brivoNorAttachmentList> _values;
        private bool _isNew = false;

        /// <summary>
        /// Only the presence of a key matters, never its value. Keys look like "12|5" for ProcessID
        /// 12 and UniqueID 5, plus a "0|5" twin added by AddDownloadIndicator.
        /// </summary>
        private Dictionary<string, string> DownloadingItems =  new Dictionary<string, string>();

        public AttachmentArrayAdapter(Context context, bool isNew, ObservableCollection<brivoNorAttachmentList> values) : base(context, Resource.Layout.ListItem_Attachment, values)
        {
            this._context = context.ApplicationContext;
            this._values = values;
            this._isNew = isNew;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = null;

            // A recycled row is reused as it is, so every field it shows is set again below.
            if (convertView == null)
            {
                LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
                var contextThemeWrapper = new ContextThemeWrapper(_context, Helpers.GlobalThemeHelper.GetThemeId(_context));
                var localInflater = inflater.CloneInContext(contextThemeWrapper);
                view = localInflater.Inflate(Resource.Layout.ListItem_Attachment, parent, false);

            }
            else
            {
                view = convertView;
            }

            TextView lblName = view.FindViewById<TextView>(Resource.Id.lblName);
            TextView lblDescription = view.FindViewById<TextView>(Resource.Id.lblDescription);
            ProgressBar progressbar = view.FindViewById<ProgressBar>(Resource.Id.progress);
            brivoNorAttachmentList attachment = this._values[position];
            lblName.Text = attachment.FileName;
            lblDescription.Text = attachment.Description;

            // The key is built the same way as in AddDownloadIndicator, so a pending download for
            // this exact process and id shows the bar.
            if (DownloadingItems.ContainsKey(attachment.ProcessID.ToString() + "|" + attachment.UniqueID.ToString()))
            {
                progressbar.Visibility = ViewStates.Visible;
            }
            else
            {
                // Invisible rather than Gone keeps the bar's space, so row text does not shift
                // when a download starts or ends.
                progressbar.Visibility = ViewStates.Invisible;
            }

            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        /// <summary>
        /// Returns the first entry in list order whose UniqueID equals id and whose ProcessID is
        /// either ProcessId or 0, or null if none matches. For example, asking for (7, 3) returns
        /// whichever of (0, 3) or (7, 3) comes first.
        /// </summary>
        public brivoNorAttachmentList GetItem(int ProcessId, int id)
        {
            brivoNorAttachmentList lstItem = null;
            for (int i = 0; i < _values.Count; i++)
            {
                if (_values[i].ProcessID == ProcessId || _values[i].ProcessID == 0)
                { 
                    if (_values[i].UniqueID == id)
                    {
                        lstItem = _values[i];
                        break;
                    }
                }
            }
            return lstItem;
        }

        public void AddDownloadIndicator(int ProcessId, int id)
        {            
            // The guard checks only the first key. "0|id" may already be there from another
            // process, or be that key when ProcessId is 0, so it is set rather than added.
            if (!DownloadingItems.ContainsKey(ProcessId.ToString() + "|" + id.ToString()))
            {
                // Add would throw on a duplicate key, but the guard above rules that out for the
                // process key.
                DownloadingItems.Add(ProcessId.ToString() + "|" + id.ToString(), "Downloading");
                DownloadingItems["0|" + id.ToString()] = "Downloading";
            }
        }

        public void RemoveDownloadIndicator(int ProcessId, int id)
        {
            // Both keys are dropped together. For example, after Add(7,3) and Add(8,3), calling
            // Remove(7,3) also removes "0|3" while "8|3" stays.
            if (DownloadingItems.ContainsKey(ProcessId.ToString() + "|" + id.ToString()))
            {
                DownloadingItems.Remove(ProcessId.ToString() + "|" + id.ToString());                
                DownloadingItems.Remove("0|" + id.ToString());
            }
        }
    }
}
