/*
 * Fetches the user's inbox summary from the web API and turns each entry into a tile holding its
 * process name and total item count. LoadData awaits GetInbox, which sets InboxItems. It then
 * calls BuildTileInfo, which sets InboxTileItems and IsDataLoaded, so calling GetInbox alone
 * produces no tiles.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels
{
    public class vmWFInboxItems : INotifyPropertyChanged
    {
        public ObservableCollection<brivoNorInboxItem> InboxItems { get; private set; }
        public ObservableCollection<dmInboxTileInfo> InboxTileItems { get; private set; }
        public bool IsDataLoaded { get; private set; }

        public async Task LoadData(brivoNorUserCredentials UserCredentials)
        {

            InboxItems=await GetInbox(UserCredentials);
            BuildTileInfo(InboxItems);
        }
        /// <summary>
        /// Only clears the flag; InboxItems and InboxTileItems keep their contents.
        /// </summary>
        public void Reset()
        {
            IsDataLoaded = false;
        }

        /// <summary>
        /// Only WebException is caught, so other exceptions from GetStringAsync or the JSON parse
        /// propagate to the caller of LoadData.
        /// </summary>
        public async Task<ObservableCollection<brivoNorInboxItem>> GetInbox(brivoNorUserCredentials user)
        {
            try
            {

                //prevent caching at web API Layer
                string noCache = "?nocache=" + Guid.NewGuid().ToString();

                HttpClient http = GenralHelpers.LoadWFHttpClient(user);

                var uri = new Uri(WorkflowBase.BaseURL + "/inbox" + noCache);

                http.BaseAddress = uri;
                http.DefaultRequestHeaders.Add("Authorization-Token", user.token);

                var response = await http.GetStringAsync(uri);
                if (response == null)
                {
                    return null;
                }
                InboxItems = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<brivoNorInboxItem>>(response);
                NotifyPropertyChanged("InboxItems");
                return InboxItems;
            }
            catch (WebException WbEx)
            {
                return null;
            }
        }

        /// <summary>
        /// A null list gives an empty tile collection with no notification, and IsDataLoaded stays
        /// unchanged. The parameter hides the property of the same name.
        /// </summary>
        private void BuildTileInfo(ObservableCollection<brivoNorInboxItem> InboxItems)
        {
            InboxTileItems = new ObservableCollection<dmInboxTileInfo>();
            if (InboxItems != null)
            {
                foreach (var inboxItem in InboxItems)
                {
                    var newtile = new dmInboxTileInfo();
                    newtile.ProcessName = inboxItem.ProcessName;
                    // The count is the sum of the three urgency buckets; for example, High 2,
                    // Medium 1 and Low 0 give 3.
                    newtile.ProcessItemCount = (inboxItem.High + inboxItem.Medium + inboxItem.Low);
                    InboxTileItems.Add(newtile);

                }
                IsDataLoaded = true;
                NotifyPropertyChanged("InboxTileItems");
            }
        }


        #region Dto

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion


    }
}
