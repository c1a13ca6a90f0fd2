/*
 * Plain holder that pairs a server name and URL with a username and password; it has no logic.
 */
namespace WFCoreLib.DataModels.Generic
{
    public class brivoNorDemoServers
    {
        public string ServerName { get; set; }
        public string ServerUrl { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
