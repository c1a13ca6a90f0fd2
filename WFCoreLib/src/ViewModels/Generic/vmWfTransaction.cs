/*
 * Fetches workflow transactions, the user list, new-transaction types and attachments from the
 * workflow server, and keeps the loaded results for binding. Every request builds its own client
 * through GenralHelpers.LoadWFHttpClient and adds the user's token as an Authorization-Token
 * header. Every request except the attachment fetch also adds a random noCache query value, so
 * each URL is distinct. GetTransaction and CreateTransaction also call GetUsers, so Users is
 * refreshed with each load, and SortTransactionDetailRows reorders rows of the Transaction stored
 * by one of them. Request failures are caught and come back as null, or as an empty list from
 * GetUsers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels.Generic
{
    public class vmWFTransaction : INotifyPropertyChanged
    {
        private brivoNorTransaction _transaction;
        /// <summary>
        /// Filled by GetTransactionTypes; as a plain field, replacing it raises no PropertyChanged.
        /// </summary>
        public ObservableCollection<brivoNorNewTransactionType> AvailableTransactionTypes;
        public IEnumerable<brivoNorUser> Users { get; private set; }

        /// <summary>
        /// Set in OnPropertyChanged to the number of handlers subscribed at the last notification;
        /// it stays 0 until a notification is raised with a subscriber present.
        /// </summary>
        public int PropertyChangedEventHandlerCount = 0;

        /// <summary>
        ///     Contains property <see cref="brivoNorTransaction" />.
        /// </summary>
        public brivoNorTransaction Transaction
        {
            get { return _transaction; }
            // Private, so the methods of this class are the only writers; a value equal by Equals
            // to the current one is ignored and raises no notification.
            private set
            {
                if (Equals(value, _transaction)) return;
                _transaction = value;
                OnPropertyChanged("Transaction");
            }
        }

        /// <summary>
        ///     Indicates whether data has been loaded from the server.
        /// </summary>
        public bool IsDataLoaded { get; private set; }



        /// <summary>
        /// Gets a specific Transaction for viewing from the server
        /// </summary>
        /// <param name="user">WFUser object must contain SecurityToken obtained with successful authentication</param>
        /// <param name="RoutingID">Routing Id of the transaction to load</param>
        /// <param name="FormID">Form Id of the transaction to load</param>
        /// <returns>Fills the Transaction object or returns null value on error</returns>
        public async Task<brivoNorTransaction> GetTransaction(brivoNorUserCredentials user, string RoutingID, string FormID)
        {
            try
            {
                // The query already has parameters, hence the leading ampersand; a new Guid gives
                // each call a distinct URL.
                var cacheBuster = "&noCache=" + Guid.NewGuid();
                var client = GenralHelpers.LoadWFHttpClient(user);
                // RoutingID and FormID are inserted as given, so they must already be valid in a
                // query string.
                var url = new Uri(WorkflowBase.BaseURL + "/transaction?routingId=" + RoutingID + "&formId=" + FormID + cacheBuster);
                client.BaseAddress = url;
                client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
                var json = await client.GetStringAsync(url);
                var transaction = JsonConvert.DeserializeObject<brivoNorTransaction>(json);

                // Row cells are then copied from the raw JSON into the deserialized rows with
                // addKeyValue, matched by block index i and row index j, so the deserialized
                // Blocks and Rows must line up with the JSON arrays or the indexing throws.
                var _form = JObject.Parse(json);
               
                for (var i =0; i<transaction.Form.Blocks.Count;i++) 
                {
                    var _rows = (JArray)JObject.Parse(_form["Form"]["Blocks"][i].ToString())["Rows"];
                    for (var j = 0; j< _rows.Count; j++)
                    {
                        // Each JSON property of a row becomes one key; its value is stored as
                        // text, so a string comes through without quotes and a nested object as
                        // its JSON.
                        foreach (JProperty row in _rows[j])
                        {
                            transaction.Form.Blocks[i].Rows[j].addKeyValue(row.Name, row.Value.ToString()); 
                        }
                    }
                }
              

                // Users is loaded before Transaction is assigned, so handlers notified by the
                // Transaction setter already see the matching user list.
                Users = await GetUsers(user);
                IsDataLoaded = true;
                Transaction = transaction;
                return Transaction;
            }
            catch (Exception e)
            {
                // A response without Form or Blocks also ends here through the loop's null access,
                // and the earlier Transaction, Users and IsDataLoaded stay as they were.
                return null;
            }

        }

        public async Task<IEnumerable<brivoNorUser>> GetUsers(brivoNorUserCredentials user)
        {
            try
            {
                var cacheBuster = "?noCache=" + Guid.NewGuid();
                var client = GenralHelpers.LoadWFHttpClient(user);
                var url = new Uri(WorkflowBase.BaseURL + "/users/GetUsers" + cacheBuster);
                client.BaseAddress = url;
                client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
                var json = await client.GetStringAsync(url);
                return JsonConvert.DeserializeObject<IEnumerable<brivoNorUser>>(json);
            }
            catch (Exception e)
            {
                // An empty list rather than null lets callers enumerate the result after any
                // failure.
                return new List<brivoNorUser>();
            }
        }

        /// <summary>
        ///     Creates a new Transaction on the server
        /// </summary>
        /// <param name="user">   WFUser object must contain SecurityToken obtained with successful authentication  </param>
        /// <param name="ProcessID">Process Id </param>
        /// <param name="ActivityID">Activity Id </param>
        /// <param name="RoleID"> Role Id </param>
        /// <param name="FormID"> Form Id </param>
        /// <returns>Fills the Transaction object or returns null value on error</returns>
        public async Task<brivoNorTransaction> CreateTransaction(brivoNorUserCredentials user, string ProcessID, string  ActivityID, string  RoleID, string FormID)
        {
            var cacheBuster = "&noCache=" + Guid.NewGuid();
            var client = GenralHelpers.LoadWFHttpClient(user);
            var url = new Uri(WorkflowBase.BaseURL + "/transaction/create?processId=" + ProcessID + "&activityId=" + ActivityID + "&role=" + RoleID + "&formId=" + FormID + cacheBuster);
            client.BaseAddress = url;
            client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
            try
            {

                // Only this request and its parsing are inside the try; an exception while
                // building the client or URL above reaches the caller.
                var json =await client.GetStringAsync(url);

                if (json == null) return null;

                Transaction = JsonConvert.DeserializeObject<brivoNorTransaction>(json);
                Users = await GetUsers(user);
                // The Transaction setter already notified before Users was refreshed; this second
                // notification, under the name CreateTransaction, comes after both are set.
                // IsDataLoaded is left unchanged here.
                OnPropertyChanged("CreateTransaction");
                return Transaction;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// One flattened cell of a block row: uniqueNumber counts cells across the whole block, and
        /// rowNumber is the row's index.
        /// </summary>
        private class sortObject
        {
            public int uniqueNumber { get; set; }
            public int rowNumber { get; set; }
            public string key { get; set; }
            public string value { get; set; }
        }

        public class sortTypes
        {
            /// <summary>
            /// Any value other than ascending, including an undefined one, sorts descending.
            /// </summary>
            public enum SortOrder
            {
                ascending = 1,
                descending = 2
            }
        }

        /// <summary>
        /// Reorders the rows of one block of the stored Transaction by a column, in memory only; it
        /// has no awaits and completes synchronously. All cells are first copied into a snapshot,
        /// so values moved later come from the rows as they were before any overwrite. Transaction
        /// must be loaded and blockNumber a valid index.
        /// </summary>
        public async Task<brivoNorTransaction> SortTransactionDetailRows(string sortColumn, int blockNumber, vmWFTransaction.sortTypes.SortOrder order)
        {
            List<sortObject> cells = new List<sortObject>();
            var count = 0;
            foreach (brivoNorBlockRow row in Transaction.Form.Blocks[blockNumber].Rows)
            {
                // IndexOf returns the first row equal to this one, so equal rows share a
                // rowNumber.
                var i = Transaction.Form.Blocks[blockNumber].Rows.IndexOf(row);
                foreach (KeyValuePair<string, object> propertie in row.properties)
                {
                    count++;
                    sortObject cell = new sortObject();
                    cell.uniqueNumber = count;
                    cell.key = propertie.Key;
                    // Values are compared as strings with the default culture comparer, so numbers
                    // sort as text: "10" comes before "9" in ascending order.
                    cell.value = propertie.Value.ToString();
                    cell.rowNumber = i;
                    cells.Add(cell);
                }
            }

            List<sortObject> justColumn;
            if (order == sortTypes.SortOrder.ascending) 
            {
                // OrderBy is stable, so cells with equal values keep their row order.
                justColumn = new List<sortObject>(cells.Where(item => item.key == sortColumn).OrderBy(item => item.value));
            }
            else
            {
                justColumn = new List<sortObject>(cells.Where(item => item.key == sortColumn).OrderByDescending(item => item.value));
            }
            
            // The k-th entry in sorted order is written into the k-th row that holds sortColumn,
            // so rows without it stay as they are. Every cell of its source row is copied there
            // from the snapshot, then the sort cell itself. Example: with values B in row 0 and A
            // in row 1, ascending order gives row 0 the cells of row 1.
            foreach (sortObject item in justColumn)
            {
                // count is reused here as the target row index, no longer a cell counter.
                count = cells.Where(other => other.key == sortColumn).ElementAt(justColumn.IndexOf(item)).rowNumber;
                foreach(var row in cells.Where(other => other.rowNumber == item.rowNumber))
                {
                    Transaction.Form.Blocks[blockNumber].Rows[count].replaceKeyValue(row.key, row.value);
                }
                Transaction.Form.Blocks[blockNumber].Rows[count].replaceKeyValue(item.key, item.value);
            }
             
            return Transaction;
        }

        public async Task<ObservableCollection<brivoNorNewTransactionType>> GetTransactionTypes(brivoNorUserCredentials user)
        {
            var cacheBuster = "?nocache=" + Guid.NewGuid();
            var client = GenralHelpers.LoadWFHttpClient(user);
            var url = new Uri(WorkflowBase.BaseURL + "/transaction/create" + cacheBuster);
            client.BaseAddress = url;
            client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
            try
            {
                var json = await client.GetStringAsync(url);

                if (json == null) return null;

                  AvailableTransactionTypes = JsonConvert.DeserializeObject<ObservableCollection<brivoNorNewTransactionType>>(json);

                foreach (brivoNorNewTransactionType item in AvailableTransactionTypes)
                {
                    // Roles is split on semicolons with empty entries dropped, so "a;;b;" gives
                    // [a, b]; a null Roles throws and the method returns null, with
                    // AvailableTransactionTypes already replaced.
                    item.ListOfRoles = item.Roles.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries).ToList();
                }

                return AvailableTransactionTypes;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<brivoNorAttachmentList> GetAttachment(brivoNorUserCredentials UserCredentials, int processId, int id)
        {
            try
            {
                var client = GenralHelpers.LoadWFHttpClient(UserCredentials);
                var url = new Uri(WorkflowBase.BaseURL + "/attachment?processId=" + processId + "&id=" + id);
                client.BaseAddress = url;
                client.DefaultRequestHeaders.Add("Authorization-Token", UserCredentials.token);
                var json = await client.GetStringAsync(url);

                if (json == null) return null;

                var _brivoNorAttachment = JsonConvert.DeserializeObject<brivoNorAttachmentList>(json);

                IsDataLoaded = true;
                return _brivoNorAttachment;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying the delegate first means an unsubscribe on another thread between the check
            // and the call cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventHandlerCount = handler.GetInvocationList().Count();
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
