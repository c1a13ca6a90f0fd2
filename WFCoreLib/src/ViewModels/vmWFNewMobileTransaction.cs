/*
 * Posts a newly created sundry mobile transaction as JSON to the workflow API's /transaction
 * endpoint, authorized with the user's token.
 */
using ValsaBex.WP8.Workflow.DataModels;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;


namespace WFCoreLib.ViewModels
{
    public class vmWFNewMobileTransaction : INotifyPropertyChanged
    {
        /// <summary>
        /// Has no try block, so network and serialization exceptions reach the caller. The response
        /// body is read and then dropped, so callers learn only whether the call threw.
        /// </summary>
        public async Task RouteCreatedDocument(brivoNorUserCredentials user, brivoNorNewSundryMobile newMobileTransaction)
        {

            var json = JsonConvert.SerializeObject(newMobileTransaction);

            HttpContent httpContent = new StringContent(json);
            httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            HttpClient http = GenralHelpers.LoadWFHttpClient(user);
            http.DefaultRequestHeaders.Add("Authorization-Token", user.token);

            var uri = new Uri(WorkflowBase.BaseURL + "/transaction"); 

            http.BaseAddress = uri;

            var respone = await http.PostAsync(uri, httpContent);

            var responseJson = await respone.Content.ReadAsStringAsync();


        }




        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
