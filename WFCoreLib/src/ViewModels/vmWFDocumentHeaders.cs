/*
 * Fetches workflow document headers from the web API, keeps them in observable collections for
 * data binding, and lets the UI sort and search them. Both GetDocumentHeaders overloads get a
 * client from the helper, attach the user's token, deserialize the JSON reply and raise
 * PropertyChanged. The overload without a process id fills DocumentHeaderSummary with
 * processId=-1, and the other fills DocumentHeaders. SortItems reorders DocumentHeaders, while
 * SearchDocumentHeaders filters DocumentHeaderSummary, so a search finds nothing until the summary
 * has loaded. PutInboxitems posts an updated document back to the transaction endpoint for its
 * routing id, and the network methods report a caught exception as a null result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels
{
    public class vmWFDocumentHeaders : INotifyPropertyChanged
    {

        #region Properties

        /// <summary>
        /// The process-specific load and SortItems replace this collection with a new one, so
        /// bindings must react to its PropertyChanged and not only to its CollectionChanged.
        /// </summary>
        public ObservableCollection<brivoNorDocumentHeaderData> DocumentHeaders { get; set; }
        /// <summary>
        /// Filled by the summary load and used as the only source for SearchDocumentHeaders.
        /// </summary>
        public ObservableCollection<brivoNorDocumentHeaderData> DocumentHeaderSummary { get; private set; }

        /// <summary>
        /// Set after either load succeeds; nothing in this class sets it back to false.
        /// </summary>
        public bool IsDataLoaded { get; private set; }

        /// <summary>
        /// Ascending is 1, so Descending is 2; SortItems treats any value other than Ascending as
        /// descending.
        /// </summary>
        public enum SortOrder { Ascending = 1, Descending }

        /// <summary>
        /// None matches no case in SortItems, so choosing it leaves the list unchanged.
        /// </summary>
        public enum SortField
        {
            None = 0,
            Duration,
            Urgency,
            DocumentDescription,
            Originator,
            DocumentNumber
        }


        #endregion

        #region Begin Methods
        public vmWFDocumentHeaders()
        {
            DocumentHeaders = new ObservableCollection<brivoNorDocumentHeaderData>();
            DocumentHeaderSummary = new ObservableCollection<brivoNorDocumentHeaderData>();

        }
        /// <summary>
        /// Loads the inbox with processId=-1 into DocumentHeaderSummary. Any exception, including
        /// the one GetStringAsync throws on an HTTP error status or a JSON parse error, is caught
        /// and yields null, leaving the previous summary and IsDataLoaded as they were.
        /// </summary>
        public async Task<ObservableCollection<brivoNorDocumentHeaderData>> GetDocumentHeaders(brivoNorUserCredentials user)
        {
            try
            {
                //prevent caching at web API Layer
                string noCache = "&noCache=" + Guid.NewGuid().ToString();

                HttpClient http = GenralHelpers.LoadWFHttpClient(user);
                var uri = new Uri(WorkflowBase.BaseURL + "/inbox?processId=-1" + noCache);

                // BaseAddress is set to the full request URI, and the same absolute URI is passed
                // to GetStringAsync below.
                http.BaseAddress = uri;
                http.DefaultRequestHeaders.Add("Authorization-Token", user.token);

                var response = await http.GetStringAsync(uri);
                if (response == null)
                {
                    return null;
                }
                // The property gets a new instance rather than being refilled, so the Clear done
                // in LoadData acted on the old instance.
                DocumentHeaderSummary = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<brivoNorDocumentHeaderData>>(response);
                IsDataLoaded = true;
                NotifyPropertyChanged("DocumentHeaderSummary");
                return DocumentHeaderSummary;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the same request as the summary overload, but with ProcessID inserted into the
        /// query string unchanged, and stores the result in DocumentHeaders. For ProcessID "7" the
        /// query becomes ?processId=7 followed by the noCache value.
        /// </summary>
        public async Task<ObservableCollection<brivoNorDocumentHeaderData>> GetDocumentHeaders(brivoNorUserCredentials user, string ProcessID)
        {
            try
            {
                //prevent caching at web API Layer
                string noCache = "&noCache=" + Guid.NewGuid().ToString();

                HttpClient http = GenralHelpers.LoadWFHttpClient(user);

                var uri = new Uri(WorkflowBase.BaseURL + "/inbox?processId=" + ProcessID + noCache);

                http.BaseAddress = uri;
                http.DefaultRequestHeaders.Add("Authorization-Token", user.token);

                var response = await http.GetStringAsync(uri);
                if (response == null)
                {
                    return null;
                }
                DocumentHeaders = Newtonsoft.Json.JsonConvert.DeserializeObject<ObservableCollection<brivoNorDocumentHeaderData>>(response);
                IsDataLoaded = true;
                NotifyPropertyChanged("DocumentHeaders");
                return DocumentHeaders;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes Action into DocumentUpdate.SaveAction, which changes the caller's object, then
        /// posts it as JSON to /transaction/{RoutingID}. PostAsync does not throw on a non-success
        /// status, so the response body is returned whatever the status code. Only an exception,
        /// such as a null RoutingData or a network failure, gives null.
        /// </summary>
        public async Task<string> PutInboxitems(brivoNorUserCredentials user, dmWFPOSDocument DocumentUpdate, int Action)
        {
            try
            {

                DocumentUpdate.SaveAction = Action;
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(DocumentUpdate);
                var uri = new Uri(WorkflowBase.BaseURL + "/transaction/" + DocumentUpdate.RoutingData.RoutingID);

                HttpContent httpContent = new StringContent(json);
                httpContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                HttpClient http = GenralHelpers.LoadWFHttpClient(user);
                http.DefaultRequestHeaders.Add("Authorization-Token", user.token);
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
        /// Builds a sorted sequence for the chosen field and direction, then copies it into a new
        /// collection. OrderBy is a stable sort, so headers with equal keys keep their previous
        /// relative order.
        /// </summary>
        public void SortItems(SortField Field, SortOrder SortOrder)
        {

            IEnumerable<brivoNorDocumentHeaderData> sortedDocumentHeaders = null;

            switch (Field)
            {
                case SortField.Duration:
                    if (SortOrder == SortOrder.Ascending)
                    {
                        // Duration keys pass through Convert.ToInt32, so they compare as integers.
                        // The query is deferred, so the conversion and any exception it throws
                        // happen in the copy loop below, which nothing here catches.
                        sortedDocumentHeaders = DocumentHeaders.OrderBy(item => Convert.ToInt32(item.Duration));
                    }
                    else
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderByDescending(item => Convert.ToInt32(item.Duration));
                    }
                    break;

                case SortField.Urgency:
                    if (SortOrder == SortOrder.Ascending)
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderBy(item => item.Urgency);
                    }
                    else
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderByDescending(item => item.Urgency);
                    }
                    break;

                case SortField.DocumentDescription:
                    if (SortOrder == SortOrder.Ascending)
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderBy(item => item.DocDesc);
                    }
                    else
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderByDescending(item => item.DocDesc);
                    }
                    break;

                case SortField.Originator:
                    if (SortOrder == SortOrder.Ascending)
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderBy(item => item.Created);
                    }
                    else
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderByDescending(item => item.Created);
                    }
                    break;

                case SortField.DocumentNumber:
                    if (SortOrder == SortOrder.Ascending)
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderBy(item => item.Info1Value);
                    }
                    else
                    {
                        sortedDocumentHeaders = DocumentHeaders.OrderByDescending(item => item.Info1Value);
                    }
                    break;


                default:
                    break;
            }

            // The sequence is null only for None or an undefined enum value, and then
            // DocumentHeaders and its notifications are left untouched.
            if (sortedDocumentHeaders != null)
            {
                // A new instance is needed because sortedDocumentHeaders still enumerates the old
                // collection, and clearing that collection first would leave nothing to copy.
                DocumentHeaders = new ObservableCollection<brivoNorDocumentHeaderData>();
                foreach (var documentHeader in sortedDocumentHeaders)
                {
                    DocumentHeaders.Add(documentHeader);
                }
                NotifyPropertyChanged("DocumentHeaders");
            }
            return;


        }


        #endregion


        #region Dto
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Clears the current list first so bound views empty at once. If the fetch then fails, the
        /// list stays empty, because GetDocumentHeaders assigns only on success.
        /// </summary>
        public async Task LoadData(brivoNorUserCredentials user, string ProcessID)
        {
            DocumentHeaders.Clear();
            await GetDocumentHeaders(user, ProcessID);
        }

        public async Task LoadData(brivoNorUserCredentials user)
        {
             DocumentHeaderSummary.Clear();
            await GetDocumentHeaders(user);
        }

        /// <summary>
        /// Keeps each summary header where the ToString of any public property contains searchText,
        /// ignoring case. The break adds a header only once even when several properties match; for
        /// example "ab" matches a DocDesc of "Lab Order". An empty searchText matches every header
        /// that has a non-null property, and a null searchText throws.
        /// </summary>
        public async Task<ObservableCollection<brivoNorDocumentHeaderData>> SearchDocumentHeaders(string searchText)
        {
            Type t = typeof(brivoNorDocumentHeaderData);
            ObservableCollection<brivoNorDocumentHeaderData> searchResult = new ObservableCollection<brivoNorDocumentHeaderData>();
            PropertyInfo[] props = t.GetProperties();

            foreach (brivoNorDocumentHeaderData documentHeader in DocumentHeaderSummary)
            {
                foreach (PropertyInfo pi in props)
                {
                    var val = pi.GetValue(documentHeader, null);
                    if (val != null && (val.ToString().ToLower().IndexOf(searchText.ToLower()) >= 0))
                    {
                        searchResult.Add(documentHeader);
                        break;
                    }
                }
            }

            return searchResult;
        } 
        #endregion

    }
}
