/*
 * Fetches a single workflow user by id and keeps it in User. GetWorkflowUser sends an
 * authenticated GET with a cache-busting query, deserializes the JSON, raises PropertyChanged and
 * returns the user. Any exception, including the one GetStringAsync throws on a non-success
 * status, returns null and leaves User unchanged.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels
{
    public class vmWFUsers : INotifyPropertyChanged
    {
        public brivoNorUser User { get; private set; }


        public async Task<brivoNorUser> GetWorkflowUser(brivoNorUserCredentials user, string UserID)
        {
            try
            {
                // Starts with "&" because the URL already carries "?userid=".
                string noCache = "&noCache=" + Guid.NewGuid().ToString();

                HttpClient httpClient = GenralHelpers.LoadWFHttpClient(user);

                // UserID is inserted unescaped, e.g. "u1" gives "/users?userid=u1&noCache=<guid>".
                Uri requestUri = new Uri(WorkflowBase.BaseURL + "/users?userid=" + UserID + noCache);
                httpClient.BaseAddress = requestUri;

                httpClient.DefaultRequestHeaders.Add("Authorization-Token", user.token);

                string json = await httpClient.GetStringAsync(requestUri);
                if (json == null) return null;

                // A body of JSON null sets User to null, which is returned and announced.
                User = JsonConvert.DeserializeObject<brivoNorUser>(json);
                NotifyPropertyChanged("User");

                return User;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
