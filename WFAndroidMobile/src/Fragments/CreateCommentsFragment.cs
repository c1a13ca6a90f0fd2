/*
 * Shows one comment text box and copies every edit into the shared GlobalHelper._currentComments,
 * where other code can read the current comment.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using WFAndroidMobile.Helpers;
using WFCoreLib;

namespace WFAndroidMobile.Fragments
{
    public class CreateCommentsFragment : Fragment
    {
        private EditText _txtCreateComment;

        /// <summary>
        /// Each new instance clears the shared comment, so text from an earlier screen is not
        /// carried over.
        /// </summary>
        public CreateCommentsFragment()
        {
            GlobalHelper._currentComments = "";
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            HasOptionsMenu = true;
        }

        public override View OnCreateView(LayoutInflater inflator, ViewGroup container, Bundle savedInstanceState)
        {
            // Inflating through a themed wrapper applies the theme chosen by GlobalThemeHelper to
            // this layout.
            var contextThemeWrapper = new ContextThemeWrapper(Activity, GlobalThemeHelper.GetThemeId(Activity));
            var _view = inflator.CloneInContext(contextThemeWrapper).Inflate(Resource.Layout.phRespondLayoutComments, container, false);

            _txtCreateComment = _view.FindViewById<EditText>(Resource.Id.txtCreateComment);
            _txtCreateComment.TextChanged += txtComment_TextChanged;
            return _view;
        }

        private void txtComment_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            var _sender = (EditText)sender;
            if (_sender != null)
            {
                // The shared value is overwritten on each change, so it always holds the box's
                // full current text.
                if (_sender.Text != null)
                {
                    GlobalHelper._currentComments = _sender.Text;
                }
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }
    }
}
