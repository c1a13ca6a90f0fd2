/*
 * Lets the user attach files, camera photos and microphone recordings to the current workflow
 * transaction, and lists and opens those attachments. Each source reads the content into bytes,
 * Base64-encodes it into a new attachment record marked Create, and appends it to the
 * AttachmentList of the transaction held in WorkflowBase.ViewModel_WFTransaction. LoadData then
 * rebuilds the list adapter from the entries that are not marked Delete. Tapping an entry opens a
 * local copy in the attachments folder, first writing that copy from the record or from the
 * server. Long-pressing an entry drops it if it is new, or marks it for deletion otherwise. The
 * recorder and player exist only between OnResume and OnPause, and LoadData touches lvAttachments,
 * so it can only run after OnCreateView.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using Android.Views;
using AndroidX.Fragment.App;
using Java.IO;
using Plugin.Media.Abstractions;
using WFAndroidMobile.Adapters;
using WFCoreLib;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using IOPath = System.IO.Path;
using Uri = Android.Net.Uri;

namespace WFAndroidMobile.Fragments
{
    public class AttachmentsFragment : Fragment
    {
        /// <summary>
        /// Target of the last camera result or recording; RecordAudioStop reads back the file that
        /// RecordAudioStart stored here.
        /// </summary>
        Java.IO.File _file;
        
        /// <summary>
        /// Set only when a camera app exists; it points at the same external-storage folder as
        /// DirAttachments.
        /// </summary>
        Java.IO.File DirPictures;
        Java.IO.File DirAttachments;
        /// <summary>
        /// Request codes that OnActivityResult switches on.
        /// </summary>
        public const int ResultFile = 100;
        public const int ResultCamera = 200;
        /// <summary>
        /// Created in OnResume and released and set to null in OnPause, so they are null whenever
        /// the fragment is paused.
        /// </summary>
        MediaRecorder _recorder;
        MediaPlayer _player;
        /// <summary>
        /// Set in OnCreate when some app handles image capture; when false, OnCreateOptionsMenu
        /// hides the image menu item.
        /// </summary>
        bool AllowCamera;

        Android.Views.IMenuItem mnuAttachFile;
        Android.Views.IMenuItem mnuAttachImage;
        Android.Views.IMenuItem mnuAttachRecording;

        Android.Widget.ListView lvAttachments;
        Android.Widget.RelativeLayout rlRecordingIndicator;
        Android.Widget.ImageView imgIndicator;
        Android.Widget.Button btnStopRecording;
        WFAndroidMobile.Adapters.AttachmentArrayAdapter _adapter;
        /// <summary>
        /// When true, tapped items use process id 0 instead of the transaction's routing ProcessID,
        /// and the flag is passed on to each new adapter.
        /// </summary>
        bool IsnewDocument;
        /// <summary>
        /// The camera check queries the package manager through Activity, so this needs an attached
        /// activity; HasOptionsMenu makes the framework call OnCreateOptionsMenu.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (IsThereAnAppToTakePictures())
            {
                AllowCamera = true;
                CreateDirectoryForPictures();
            }
            CreateDirectoryForAttachments();
            HasOptionsMenu = true;
        }

        public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
        {
            // After the base call, the fragment registers itself with its parent; the cast throws
            // InvalidCastException if the parent is not a TransactionReviewFragment.
            base.OnViewCreated(view, savedInstanceState);
            ((TransactionReviewFragment)ParentFragment)._frgAttachment = this;
        }
        public override void OnResume()
        {
            base.OnResume();
            // A fresh recorder and player are built on each resume because OnPause releases and
            // discards the previous ones.
            _recorder = new MediaRecorder();
            _player = new MediaPlayer();
            // Resetting on completion returns the player to its idle state, so PlayAudio can call
            // SetDataSource again for another file.
            _player.Completion += (sender, e) =>
            {
                _player.Reset();
            };
        }
        public override void OnPause()
        {
            base.OnPause();
            // Release frees the native media resources before the managed wrappers are disposed
            // and the fields cleared.
            _player.Release();
            _recorder.Release();
            _player.Dispose();
            _recorder.Dispose();
            _player = null;
            _recorder = null;
        }


        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.dialoglayout_attachments, container, false);
            lvAttachments = view.FindViewById<Android.Widget.ListView>(Resource.Id.lvAttachments);
            rlRecordingIndicator = view.FindViewById<Android.Widget.RelativeLayout>(Resource.Id.rlRecordingIndicator);
            imgIndicator = view.FindViewById<Android.Widget.ImageView>(Resource.Id.imgIndicator);
            btnStopRecording = view.FindViewById<Android.Widget.Button>(Resource.Id.btnStopRecording);
            // The stop button is the only path to RecordAudioStop, which saves the recording as an
            // attachment.
            btnStopRecording.Click += btnStopRecording_Click;

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.action_add_attachment, menu);
            mnuAttachFile = menu.FindItem(Resource.Id.action_attach_file);
            mnuAttachImage = menu.FindItem(Resource.Id.action_attach_image);
            mnuAttachRecording = menu.FindItem(Resource.Id.action_attach_recording);

            // Without a capture app the image item stays in the menu but is hidden.
            if (!AllowCamera)
            {
                mnuAttachImage.SetVisible(false);
            }
        }
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Any result code other than Canceled counts as success here, including custom result
            // codes.
            if (resultCode != (int)Android.App.Result.Canceled) // actually done
            {
                switch (requestCode)
                {
                    case ResultFile:
                        Loadfile(data.Data);
                        break;

                    case ResultCamera:
                        // Rebuilds the photo path from DirPictures and the filename field, which
                        // OnActivityCreated restores from saved state.
                        _file = new Java.IO.File(DirPictures, filename);
                        LoadPicture(_file);
                        break;
                }
            }
        }
        /// <summary>
        /// The three attach items start their action and return false; any other id is passed to
        /// the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_attach_file:
                    SelectFile();
                    break;
                case Resource.Id.action_attach_image:
                    TakePicture();
                    break;
                case Resource.Id.action_attach_recording:
                    RecordAudioStart();
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            return false;
        }

        public override void OnActivityCreated(Bundle bundle)
        {
            base.OnActivityCreated(bundle);

            // The "PhotoFile" key pairs with OnSaveInstanceState, so filename survives the
            // activity being recreated.
            if (bundle != null)
            { // Restore value of members from saved state
                filename = bundle.GetString("PhotoFile");
            }
            // The list view exists by now, because OnCreateView has already run.
            LoadData();
        }
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Save UI state changes to the savedInstanceState.
            // This bundle will be passed to onCreate if the process is
            // killed and restarted.
            outState.PutString("PhotoFile", filename);

        }
        private void btnStopRecording_Click(object sender, System.EventArgs e)
        {
            RecordAudioStop();
        }

        /// <summary>
        /// Opens the tapped attachment by its UniqueID, using process id 0 for a new document and
        /// the transaction's routing ProcessID otherwise.
        /// </summary>
        void lvAttachments_ItemClicked(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            int ProcessId = -1;
            if (IsnewDocument == true)
            {
                ProcessId = 0;
            }
            else
            {
                ProcessId = WorkflowBase.ViewModel_WFTransaction.Transaction.RoutingData.ProcessID;
            }
            downloadFile(ProcessId, _adapter.GetItem(e.Position).UniqueID);
        }

        void lvAttachments_ItemLongClick(object sender, Android.Widget.AdapterView.ItemLongClickEventArgs e)
        {
            // The body runs only when the event arrives with Handled already true, and it sets
            // Handled back to false.
            if (e.Handled)
            {
                brivoNorAttachmentList atmt = _adapter.GetItem(e.Position);

                if (WorkflowBase.ViewModel_WFTransaction != null)
                {
                    if (WorkflowBase.ViewModel_WFTransaction.Transaction != null)
                    {
                        if (WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList != null)
                        {
                            int index = -1;
                            // For a matching UniqueID, a Create entry was never saved, so its
                            // index is kept and the loop stops. Any other state is flagged Delete
                            // so the save removes it. The RemoveAt comes after the loop because
                            // changing the list while enumerating it would throw.
                            foreach (var att in WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList)
                            {
                                if (att.UniqueID == atmt.UniqueID)
                                {
                                    if (att.ObjectState == (int)brivoNorObjectStates.Create) //New file
                                    {
                                        index = WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList.IndexOf(att);
                                        break;
                                    }
                                    else //Modify object state -> remove on save
                                    {
                                        att.ObjectState = (int)brivoNorObjectStates.Delete;
                                    }
                                }
                            }
                            if (index > -1)
                            {
                                WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList.RemoveAt(index);
                            }
                        }
                    }
                }
                e.Handled = false;
                // Rebuilding hides entries flagged Delete, so a flagged item disappears from the
                // list even though it stays in AttachmentList.
                LoadData();

            }
        }
        /// <summary>
        /// A cancelled pick yields null; the FileResult overload of Loadfile then fails on FullPath
        /// inside its try block and only logs the message.
        /// </summary>
        private async void SelectFile()
        {
            var result = await Xamarin.Essentials.FilePicker.PickAsync();
            Loadfile(result);
        }
		private void CreateDirectoryForAttachments()
		{
			// Mkdirs also creates missing parent folders and does nothing if the folder already
			// exists.
			DirAttachments = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/Fabrikam/Attachments/");
			DirAttachments.Mkdirs();
            
        }
        /// <summary>
        /// Maps a content or file URI to a filesystem path. A document URI's id has the form
        /// "type:id"; for example, "primary:Download/a.pdf" on the external storage provider
        /// becomes the storage root plus "/Download/a.pdf".
        /// </summary>
        public string getRealPathFromURI(Uri uri)
        {
            // DocumentProvider
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && DocumentsContract.IsDocumentUri(Activity, uri))
            {
                string documentId = DocumentsContract.GetDocumentId(uri);
                string[] split = documentId.Split(':');
                string id = "";
                string type= "";
                // With no colon or more than one, both parts stay empty, so the primary and media
                // branches find no match.
                if (split.Length == 2)
                {
                    type = split[0];
                    id = split[1];
                }
                if (isExternalStorageDocument(uri))
                {
                    if ("primary".Equals(type.ToLower()))
                        return Android.OS.Environment.ExternalStorageDirectory+"/"+id;
                }
                else if (isDownloadsDocument(uri))
                {
                    // The downloads branch uses the whole document id as a row number; a
                    // non-numeric id makes Convert.ToInt64 throw FormatException.
                    var contentUri = ContentUris.WithAppendedId(
                            Uri.Parse("content://downloads/public_downloads"), Convert.ToInt64(documentId));
                    return getDataColumn(Activity, contentUri, null, null);
                }
                // MediaProvider
                else if (isMediaDocument(uri))
                {
                    // The type picks the media table; any type other than image, video or audio
                    // leaves contentUri null for the query.
                    Uri contentUri = null;
                    if ("image".Equals(type.ToLower()))
                    {
                        contentUri = Android.Provider.MediaStore.Images.Media.ExternalContentUri;
                    }
                    else if ("video".Equals(type.ToLower()))
                    {
                        contentUri = Android.Provider.MediaStore.Video.Media.ExternalContentUri;
                    }
                    else if ("audio".Equals(type.ToLower()))
                    {
                        contentUri = Android.Provider.MediaStore.Audio.Media.ExternalContentUri;
                    }
                    // Looks up the media row whose _id equals the id part of the document id.
                    string selection = "_id=?";
                    string[] selectionArgs = new string[] { id };

                    return getDataColumn(Activity, contentUri, selection, selectionArgs);
                }

            }
            else
            {
                // Content URIs go through the _data column and file URIs return their path. Any
                // other scheme, any non-primary storage volume and any unknown document authority
                // end at the null return.
                if ("content".Equals(uri.Scheme.ToLower()))
                    return getDataColumn(Activity, uri, null, null);
                else if ("file".Equals(uri.Scheme.ToLower()))
                    return uri.Path;

            }


            return null;
        }
        /// <summary>
        /// Reads the _data column from the first row of the query. It returns "" when there is no
        /// row or when the query throws, because the exception is swallowed, so callers can get
        /// null, "" or a path from getRealPathFromURI.
        /// </summary>
        private string getDataColumn(Context context, Uri uri, string selection, string[] selectionArgs)
        {

            ICursor cursor = null;
            string column = "_data";
            string[] projection = {
            column
            };

            try
            {
                cursor = context.ContentResolver.Query(uri, projection,
                        selection, selectionArgs, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    int index = cursor.GetColumnIndexOrThrow(column);
                    return cursor.GetString(index);

                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The cursor is closed in finally, which also runs after the return inside the try
                // block.
                if (cursor != null)
                {
                    cursor.Close();
                }
            }
            return "";
        }

        public bool isExternalStorageDocument(Uri uri)
        {
            // Exact, case-sensitive comparison with the provider authority; a null authority gives
            // false.
            return "com.android.externalstorage.documents"
                    .Equals(uri.Authority);
        }

        public bool isDownloadsDocument(Uri uri)
        {
            return "com.android.providers.downloads.documents"
                    .Equals(uri.Authority);
        }


        public bool isMediaDocument(Uri uri)
        {
            return "com.android.providers.media.documents"
                    .Equals(uri.Authority);
        }

        /// <summary>
        /// Media store URIs are read through the ContentResolver; other URIs are opened as a
        /// filesystem path taken from the URI string. The whole stream is copied into memory,
        /// written to IOUtil.StoreLocation(name), and then added as a new record.
        /// </summary>
        private void Loadfile(Uri fileUri)
        {
            System.IO.Stream imageStream =null;
            if (WFAndroidMobile.Helpers.IOUtil.IsMediaStore(fileUri.ToString()))
            {
                imageStream = this.Context.ContentResolver.OpenInputStream(fileUri);
            }
            else
            {
                imageStream = System.IO.File.OpenRead(fileUri.ToString());
            }
            
            byte[] imageBytes = null;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                imageStream.CopyTo(ms);
                imageBytes = ms.ToArray();
            }
            if (imageBytes != null)
            {
                // GetFileName tries the display name first, then falls back to a name built from
                // the content type or from the URI itself.
                string name = GetFileName(Context, fileUri);
                System.IO.File.WriteAllBytes(WFAndroidMobile.Helpers.IOUtil.StoreLocation(name), imageBytes);

                brivoNorAttachmentList att = new brivoNorAttachmentList();
                att.ProcessID = WorkflowBase.ViewModel_WFTransaction.Transaction.RoutingData.ProcessID;
                // The record id comes from GetRandomUID on the device, not from the server.
                att.UniqueID = GetRandomUID();
                att.FileName = name;
                // Local time is formatted as year/month/day with 24-hour time.
                att.AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                att.Description = "Uploaded from eW mobile";
                
                // The full content is kept in the record as Base64, about 4/3 of the raw size; for
                // example, a 3 MB file becomes a string of about 4 MB.
                att.Attachment = System.Convert.ToBase64String(imageBytes);
                att.ObjectState = (int)brivoNorObjectStates.Create;
                att.IsAttachment = true;
                WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList.Add(att);
            }
            LoadData();
            
        }
        /// <summary>
        /// Photo file name used by the camera branch of OnActivityResult; it is saved and restored
        /// with the instance state.
        /// </summary>
        private string filename = "";
        private async void TakePicture()
        {
            // The counter is stored in Preferences and incremented before each capture, so names
            // run eWF_Camera_1.jpg, eWF_Camera_2.jpg and so on, even across app restarts.
            var camCount = Xamarin.Essentials.Preferences.Get("camCount", 0);
            camCount = camCount + 1;
            Xamarin.Essentials.Preferences.Set("camCount", camCount);
            var mediaPhoto = new Plugin.Media.Abstractions.StoreCameraMediaOptions()
            {
                Directory = "eWF_Camera",
                Name = $"eWF_Camera_{camCount}.jpg",
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 80
            };
            var photo = await Plugin.Media.CrossMedia.Current.TakePhotoAsync(mediaPhoto);
            // A null photo ends the method without adding anything.
            if (photo == null)
            {
                return;
            }
            // Wrapping the path in a FileResult routes the photo through the same Loadfile
            // overload that the file picker uses.
            var result = new Xamarin.Essentials.FileResult(photo.Path);
            Loadfile(result);

        }

        private bool IsThereAnAppToTakePictures()
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // MatchDefaultOnly limits the query to activities that accept the default category,
            // which is how an implicit capture intent is resolved.
            var availableActivities = Activity.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
            return availableActivities != null && availableActivities.Count > 0;
        }

        private void CreateDirectoryForPictures()
        {
            DirPictures = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory + "/Fabrikam/Attachments/");
            // Mkdirs is called only when the folder is missing.
            if (!DirPictures.Exists())
            {
                DirPictures.Mkdirs();
            }
            
        }

        private void LoadPicture(Java.IO.File ImageFile)
        {
            // Builds the record the same way as the file paths do, using the Java file's name as
            // the attachment name.
            byte[] content = WFAndroidMobile.Helpers.GlobalFileHelper.readFile(ImageFile);

            brivoNorAttachmentList att = new brivoNorAttachmentList();
            att.ProcessID = WorkflowBase.ViewModel_WFTransaction.Transaction.RoutingData.ProcessID;
            att.UniqueID = GetRandomUID();
            att.FileName = ImageFile.Name;
            att.AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            att.Description = "Uploaded from eW mobile";
            att.Attachment = System.Convert.ToBase64String(content);
            att.ObjectState = (int)brivoNorObjectStates.Create;
            att.IsAttachment = true;
            WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList.Add(att);

            LoadData();
        }

        void RecordAudioStart()
        {
            // A new GUID-named file in DirAttachments is used for each recording, so recordings
            // never overwrite one another.
            _file = new Java.IO.File(DirAttachments, string.Format("eWF_Recording_{0}.wav", System.Guid.NewGuid()));

            var path = _file.Path;
            // MediaRecorder needs this order: source, output format, encoder, output file,
            // Prepare, then Start. Calling these out of order throws IllegalStateException. The
            // audio is AMR narrowband inside a 3GPP container.
            _recorder.SetAudioSource(AudioSource.Mic);
            _recorder.SetOutputFormat(OutputFormat.ThreeGpp);
            _recorder.SetAudioEncoder(AudioEncoder.AmrNb);
            _recorder.SetOutputFile(path);
            _recorder.Prepare();
            _recorder.Start();
            // The indicator layout holds the stop button, so it must be visible for the user to
            // end the recording.
            rlRecordingIndicator.Visibility = Android.Views.ViewStates.Visible;
        }
        void RecordAudioStop()
        {
            // Stop finalizes the file, and Reset returns the recorder to its initial state so
            // RecordAudioStart can configure it again.
            _recorder.Stop();
            _recorder.Reset();
            byte[] content = WFAndroidMobile.Helpers.GlobalFileHelper.readFile(_file);

            brivoNorAttachmentList att = new brivoNorAttachmentList();
            att.ProcessID = WorkflowBase.ViewModel_WFTransaction.Transaction.RoutingData.ProcessID;
            att.UniqueID = GetRandomUID();
            att.FileName = _file.Name;
            att.AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            att.Description = "Uploaded from eW mobile";
            att.Attachment = System.Convert.ToBase64String(content);
            att.ObjectState = (int)brivoNorObjectStates.Create;
            att.IsAttachment = true;
            WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList.Add(att);

            LoadData();
            // The indicator is hidden only after the new record has been added and the list
            // rebuilt.
            rlRecordingIndicator.Visibility = Android.Views.ViewStates.Invisible;
        }
        void PlayAudio(string Path)
        {
            // SetDataSource is valid only in the idle state, which the Completion handler restores
            // after each playback.
            _player.SetDataSource(Path);
            _player.Prepare();
            _player.Start();
        }

        /// <summary>
        /// Builds a snapshot of the non-Delete entries, or an empty collection if the view model,
        /// transaction or list is null or the filter throws. A new adapter is built on every call,
        /// so changes to AttachmentList appear only after LoadData runs again.
        /// </summary>
        private void LoadData()
        {
            var attachments = new System.Collections.ObjectModel.ObservableCollection<brivoNorAttachmentList>();
            if (WorkflowBase.ViewModel_WFTransaction != null)
            {
                if (WorkflowBase.ViewModel_WFTransaction.Transaction != null)
                {
                    if (WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList != null)
                    {
                        try
                        {
                            attachments = new System.Collections.ObjectModel.ObservableCollection<brivoNorAttachmentList>(
                                WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList.Where(att => att.ObjectState != (int)brivoNorObjectStates.Delete));
                        }
                        catch (System.Exception ex)
                        {

                        }
                    }
                }
            }
            if (attachments == null)
            {
                attachments = new System.Collections.ObjectModel.ObservableCollection<brivoNorAttachmentList>();
            }
            _adapter = new WFAndroidMobile.Adapters.AttachmentArrayAdapter(Activity,IsnewDocument, attachments);
            // Removing before adding keeps exactly one subscription per handler, even though
            // LoadData runs many times.
            lvAttachments.ItemClick -= lvAttachments_ItemClicked;
            lvAttachments.ItemLongClick -= lvAttachments_ItemLongClick;
            lvAttachments.ItemClick += lvAttachments_ItemClicked;
            lvAttachments.ItemLongClick += lvAttachments_ItemLongClick;

            if (_adapter != null)
            {
                lvAttachments.Adapter = _adapter;
            }
        }
        /// <summary>
        /// Shows a download indicator for the item, then resolves its file name inside
        /// DirAttachments. An existing file is opened directly. Otherwise the content comes from
        /// the record, or from the server when the record has none, and is written to disk and
        /// opened. Any exception is shown as a toast with its message.
        /// </summary>
        private async void downloadFile(int ProcessId, int id)
        {
            try
            {
                brivoNorAttachmentList AttachmentItem = _adapter.GetItem(ProcessId, id);
                _adapter.AddDownloadIndicator(ProcessId, id);
                _adapter.NotifyDataSetInvalidated();
                Java.IO.File file=new Java.IO.File(DirAttachments, AttachmentItem.FileName);
                // Rejects a FileName such as "../x" whose canonical path leaves the attachments
                // folder, then clears the indicator before returning.
                if (!IsInsideFolder(DirAttachments, file))
                {
                    Android.Widget.Toast.MakeText(Activity, "Failed to load attached file", Android.Widget.ToastLength.Short).Show();
                    _adapter.RemoveDownloadIndicator(ProcessId, id);
                    _adapter.NotifyDataSetInvalidated();
                    return;
                }
                if (!file.Exists())
                {
                    brivoNorUserCredentials CurrentUserCredentials = WorkflowBase.CurrentUserCredentials;
                    brivoNorAttachmentList resultAtt = null;
                    //Generated Transaction doesn't have attachment record
                    if (AttachmentItem.Attachment == null)
                    {
                        // A record with no content is fetched from the server with the current
                        // user's credentials.
                        resultAtt = await WorkflowBase.ViewModel_WFTransaction.GetAttachment(CurrentUserCredentials, ProcessId, id);
                    }
                    else
                    {
                        resultAtt = AttachmentItem;
                    }
                    if (resultAtt != null)
                    {
                        var bytesData = System.Convert.FromBase64String(resultAtt.Attachment.ToString());
                        // Builds the same location again from the storage root, so the containment
                        // check is repeated on this path before anything is written.
                        var newPath = IOPath.Combine(Android.OS.Environment.ExternalStorageDirectory + "/Fabrikam/Attachments/", AttachmentItem.FileName);
                        Java.IO.File fileNew = new Java.IO.File(newPath);
                        if (!IsInsideFolder(DirAttachments, fileNew))
                        {
                            throw new Java.IO.IOException("Failed to load attached file");
                        }
                        if (!(fileNew.Exists()))
                        {
                            fileNew.CreateNewFile();
                        }
                        // FileOutputStream truncates any existing file, so the decoded bytes fully
                        // replace its content.
                        var fileoutStream = new Java.IO.FileOutputStream(newPath);
                        fileoutStream.Write(bytesData);
                        fileoutStream.Close();

                        Java.IO.File savedFile = new Java.IO.File(newPath);
                        Helpers.GlobalFileHelper.OpenFile(Activity, savedFile);

                    }
                    else
                    {
                        Android.Widget.Toast.MakeText(Activity, "Failed to load attached file", Android.Widget.ToastLength.Short).Show();
                    }
                }
                else
                {
                    Helpers.GlobalFileHelper.OpenFile(Activity, file);
                }

                _adapter.RemoveDownloadIndicator(ProcessId, id);
                _adapter.NotifyDataSetInvalidated();

            }
            catch (System.Exception ex)
            {
                Android.Widget.Toast.MakeText(Activity, ex.Message ?? "", Android.Widget.ToastLength.Short).Show();
            }
        }
        /// <summary>
        /// Canonical paths resolve ".." segments and symbolic links. The trailing slash stops a
        /// sibling such as "/x/Attachments2/f" from counting as inside "/x/Attachments".
        /// </summary>
        private static bool IsInsideFolder(Java.IO.File folder, Java.IO.File file)
        {
            string basePath = folder.CanonicalPath.TrimEnd('/') + "/";
            return file.CanonicalPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        private int GetRandomUID()
        {
            // A new Random is created on each call; Next returns a value at least the lower bound
            // and below the upper bound, a span of 9000 values.
            Random _rdm = new Random();
            return _rdm.Next(2147473647, 2147482647);
        }
        /// <summary>
        /// Uses the display name from the content query and appends the type's extension when it
        /// has none; for example, "report" or "report." becomes "report.pdf" for a PDF. Without a
        /// display name, it falls back to "filename.&lt;ext&gt;", and then to the last segment of
        /// the URL-decoded URI string.
        /// </summary>
        private string GetFileName(Context context, Uri uri)
        {
            string result = string.Empty;
            string[] projection = { MediaStore.MediaColumns.DisplayName };

            var cursor = context.ContentResolver.Query(uri, projection, null, null, null);
            if (cursor != null)
            {
                try
                {
                    if (cursor.MoveToFirst())
                    {
                        result = cursor.GetString(0);
                    }
                }
                finally
                {
                    // Closed in finally, so the cursor is released even if reading the first row
                    // throws.
                    cursor.Close();
                }
            }

            if (!string.IsNullOrWhiteSpace(result))
            {
                // If the filename doesn't include an extension attempt to add it in
                if (!IOPath.HasExtension(result))
                {
                    result = result.TrimEnd('.') + '.' + Helpers.IOUtil.GetExtensionFromUri(context, uri);
                }

                return result;
            }

            // Attempt to retrieve the extension from the content type property
            string extension = Helpers.IOUtil.GetExtensionFromUri(context, uri);
            if (!string.IsNullOrEmpty(extension))
            {
                return $"filename.{extension}";
            }

            return IOPath.GetFileName(System.Net.WebUtility.UrlDecode(uri.ToString()));
        }
        /// <summary>
        /// Reads the whole file at FullPath and also keeps that path on the record as FilePath. Any
        /// exception is only written to the console, and the list is not rebuilt in that case.
        /// </summary>
        private void Loadfile(Xamarin.Essentials.FileResult fileResult)
        {
            try
            {
                byte[] byteData = System.IO.File.ReadAllBytes(fileResult.FullPath);
                if (byteData != null)
                {
                    brivoNorAttachmentList att = new brivoNorAttachmentList();
                    att.ProcessID = WorkflowBase.ViewModel_WFTransaction.Transaction.RoutingData.ProcessID;
                    att.UniqueID = GetRandomUID();
                    att.FileName = fileResult.FileName;
                    att.AttachedDate = System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                    att.Description = "Uploaded from eW mobile";
                    att.Attachment = System.Convert.ToBase64String(byteData);
                    att.IsAttachment = true;
                    att.ObjectState = (int)brivoNorObjectStates.Create;
                    att.FilePath = fileResult.FullPath;
                    WorkflowBase.ViewModel_WFTransaction.Transaction.AttachmentList.Add(att);
                }
                LoadData();
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message ?? "");
            }
        }
    }
}
