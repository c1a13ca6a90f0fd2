/*
 * A view pager whose swiping can be switched off at run time through SwipeEnabled, which every
 * constructor sets to true. While it is false, both touch overrides return false without reaching
 * the base pager, so it neither takes touches from its children nor pages on drags.
 */
using System;
using Android.Runtime;
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using AndroidXViewPager = AndroidX.ViewPager.Widget.ViewPager;
using Android.Widget;

namespace WFAndroidMobile.Views
{
    public class ExtendedViewPager : AndroidXViewPager
    {
        private Context _context;

        public bool SwipeEnabled { get; set; }

        public ExtendedViewPager(Context context) : base(context)
        {
            SwipeEnabled = true;
            _context = context;
        }

        public ExtendedViewPager(Context context, IAttributeSet attr) : base(context, attr)
        {
            SwipeEnabled = true;
            _context = context;
        }

        /// <summary>
        /// Runtime wrapper constructor: no context is passed here, so _context stays null.
        /// </summary>
        public ExtendedViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            SwipeEnabled = true;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return SwipeEnabled && base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return SwipeEnabled && base.OnTouchEvent(e);
        }
    }
}
