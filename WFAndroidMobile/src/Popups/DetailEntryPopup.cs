/*
 * Builds a screen whose content is a nested layout holding a heading, an empty scroll view and a
 * button, and uses that button to show and hide a popup window. OnCreate has to run before any
 * click, because the click handler uses the popup and the anchor layout that it creates. The
 * _entryClicked flag alternates on each click: the first click shows the popup, the next dismisses
 * it, and so on.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;

namespace WFAndroidMobile.Popups
{
    public class DetailEntryPopup : FragmentActivity
    {
        private PopupWindow _entryPopup;
        private RelativeLayout _background;
        private RelativeLayout _popupBackground;
        private ScrollView _scroller;
        private TextView _heading;
        private LinearLayout _fieldList;
        private ImageButton _saveButton;
        private Button _tempButton;
        private Android.Views.ViewGroup.LayoutParams _mainLayout;
        /// <summary>
        /// True means the next click shows the popup; false means the popup is showing and the next
        /// click dismisses it.
        /// </summary>
        private bool _entryClicked = true;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            //Basic Layout
            _entryPopup = new PopupWindow(this);
            _background = new RelativeLayout(this);
            _popupBackground = new RelativeLayout(this);
            _scroller = new ScrollView(this);
            _heading = new TextView(this);
            _fieldList = new LinearLayout(this);
            _saveButton = new ImageButton(this);
            _tempButton = new Button(this);

            _tempButton.Text = "Click Me";
            _tempButton.Click += _tempButton_Click;

            //Render the Popup
            _mainLayout = new Android.Views.ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            _heading.Text = "Blah!!!";

            _popupBackground.AddView(_heading, _mainLayout);
            _popupBackground.AddView(_scroller, _mainLayout);
            _popupBackground.AddView(_tempButton, _mainLayout);
            // _background is the anchor that ShowAtLocation uses, so it has to be built before any
            // click, and it is the screen's content, which puts the anchor in the window.
            _background.AddView(_popupBackground, _mainLayout);
            SetContentView(_background);
        }

        private void _tempButton_Click(object sender, EventArgs e)
        {
            if (_entryClicked)
            {
                _entryPopup.ShowAtLocation(_background, Android.Views.GravityFlags.Center, 10, 10);
                // After the popup is shown with a 10, 10 offset from center, Update moves it to x
                // 50, y 50 and sizes it to 300 by 200 pixels.
                _entryPopup.Update(50, 50, 300, 200);
                _entryClicked = false;
            }
            else
            {
                _entryPopup.Dismiss();
                _entryClicked = true;
            }
        }
    }
}
