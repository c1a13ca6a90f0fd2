/*
 * Fetches the list of multi-install servers from the MultiInstallURL endpoint and keeps it in
 * servers. loadMultiServers gets an HttpClient for the user from GenralHelpers.LoadWFHttpClient
 * and sends a GET with a cache-busting query. On success it deserializes the JSON body into
 * servers, raises PropertyChanged and returns the list. On a failed status or any exception it
 * returns null and leaves servers as it was.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;


namespace WFCoreLib.ViewModels.Generic
{
    public class vmWFMultiServers
    {
        /// <summary>
        /// Starts as an empty list from the constructor. Each successful load replaces the whole
        /// list rather than appending to it.
        /// </summary>
        public List<brivoNorMultiInstall> servers { get; set; }
        public vmWFMultiServers()
        {
            servers = new List<brivoNorMultiInstall>();
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local before the null check, so an unsubscribe on another
        /// thread between the check and the call cannot make it null.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public async Task<List<brivoNorMultiInstall>> loadMultiServers(brivoNorUserCredentials userObject)
        {
            try
            {
                // A fresh GUID makes every request URL unique, e.g.
                // ".../multiinstall?noCache=<guid>", so no cache along the way can answer with an
                // earlier list.
                string noCache = "?noCache=" + Guid.NewGuid().ToString();
                HttpClient httpClient = GenralHelpers.LoadWFHttpClient(userObject);

                Uri route = new Uri(WorkflowBase.MultiInstallURL + "/multiinstall" + noCache);
                httpClient.BaseAddress = route;

                HttpResponseMessage getas = await httpClient.GetAsync(route);

                if (getas.IsSuccessStatusCode)
                {
                    // A body of JSON null sets servers to null, and that null is returned even
                    // though the status was a success.
                    servers = JsonConvert.DeserializeObject<List<brivoNorMultiInstall>>(await getas.Content.ReadAsStringAsync());
                    NotifyPropertyChanged("servers");
                    return servers;
                }
                else
                {
                    // Callers get null both here and from the catch, so they cannot tell an HTTP
                    // error from an exception.
                    return null;
                }
            } 
            catch ( Exception e)
            {
                return null;
            }
        }
    }
}
