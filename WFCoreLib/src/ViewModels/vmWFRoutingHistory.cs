/*
 * Loads a document's routing history from the workflow API into an observable collection and posts
 * document updates back to the transaction endpoint. LoadData just awaits GetRoutingHistory and
 * discards its return value, so the result reaches the UI through the RoutingHistory property and
 * its change notification.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace WFCoreLib.ViewModels
{
    public class vmWFRoutingHistory : INotifyPropertyChanged
    {
        public ObservableCollection<brivoNorRoutingHistory> RoutingHistory { get; private set; }
        public bool IsDataLoaded { get; private set; }

        public async Task LoadData(brivoNorUserCredentials user, string RoutingID)
        {

            await GetRoutingHistory(user, RoutingID);
        }

        /// <summary>
        /// Sets SaveAction on the caller's object before serializing it, then posts to
        /// /transaction/{RoutingID}. The body is returned for any status code, and the method
        /// returns null only when an exception is thrown.
        /// </summary>
        public async Task<string> PutRoutingHistory(brivoNorUserCredentials user, dmWFPOSDocument DocumentUpdate, int Action)
        {
            try
            {

                DocumentUpdate.SaveAction = Action;
                var json = JsonConvert.SerializeObject(DocumentUpdate);


                HttpContent httpContent = new StringContent(json);
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpClient http = GenralHelpers.LoadWFHttpClient(user);
                http.DefaultRequestHeaders.Add("Authorization-Token", user.token);

                var uri = new Uri(WorkflowBase.BaseURL + "/transaction/" + DocumentUpdate.RoutingData.RoutingID);


                http.BaseAddress = uri;

                var response = await http.PostAsync(uri, httpContent);
                var responsestring = await response.Content.ReadAsStringAsync();
                if (responsestring == null)
                {
                    return null;
                }

                NotifyPropertyChanged("POSDocument");
                return responsestring;
            }
            catch (Exception ex)
            {
                return null;

            }
        }

        /// <summary>
        /// Any failure returns null and leaves RoutingHistory and IsDataLoaded as they were.
        /// </summary>
        public async Task<ObservableCollection<brivoNorRoutingHistory>> GetRoutingHistory(brivoNorUserCredentials user, string RoutingID)
        {
            try
            {
                HttpClient http = GenralHelpers.LoadWFHttpClient(user);
                // The tick-count query value makes each URL differ, and together with the
                // Cache-Control header below it keeps a cached reply from being served.
                var uri = new Uri(WorkflowBase.BaseURL + "/routingHistory/" + RoutingID + "?UselessRandom=" + System.Environment.TickCount);

                http.BaseAddress = uri;

                http.DefaultRequestHeaders.Add("Authorization-Token", user.token);
                http.DefaultRequestHeaders.Add("Cache-Control", "max-age=0");

                var response = await http.GetStringAsync(uri);
                if (response == null)
                {
                    return null;
                }
                RoutingHistory = JsonConvert.DeserializeObject<ObservableCollection<brivoNorRoutingHistory>>(response);
                IsDataLoaded = true;
                NotifyPropertyChanged("RoutingHistory");
                return RoutingHistory;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
