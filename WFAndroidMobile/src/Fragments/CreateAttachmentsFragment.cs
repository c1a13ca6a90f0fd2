/*
 * Lets the user attach files, camera photos and microphone recordings to the current transaction,
 * and open attachments that are already there. Each source ends the same way: the bytes are
 * Base64-encoded into a new brivoNorAttachmentList in the Created state, that item is appended to
 * the shared TrxHelper._trx.AttachmentList, and LoadData rebuilds the list view from it. The
 * recorder and player exist only between OnResume and OnPause, so recording and playback depend on
 * the fragment being resumed. Tapping a row opens the attachment, writing it from Base64 into the
 * external Attachments folder first if needed. Long-pressing a row removes it from the list.
 */
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Java.IO;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using WFAndroidMobile.Adapters;
using WFAndroidMobile.Helpers;
using WFCoreLib;
using WFCoreLib.DataModels.Enums;
using WFCoreLib.DataModels.Generic;
using Xamarin.Essentials;
using File = Java.IO.File;

namespace WFAndroidMobile.Fragments
{
    public class CreateAttachmentsFragment : Fragment
    {
        /// <summary>
        /// Request codes that OnActivityResult uses to tell a file-picker result from a camera
        /// result.
        /// </summary>
        public const int ResultFile = 100;
        public const int ResultCamera = 200;

        /// <summary>
        /// Name of the pending camera photo inside DirPictures. It is saved under "PhotoFile" so
        /// the camera result can still find the file after the fragment is recreated.
        /// </summary>
        private string filename = "";

        /// <summary>
        /// Shared by the camera result path and the recorder. RecordAudioStop reads whichever file
        /// RecordAudioStart last assigned here.
        /// </summary>
        private File _file;
        private File DirPictures;
        private File DirAttachments;
        private MediaRecorder _recorder;
        private MediaPlayer _player;
        /// <summary>
        /// Set only when some activity can handle the image-capture intent. It decides whether the
        /// image menu item is shown.
        /// </summary>
        private bool AllowCamera = false;
        private IMenuItem mnuAttachFile;
        private IMenuItem mnuAttachImage;
        private IMenuItem mnuAttachRecording;

        private ListView lvAttachments;
        private RelativeLayout rlRecordingIndicator;
        private ImageView imgIndicator;
        private Button btnStopRecording;
        private AttachmentArrayAdapter _adapter;

        private bool IsnewDocument;

        public override void OnCreate(Bundle savedInstanceState)
        {
            // The camera check runs here, before the menu is built, so OnCreateOptionsMenu already
            // knows whether to hide the photo option.
            base.OnCreate(savedInstanceState);

            //if have camera to use
            if (IsThereAnAppToTakePictures())
            {
                AllowCamera = true;
                CreateDirectoryForPictures();
            }

            CreateDirectoryForAttachments();

            HasOptionsMenu = true;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            // The cast assumes the parent is a TransactionNewFragment; any other parent throws
            // InvalidCastException. Registering here lets the parent reach this fragment.
            base.OnViewCreated(view, savedInstanceState);

            ((TransactionNewFragment)ParentFragment)._frgAttachment = this;
        }

        public override void OnResume()
        {
            base.OnResume();

            // A fresh recorder and player are built on every resume because OnPause releases and
            // nulls both.
            _recorder = new MediaRecorder();
            _player = new MediaPlayer();

            _player.Completion += delegate (object sender, EventArgs e)
            {
                // Reset returns the player to its idle state once playback ends, so PlayAudio can
                // set a new data source on the next call.
                _player.Reset();
            };
        }

        public override void OnPause()
        {
            base.OnPause();

            // Release frees the native media resources before Dispose drops the managed wrapper.
            // Until the next OnResume both fields are null.
            _player.Release();
            _recorder.Release();

            _player.Dispose();
            _recorder.Dispose();

            _player = null;
            _recorder = null;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            var view = inflater.Inflate(Resource.Layout.phRequest, container, false);

            lvAttachments = view.FindViewById<ListView>(Resource.Id.lvAttachments);

            rlRecordingIndicator = view.FindViewById<RelativeLayout>(Resource.Id.rlRecordingIndicator);
            imgIndicator = view.FindViewById<ImageView>(Resource.Id.imgIndicator);
            btnStopRecording = view.FindViewById<Button>(Resource.Id.btnStopRecording);

            // The stop button is the only way to finish a recording started from the menu.
            btnStopRecording.Click += btnStopRecording_Click;

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.AttachmentMenu, menu);
            //ActionBar
            mnuAttachFile = menu.FindItem(Resource.Id.mnuAttachFile);
            mnuAttachImage = menu.FindItem(Resource.Id.mnuAttachImage);
            mnuAttachRecording = menu.FindItem(Resource.Id.mnuAttachRecording);

            if (!AllowCamera)
            {
                // Without a camera app the photo entry is hidden; file and recording entries
                // always stay visible.
                mnuAttachImage.SetVisible(false);
            }
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled pick or capture is ignored, so no empty attachment is added.
            if (resultCode != (int)Android.App.Result.Canceled)
            {
                switch (requestCode)
                {
                    case ResultFile:
                        Loadfile(data.Data);
                        break;
                    case ResultCamera:
                        // The photo file is rebuilt from the saved folder and name rather than
                        // taken from the intent data.
                        _file = new File(DirPictures, filename);
                        LoadPicture(_file);
                        break;
                }
            }

        }


        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Each handled item returns false, so the menu event is not reported as consumed.
            switch (item.ItemId)
            {
                case Resource.Id.mnuAttachFile:
                    SelectFile();
                    return false;
                case Resource.Id.mnuAttachImage:
                    TakePicture();
                    return false;
                case Resource.Id.mnuAttachRecording:
                    RecordAudioStart();
                    return false;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);
            if (bundle != null)
            {
                // The pending photo name is restored before LoadData, so a camera result that
                // arrives after recreation still points at the right file.
                filename = bundle.GetString("PhotoFile");
            }

            // LoadData needs lvAttachments, which OnCreateView has already set by the time this
            // callback runs.
            LoadData();
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString("PhotoFile", filename);
        }

        #region "Event Handlers"

        private void btnStopRecording_Click(object sender, EventArgs e)
        {
            RecordAudioStop();
        }

        private void lvAttachments_ItemClicked(object sender, AdapterView.ItemClickEventArgs e)
        {
            downloadFile(TrxHelper._processID, _adapter.GetItem(e.Position).UniqueID);
        }

        private void lvAttachments_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            // Acts only when the event arrives with Handled set, then clears the flag after
            // removing the row.
            if (e.Handled)
            {
                brivoNorAttachmentList _att = _adapter.GetItem(e.Position);
                if (TrxHelper._trx != null && TrxHelper._trx.AttachmentList != null)
                {
                    var index = -1;
                    // The attachment is found by UniqueID. Only the first match is removed, and an
                    // item with no match leaves the list unchanged.
                    foreach (brivoNorAttachmentList att in TrxHelper._trx.AttachmentList)
                    {
                        if (att.UniqueID == _att.UniqueID)
                        {
                            index = TrxHelper._trx.AttachmentList.IndexOf(att);
                            break;
                        }
                    }

                    if (index > -1)
                    {
                        TrxHelper._trx.AttachmentList.RemoveAt(index);
                    }
                }

                e.Handled = false;
                LoadData();
            }
        }

        #endregion

        #region "Selecting Files"

        private async void SelectFile()
        {
            // A null result means nothing was picked, and nothing is added.
            var fileResult = await FilePicker.PickAsync(null);
            if (fileResult != null)
            {
                Loadfile(fileResult);
            }
        }

        private void CreateDirectoryForAttachments()
        {
            DirAttachments = new File(Android.OS.Environment.ExternalStorageDirectory + "/ValsaBex/Attachments/");
            DirAttachments.Mkdirs();
        }

        /// <summary>
        /// Turns a content or document URI into a file-system path, or returns null or "" when none
        /// can be found. Before KitKat, non-document URIs are resolved by scheme alone. Document
        /// URIs carry an id of the form "type:id". For example, "primary:Download/a.pdf" on
        /// external storage becomes the storage root plus "/Download/a.pdf", and "image:42" from
        /// the media provider becomes a MediaStore query with _id=42.
        /// </summary>
        public string getRealPathFromURI(Android.Net.Uri uri)
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {
                if (!DocumentsContract.IsDocumentUri(this.Activity, uri))
                {
                    if ("content".Equals(uri.Scheme.ToLower()))
                    {
                        return getDataColumn(this.Activity, uri, null, null);
                    }
                    else if ("file".Equals(uri.Scheme.ToLower()))
                    {
                        return uri.Path;
                    }

                    return null;
                }
            }

            if (DocumentsContract.IsDocumentUri(this.Activity, uri))
            {
                char[] chars = new[] { ':' };
                String documentId = DocumentsContract.GetDocumentId(uri);
                String[] split = documentId.Split(chars);

                String id = "";
                String type = "";
                // Type and id are set only when the document id has exactly one colon. Otherwise
                // both stay empty, and the media branch falls through with a null contentUri.
                if (split.Length == 2)
                {
                    type = split[0];
                    id = split[1];
                }

                if (isExternalStorageDocument(uri))
                {

                    if ("primary".Equals(type.ToLower()))
                    {
                        return Android.OS.Environment.ExternalStorageDirectory + "/" + id;
                    }
                }
                else if (isDownloadsDocument(uri))
                {

                    Android.Net.Uri contentUri = ContentUris.WithAppendedId(
                            Android.Net.Uri.Parse("content://downloads/public_downloads"), Convert.ToInt64(documentId));

                    return getDataColumn(this.Activity, contentUri, null, null);
                }
                else if (isMediaDocument(uri))
                {

                    Android.Net.Uri contentUri = null;
                    if ("image".Equals(type.ToLower()))
                    {
                        contentUri = MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type.ToLower()))
                    {
                        contentUri = MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type.ToLower()))
                    {
                        contentUri = MediaStore.Audio.Media.ExternalContentUri;
                    }

                    String selection = "_id=?";
                    String[] selectionArgs = new String[] { id };

                    return getDataColumn(this.Activity, contentUri, selection, selectionArgs);
                }

            }
            else if ("content".Equals(uri.Scheme.ToLower()))
            {

                return getDataColumn(this.Activity, uri, null, null);
            }
            else if ("file".Equals(uri.Scheme.ToLower()))
            {
                return uri.Path;
            }
            
            return null;
        }

        /// <summary>
        /// Reads the "_data" column from the first row of the query. It returns "" when the query
        /// finds no row or throws, and the finally block closes the cursor on every path.
        /// </summary>
        private String getDataColumn(Context context, Android.Net.Uri uri, String selection,
        String[] selectionArgs)
        {
            Android.Database.ICursor cursor = null;
            String column = "_data";
            String[] projection = { column };
            try
            {
                cursor = context.ContentResolver.Query(uri, projection, selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);
                }
            }
            catch (Exception ex)
            {
                return "";
            }
            finally
            {
                if (cursor != null)
                    cursor.Close();
            }
            return "";
        }

        public bool isExternalStorageDocument(Android.Net.Uri uri)
        {
            return "com.android.externalstorage.documents".Equals(uri.Authority);
        }

        public bool isDownloadsDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.downloads.documents".Equals(uri.Authority);
        }

        public bool isMediaDocument(Android.Net.Uri uri)
        {
            return "com.android.providers.media.documents".Equals(uri.Authority);
        }

        /// <summary>
        /// Content URIs from the media store are read through the content resolver; any other URI
        /// string is opened as a local path. The whole stream is buffered in memory, then a copy is
        /// written to IOUtil.StoreLocation(name).
        /// </summary>
        private void Loadfile(Android.Net.Uri fileUri)
        {
            Stream stream = null;
            if(IOUtil.IsMediaStore(fileUri.ToString()))
            {
                stream = this.Context.ContentResolver.OpenInputStream(fileUri);
            }
            else
            {
                stream = System.IO.File.OpenRead((fileUri.ToString()));
            }

            byte[] bytes = null;
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                bytes = memoryStream.ToArray();
            }

            if (bytes != null)
            {
                var name = GetFileName(this.Context, fileUri);

                System.IO.File.WriteAllBytes(IOUtil.StoreLocation(name), bytes);

                // The copy is written before this check, but an attachment is added only when a
                // display name could be found.
                if (!string.IsNullOrEmpty(name))
                {
                    brivoNorAttachmentList _attachment = new brivoNorAttachmentList
                    {
                        ProcessID = TrxHelper._processID,
                        UniqueID = GetRandomUID(),
                        FileName = name,
                        AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                        Description = "Uploaded from eW mobile",
                        Attachment = Convert.ToBase64String(bytes),
                        IsAttachment = true,
                        ObjectState = (int)DataObjectState.Created
                    };

                    TrxHelper._trx.AttachmentList.Add(_attachment);
                }
            }

            LoadData();
        }

        /// <summary>
        /// Used for both the file picker and the camera. It keeps FullPath in FilePath, which lets
        /// downloadFile open the original file directly.
        /// </summary>
        private void Loadfile(FileResult fileResult)
        {
            byte[] bytes = System.IO.File.ReadAllBytes(fileResult.FullPath);

            if (bytes != null)
            {
                brivoNorAttachmentList _attachment = new brivoNorAttachmentList
                {
                    ProcessID = TrxHelper._processID,
                    UniqueID = GetRandomUID(),
                    FileName = fileResult.FileName,
                    AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                    Description = "Uploaded from eW mobile",
                    Attachment = Convert.ToBase64String(bytes),
                    IsAttachment = true,
                    ObjectState = (int)DataObjectState.Created,
                    FilePath = fileResult.FullPath
                };

                TrxHelper._trx.AttachmentList.Add(_attachment);

            }

            LoadData();
        }


        #endregion

        #region "Photo"

        private async void TakePicture()
        {
            // The counter persists in app preferences and grows by one per call, so the third
            // photo ever taken is named "eWF_Camera_3.jpg".
            int camCount = Preferences.Get("camCount", 0);
            camCount++;
            Preferences.Set("camCount", camCount);

            var mediaOptions = new StoreCameraMediaOptions
            {
                Directory = "eWF_Camera",
                Name = String.Format("eWF_Camera_{0}.jpg", camCount),
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 80
            };
            var file = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(mediaOptions);
            // A null result, such as a cancelled capture, adds nothing.
            if (file == null)
            {
                return;
            }
            var fileResult = new FileResult(file.Path);

            Loadfile(fileResult);
        }

        /// <summary>
        /// Asks the package manager for activities that can handle the image-capture intent. An
        /// empty or null list means no camera app is present.
        /// </summary>
        private bool IsThereAnAppToTakePictures()
        {
            var intent = new Intent(MediaStore.ActionImageCapture);
            IList<ResolveInfo> availableActivities = this.Activity.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null && availableActivities.Count > 0;
        }

        private void CreateDirectoryForPictures()
        {
            // This points at the same Attachments folder that CreateDirectoryForAttachments uses.
            DirPictures = new File(Android.OS.Environment.ExternalStorageDirectory + "/ValsaBex/Attachments/");
            if (!DirPictures.Exists())
            {
                DirPictures.Mkdirs();
            }
        }

        /// <summary>
        /// Adds the photo that OnActivityResult rebuilt from DirPictures and the saved filename.
        /// </summary>
        private void LoadPicture(File ImageFile)
        {
            byte[] ImageBytes = GlobalFileHelper.readFile(ImageFile);

            brivoNorAttachmentList _attachment = new brivoNorAttachmentList
            {
                ProcessID = TrxHelper._processID,
                UniqueID = GetRandomUID(),
                FileName = ImageFile.Name,
                AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                Description = "Uploaded from eWf mobile",
                Attachment = System.Convert.ToBase64String(ImageBytes),
                ObjectState = (int)DataObjectState.Created,
                IsAttachment = true
            };

            TrxHelper._trx.AttachmentList.Add(_attachment);

            LoadData();
        }

        #endregion

        #region "Recording"

        private void RecordAudioStart()
        {
            // A new GUID in each name keeps recordings from overwriting each other in
            // DirAttachments.
            _file = new File(DirAttachments, string.Format("eWF_Recording_{0}.wav", Guid.NewGuid()));
            String path = _file.Path;

            // MediaRecorder requires this order: source, output format, encoder, output file,
            // Prepare, then Start. Calling them out of order throws IllegalStateException.
            _recorder.SetAudioSource(AudioSource.Mic);
            _recorder.SetOutputFormat(OutputFormat.ThreeGpp);
            _recorder.SetAudioEncoder(AudioEncoder.AmrNb);
            _recorder.SetOutputFile(path);
            _recorder.Prepare();
            _recorder.Start();

            rlRecordingIndicator.Visibility = ViewStates.Visible;
        }

        private void RecordAudioStop()
        {
            _recorder.Stop();
            // Reset puts the recorder back in its initial state, so the next RecordAudioStart can
            // configure it again.
            _recorder.Reset();

            // Reads the file that RecordAudioStart stored in _file.
            byte[] AudioBytes = GlobalFileHelper.readFile(_file);
            brivoNorAttachmentList _attachment = new brivoNorAttachmentList
            {
                ProcessID = TrxHelper._processID,
                UniqueID = GetRandomUID(),
                FileName = _file.Name,
                AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                Description = "Uploaded from eW mobile",
                Attachment = System.Convert.ToBase64String(AudioBytes),
                IsAttachment = true,
                ObjectState = (int)DataObjectState.Created
            };
            TrxHelper._trx.AttachmentList.Add(_attachment);

            LoadData();

            rlRecordingIndicator.Visibility = ViewStates.Invisible;
        }

        private void PlayAudio(String Path)
        {
            _player.SetDataSource(Path);
            _player.Prepare();
            _player.Start();
        }


        #endregion

        #region "Loading Data to ListView"

        /// <summary>
        /// Rebuilds the adapter from every attachment not marked Deleted. If there is no
        /// transaction or list, or the filter throws, the view shows an empty list. The handlers
        /// are removed before they are added, so repeated calls keep exactly one subscription each.
        /// </summary>
        private void LoadData()
        {
            ObservableCollection<brivoNorAttachmentList> _data = null;
            if (TrxHelper._trx != null && TrxHelper._trx.AttachmentList != null)
            {
                try
                {
                    _data = new ObservableCollection<brivoNorAttachmentList>(TrxHelper._trx.AttachmentList.Where(att => att.ObjectState != (int)DataObjectState.Deleted));
                }
                catch (Exception ex)
                {

                }
            }

            if (_data == null)
            {
                _data = new ObservableCollection<brivoNorAttachmentList>();
            }

            _adapter = new AttachmentArrayAdapter(this.Activity, true, _data);

            lvAttachments.ItemClick -= lvAttachments_ItemClicked;
            lvAttachments.ItemLongClick -= lvAttachments_ItemLongClick;
            lvAttachments.ItemClick += lvAttachments_ItemClicked;
            lvAttachments.ItemLongClick += lvAttachments_ItemLongClick;

            if (_adapter != null)
            {
                lvAttachments.Adapter = _adapter;
            }
        }

        #endregion

        #region "Mobile IO"

        /// <summary>
        /// Opens an attachment chosen by process id and unique id. The download indicator stays on
        /// the row until the open attempts finish. The file is written into DirAttachments from its
        /// Base64 data only when it is not already there.
        /// </summary>
        private async void downloadFile(int ProcessId, int id)
        {
            brivoNorAttachmentList AttachmentItem = _adapter.GetItem(ProcessId, id);
            if (!string.IsNullOrEmpty(AttachmentItem.FilePath))
            {
                await Launcher.OpenAsync(new OpenFileRequest()
                {
                    File = new ReadOnlyFile(AttachmentItem.FilePath)
                });
            }

            _adapter.AddDownloadIndicator(ProcessId, id);
            _adapter.NotifyDataSetInvalidated();


            // The check below rejects names that leave the folder, such as "../x". The IOException
            // it throws is caught and only written to the console.
            File fileCheck = new File(DirAttachments, AttachmentItem.FileName);

            try
            {
                if (!IsInsideDirectory(DirAttachments.AbsolutePath, fileCheck.AbsolutePath))
                {
                    throw new System.IO.IOException("Invalid attachment file name.");
                }

                if (!fileCheck.Exists())
                {
                    brivoNorAttachmentList att = AttachmentItem;
                    if (att != null && att.Attachment != null)
                    {
                        var attachmentBytes = Convert.FromBase64String(att.Attachment.ToString());

                        var attachmentsDir = Android.OS.Environment.ExternalStorageDirectory + "/ValsaBex/Attachments/";
                        var newFilePath = System.IO.Path.Combine(attachmentsDir, att.FileName);
                        if (!IsInsideDirectory(attachmentsDir, newFilePath))
                        {
                            throw new System.IO.IOException("Invalid attachment file name.");
                        }
                        var fileCreate = new Java.IO.File(newFilePath);
                        if (!fileCreate.Exists())
                        {
                            fileCreate.CreateNewFile();
                        }
                        // The decoded bytes overwrite the empty file created just above, then the
                        // system is asked to open it.
                        var outfile = new FileOutputStream(newFilePath);
                        outfile.Write(attachmentBytes);
                        outfile.Close();

                        var file = new File(newFilePath);

                        GlobalFileHelper.OpenFile(this.Activity, file);
                    }
                }
                else
                {
                    GlobalFileHelper.OpenFile(this.Activity, fileCheck);
                }
            }
            catch (Exception ex)
            {
                System.Console.Write(ex.Message);
            }

            // A second open attempt through the launcher uses FilePath. Any failure here,
            // including an empty path, is written to the console, and the indicator is still
            // removed.
            try
            {
                await Launcher.OpenAsync(new OpenFileRequest()
                {
                    File = new ReadOnlyFile(AttachmentItem.FilePath)
                });
            }
            catch (Exception es)
            {
                System.Console.WriteLine(es.Message);
            }
            _adapter.RemoveDownloadIndicator(ProcessId, id);
            _adapter.NotifyDataSetInvalidated();
        }

        #endregion

        #region "Other Methods"

        /// <summary>
        /// The base path always ends in exactly one separator, so "/x/Attachments" does not count
        /// as containing "/x/AttachmentsOld/f". Both paths are normalized first, so ".." segments
        /// cannot escape.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            var basePath = System.IO.Path.GetFullPath(baseDir).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
        }

        private int GetRandomUID()
        {
            // Random.Next excludes the upper bound, so ids fall between 2147473647 and 2147482646,
            // which is 9000 possible values. Collisions with existing ids are not checked.
            var fromNumber = 2147473647;
            var toNumber = 2147482647;

            Random rand = new Random();
            return rand.Next(fromNumber, toNumber);
        }

        /// <summary>
        /// Prefers the provider's display name. A name without an extension gets one from IOUtil,
        /// so "report" with "pdf" becomes "report.pdf". With no name it returns "filename." plus
        /// the extension, and without either it falls back to the last segment of the URL-decoded
        /// URI.
        /// </summary>
        private string GetFileName(Context context, Android.Net.Uri uri)
        {
            String[] projection = { MediaStore.MediaColumns.DisplayName };
            ContentResolver cr = context.ContentResolver;

            var name = string.Empty;
            ICursor metaCursor = cr.Query(uri, projection, null, null, null);
            if (metaCursor != null)
            {
                try
                {
                    if (metaCursor.MoveToFirst())
                    {
                        name = metaCursor.GetString(0);
                    }
                }
                finally
                {
                    metaCursor.Close();
                }
            }


            if (!string.IsNullOrWhiteSpace(name))
            {
                if (Path.HasExtension(name))
                {
                    return name;
                }
                else
                {
                    name = name.TrimEnd('.') + "." + IOUtil.GetExtensionFromUri(context, uri);
                    return name;
                }
            }

            var fileExt = IOUtil.GetExtensionFromUri(context, uri);
            if (!string.IsNullOrEmpty(fileExt))
            {
                return "filename." + fileExt;
            }

            return Path.GetFileName(System.Net.WebUtility.UrlDecode(uri.ToString()));
        }

        #endregion
    }
}
