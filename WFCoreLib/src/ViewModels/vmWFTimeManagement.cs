/*
 * Loads the signed-in user's time-management entries from the server. GetTimeManagement sends an
 * authenticated GET, deserializes the JSON into a new TimeManagementCollection, sets IsDataLoaded
 * and raises PropertyChanged. Nothing is caught here, so a network failure, or the exception
 * GetStringAsync throws on a non-success status, reaches the caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels
{
    public class vmWFTimeManagement : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty from the constructor, so bindings have a collection before the first load.
        /// Each load replaces it with a new instance.
        /// </summary>
        public ObservableCollection<brivoNorTimeManagementGet> TimeManagementCollection { get; private set; }
        /// <summary>
        /// Set to true after a load and never reset by this class.
        /// </summary>
        public bool IsDataLoaded { get; private set; }

        public vmWFTimeManagement()
        {
            TimeManagementCollection = new ObservableCollection<brivoNorTimeManagementGet>();
        }

        public async Task<ObservableCollection<brivoNorTimeManagementGet>> GetTimeManagement(brivoNorUserCredentials user)
        {
            HttpClient timeManagemementClient = GenralHelpers.LoadWFHttpClient(user);

            // TickCount counts milliseconds since system start, e.g. 123456 gives
            // "?UselessRandom=123456". Two calls within the same millisecond share a URL, and
            // after about 24.9 days of uptime the value turns negative but still varies.
            Uri requestUri = new Uri(WorkflowBase.BaseURL + "/TimeManagement?UselessRandom=" + Environment.TickCount); //will stop time management from being cached
            timeManagemementClient.BaseAddress = requestUri;

            // The token goes in a custom Authorization-Token header, not the standard
            // Authorization header.
            timeManagemementClient.DefaultRequestHeaders.Add("Authorization-Token", user.token);
            string timeManagementString = await timeManagemementClient.GetStringAsync(requestUri);

            // A null string returns before the collection or IsDataLoaded is touched.
            if (timeManagementString == null) { return null; }

            // A body of JSON null yields a null collection, yet IsDataLoaded still becomes true.
            TimeManagementCollection = JsonConvert.DeserializeObject<ObservableCollection<brivoNorTimeManagementGet>>(timeManagementString);
            IsDataLoaded = true;
            NotifyPropertyChanged("TimeManagementCollection");
            return TimeManagementCollection;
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
