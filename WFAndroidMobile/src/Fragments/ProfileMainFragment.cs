/*
 * Shows the signed-in user's profile from WorkflowBase.ViewModel_UserProfile in editable fields
 * and saves it through the Save menu item. LoadData fills the fields when the activity is created.
 * Tapping the picture opens an image chooser, and a picked image is shown and flagged for upload.
 * SaveData copies every field back into the loaded profile object, encodes the picture only when
 * it was changed, and sends the profile with the current credentials through PutUserProfile,
 * reporting a failure in a toast.
 */
using Android.OS;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using WFCoreLib;
using WFCoreLib.DataModels.Workflow;
using WFAndroidMobile.Helpers;
using Android.Graphics;
using WFAndroidMobile.Activities;

namespace WFAndroidMobile.Fragments
{
    public class ProfileMainFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// LoadData or SaveData caches this on first use; the toast shown after the save's await
        /// uses this reference instead of the Activity property.
        /// </summary>
        private Activity _activity;

        TextView lblContactName;
        EditText txtEmail;
        EditText txtPhone1;
        EditText txtPhone2;
        EditText txtlExtension;
        EditText txtFax;
        EditText txtDept;
        EditText txtLocation;

        ImageButton imgContact;
        
        /// <summary>
        /// Set only when an image pick returns Ok, so SaveData re-encodes the picture only after
        /// the user has picked a new one.
        /// </summary>
        bool boolImageUpdated;

        /// <summary>
        /// The profile object the fields were loaded from; SaveData writes the edited values back
        /// into it.
        /// </summary>
        brivoNorUser user;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view;

            view = inflater.Inflate(Resource.Layout.Profile, container, false);

            imgContact = (ImageButton)view.FindViewById(Resource.Id.imgContact);
            lblContactName = (TextView)view.FindViewById(Resource.Id.lblContactName);

            txtEmail = (EditText)view.FindViewById(Resource.Id.txtEmail);
            txtPhone1 = (EditText)view.FindViewById(Resource.Id.txtPhone1);
            txtPhone2 = (EditText)view.FindViewById(Resource.Id.txtPhone2);
            txtlExtension = (EditText)view.FindViewById(Resource.Id.txtlExtension);
            txtFax = (EditText)view.FindViewById(Resource.Id.txtFax);
            txtDept = (EditText)view.FindViewById(Resource.Id.txtDept);
            txtLocation = (EditText)view.FindViewById(Resource.Id.txtLocation);

            imgContact.Click += imgContact_Click;

            return view;

        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            LoadData();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.profile, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.mnuSave:
                    SaveData();
                    // SaveData is async void and returns to this line once its save call is
                    // pending, while the progress dialog is still shown.
                    return false;
            }

            return base.OnOptionsItemSelected(item);

        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled pick leaves the image and flag untouched.
            if (resultCode == (int)Result.Ok)
            {
                // data.Data is the content URI of the picked image.
                imgContact.SetImageURI(data.Data);
                boolImageUpdated = true;
            }
        }

        private void imgContact_Click(object sender, System.EventArgs e)
        {
            Intent i = new Intent();
            i.SetType("image/*");
            i.SetAction(Intent.ActionGetContent);

            // The chooser accepts any image type, and its result comes back to OnActivityResult.
            StartActivityForResult(Intent.CreateChooser(i, "Select photo"), 0);
        }

        private void LoadData()
        {
            if (_activity == null)
            {
                _activity = Activity;
            }

            user = WorkflowBase.ViewModel_UserProfile.UserProfile;

            // The button's image is replaced only when the stored picture string yields a bitmap;
            // otherwise the button keeps its current image.
            var image = GlobalHelper.GetImagefromString(user.Picture);
            if (image != null)
            {
                imgContact.SetImageBitmap(image);
            }
            lblContactName.Text = user.FullName;

            txtEmail.Text = user.Email;
            txtPhone1.Text = user.Phone1;
            txtPhone2.Text = user.Phone2;
            txtlExtension.Text = user.Extension;
            txtFax.Text = user.FaxNumber;
            txtDept.Text = user.Department;
            txtLocation.Text = user.Location;
        }

        /// <summary>
        /// async void: the caller returns before the save completes, so the result is shown here.
        /// </summary>
        private async void SaveData()
        {

            if (_activity == null)
            {
                _activity = Activity;
            }

            GlobalHelper.ShowProgressDialog(_activity);

            // Falls back to the view model's profile when LoadData has not run.
            if (user == null)
            {
                user = WorkflowBase.ViewModel_UserProfile.UserProfile;
            }

            // The name comes from a TextView, so this writes back the name that LoadData
            // displayed.
            user.FullName = lblContactName.Text;
            user.Email = txtEmail.Text;
            user.Phone1 = txtPhone1.Text;
            user.Phone2 = txtPhone2.Text;
            user.Extension = txtlExtension.Text;
            user.FaxNumber = txtFax.Text;
            user.Department = txtDept.Text;
            user.Location = txtLocation.Text;

            if (boolImageUpdated == true)
            {
                // Reads the image back from the button's drawable as a BitmapDrawable and stores
                // it in Picture in the string form made by GlobalHelper.GetStringFromImage.
                user.Picture = GlobalHelper.GetStringFromImage(((Android.Graphics.Drawables.BitmapDrawable)imgContact.Drawable).Bitmap);
            }

            var credentials = WorkflowBase.CurrentUserCredentials;

            // PutUserProfile catches its own failures: it answers "OK" once saved, the server's
            // text (which may be empty) when it refuses and null when the call fails.
            var saveResult = await WorkflowBase.ViewModel_UserProfile.PutUserProfile(credentials, user);

            // Hidden before any toast, whether the save succeeded or failed.
            GlobalHelper.HideProgressDialog();

            // The host activity has no error dialog, so a save that did not go through says so in
            // a toast.
            if (saveResult != "OK")
            {
                Toast.MakeText(_activity, string.IsNullOrEmpty(saveResult) ? "The profile could not be saved." : saveResult, ToastLength.Long).Show();
            }
        }

    }
}
