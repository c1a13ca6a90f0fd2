using WFCoreLib.DataModels.Generic;

namespace WFCoreLib.DataModels.Enums
{
    /// <summary>
    /// The object states under the names the attachment screen uses; the numbers are those of
    /// brivoNorObjectStates.
    /// </summary>
    public enum DataObjectState
    {
        Created = brivoNorObjectStates.Create,
        Deleted = brivoNorObjectStates.Delete
    }
}
