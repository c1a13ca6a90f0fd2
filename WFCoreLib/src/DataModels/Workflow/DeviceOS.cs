/*
 * Two int-backed enums; DeviceOS lists its cases out of numeric order, which leaves their values
 * unchanged.
 */
namespace WFCoreLib.DataModels.Workflow
{
    /// <summary>
    /// Device Operating System
    /// </summary>
    public enum DeviceOS
    {
        Phone8 = 3,
        Surface = 4,
        AppleIOS = 2,
        Android = 1,
        Web = 99
    }

    public enum DeviceOSCompatibility
    {
        /// <summary>
        /// Compatible is 0, so default(DeviceOSCompatibility) is Compatible rather than Unknown.
        /// </summary>
        Compatible = 0,
        eWorkflowVersionNotFound = 1,
        AppVersionNotFound = 2,
        AppMustBeUpdated = 3,
        eWorkflowMustBeUpdated = 4,
        Unknown = 99
    }
}
