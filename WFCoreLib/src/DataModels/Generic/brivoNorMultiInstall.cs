/*
 * Plain record of one installation; because InstallationID is a short, ids stop at 32767.
 */
namespace WFCoreLib.DataModels.Generic
{
    public class brivoNorMultiInstall
    {
        public short InstallationID { get; set; }
        public string InstallName { get; set; }
        public string ApiUrl { get; set; }
    }
}
