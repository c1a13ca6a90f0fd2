/*
 * Declares a plain refresh callback; TimeManagementActivity.RefreshData matches its signature.
 */
using System;

namespace WFAndroidMobile.Events {
    public delegate void RefreshData(object sender, EventArgs e);
}
