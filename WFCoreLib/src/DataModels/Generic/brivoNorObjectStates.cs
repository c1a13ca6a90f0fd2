/*
 * Five states numbered 0 to 4; Create, at 0, is the default value.
 */
namespace WFCoreLib.DataModels.Generic
{
    public enum brivoNorObjectStates
    {
        Create = 0,
        Update = 1,
        Delete = 2,
        Unchanged = 3,
        Link = 4
    }
}
