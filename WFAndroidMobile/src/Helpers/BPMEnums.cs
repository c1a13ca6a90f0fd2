/*
 * Enumerations for form orientation, SDK level, form factor and block position; GlobalHelper
 * supplies FormSDK and FormFactor values.
 */
namespace WFAndroidMobile.Helpers {
    public enum FormOrientation {
        FORM_ORIENTATION_LANDSCAPE,
        FORM_ORIENTATION_PORTRAIT
    }
    public enum FormSDK {
        SDK_NOT_DEFINED,
        SDK_NOT_SUPPORTED,
        SDK_GINGERBREAD,
        SDK_HONEYCOMB,
        SDK_ICS,
        SDK_JELLY_BEAN
    }
    public enum FormFactor {
        FORM_FACTOR_PHONE,
        FORM_FACTOR_TABLET
    }
    /// <summary>
    /// Starts at one, so a default value of zero matches no named member.
    /// </summary>
    public enum BlockPosition {
        HeaderList = 1,
        Grid = 2,
        UnAssigned = 3
    }
}
