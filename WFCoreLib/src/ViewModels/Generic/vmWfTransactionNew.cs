/*
 * Sends edited workflow transactions and attachments to the server as JSON while keeping each body
 * under a size limit in kilobytes. The limit is read from the server settings by
 * getContentSizeLimit and cached in WorkflowBase.ContentSizeLimit; while it is 0, PutAttachment
 * and PutTransaction fetch it before measuring. PutTransaction fills missing row values and strips
 * attachment content. For an existing document whose body is too large, it first sends the
 * attachments one at a time through PutAttatchmentOnly, then the main request. CreateBlockRowData
 * turns each row in a serialized body into a plain object of the row's key-value properties.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels.Generic
{
    /// <summary>
    /// TransactionNew is only a bindable holder; the upload methods work on the transaction passed
    /// to them and never read or set it.
    /// </summary>
    public class vmWFTransactionNew : INotifyPropertyChanged
    {
        private brivoNorTransactionNew _transactionNew;

        /// <summary>
        ///     Contains property <see cref="brivoNorTransactionNew" />.
        /// </summary>
        public brivoNorTransactionNew TransactionNew
        {
            get { return _transactionNew; }
            set
            {
                if (Equals(value, _transactionNew)) return;
                _transactionNew = value;
                OnPropertyChanged("TransactionNew");
            }
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        /// <summary>
        /// The query already has a parameter, hence the ampersand. An empty reply or any failure,
        /// including text Convert.ToInt32 cannot parse, yields the fallback 2047.
        /// </summary>
        private async Task<int> getContentSizeLimit(brivoNorUserCredentials user)
        {
            try
            {
                var cacheBuster = "&noCache=" + Guid.NewGuid();
                var client = GenralHelpers.LoadWFHttpClient(user);
                client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
                var url = new Uri(WorkflowBase.BaseURL + "/Settings?SettingsName=RequestLength" + cacheBuster);
                client.BaseAddress = url;
                var result = await client.GetStringAsync(url);

                if (String.IsNullOrEmpty(result))
                    return 2047;

                return Convert.ToInt32(result);
            }
            catch (Exception ex)
            {
                return 2047;
            }
        }

        /// <summary>
        /// Returns the server's reply text, a limit message when the body is too large, or null
        /// when the request throws.
        /// </summary>
        public async Task<string> PutAttachment(brivoNorUserCredentials user, brivoNorTransactionNew DocumentUpdate)
        {
            if (DocumentUpdate.AttachmentList != null)
            {
                // Unchanged and deleted attachments go without content; new ones keep theirs.
                foreach (var item in DocumentUpdate.AttachmentList.Where(item => item.ObjectState == (int)brivoNorObjectStates.Unchanged || item.ObjectState == (int)brivoNorObjectStates.Delete))
                {
                    // This removes the content from the caller's own attachment objects before
                    // serializing.
                    item.Attachment = null;
                }
            }
            var json = JsonConvert.SerializeObject(DocumentUpdate);

            if (WorkflowBase.ContentSizeLimit == 0) WorkflowBase.ContentSizeLimit = await getContentSizeLimit(user);
            // Length counts characters and the division truncates: with a limit of 2047, a body of
            // 2,097,151 characters gives 2047 and passes, while one more character gives 2048 and
            // is refused.
            if ((json.Length / 1024) > WorkflowBase.ContentSizeLimit)
            {
                return "Upload size limit of " + WorkflowBase.ContentSizeLimit + " KB exceeded";
            }

            // The path has no other query, hence the question mark.
            var cacheBuster = "?noCache=" + Guid.NewGuid();
            HttpContent content = new StringContent(json);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var client = GenralHelpers.LoadWFHttpClient(user);
            var url = new Uri(WorkflowBase.BaseURL + "/transaction" + cacheBuster);
            client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
            client.BaseAddress = url;
            try
            {
                var response = await client.PutAsync(url, content);
                return await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a new transaction by POST when RoutingID is blank, or updates an existing one by
        /// PUT, and reports problems from the request through the Message of the returned status
        /// instead of throwing.
        /// </summary>
        public async Task<brivoNorRoutingStatus> PutTransaction(brivoNorUserCredentials user, brivoNorTransactionNew transaction, string RoutingID)
        {
            var _brivoNorRoutingStatus = new brivoNorRoutingStatus();
            if (transaction.Form != null && transaction.Form.Blocks != null)
            {
                foreach (var block in transaction.Form.Blocks)
                {
                    foreach (var field in block.Fields)
                    {
                        foreach (var row in block.Rows)
                        {
                            // Each field is keyed by ColumnName, or by FieldDesc when ColumnName
                            // is null; a row missing that key gets "0" for double and integer
                            // fields and an empty string otherwise, so every row carries every
                            // field. Example: an integer field with FieldDesc Qty and no
                            // ColumnName adds Qty = "0" to rows lacking it.
                            var item = field.ColumnName != null ? field.ColumnName : field.FieldDesc;
                            if (row.checkKeyValue(item) == null)
                            {
                                if ((field.FieldType == DataModels.Generic.FieldAttributes.DataType.dtDouble) || (field.FieldType == DataModels.Generic.FieldAttributes.DataType.dtInteger))
                                {
                                    row.addKeyValue(item, "0");
                                }
                                else
                                {
                                    row.addKeyValue(item, "");
                                }
                            }
                        }
                    }
                }
            }
           
            if (transaction.AttachmentList != null)
            {

                // Attachments that are neither Unchanged nor Create have their content removed before
                // serializing. This changes the caller's objects.
                foreach (var item in transaction.AttachmentList.Where(item => item.ObjectState != (int)brivoNorObjectStates.Unchanged && item.ObjectState != (int)brivoNorObjectStates.Create))
                {
                    item.Attachment = null;
                }
            }
            else
            {
                // A null list becomes an empty collection, so the serialized body and the loop
                // below see a list.
                transaction.AttachmentList = new ObservableCollection<brivoNorAttachmentList>();
            }
            var json = JsonConvert.SerializeObject(transaction);
            if (WorkflowBase.ContentSizeLimit == 0) { WorkflowBase.ContentSizeLimit = await getContentSizeLimit(user); }
            var size = json.Length / 1024;

            // Only a document that already has a RoutingID can take its attachments in separate
            // requests; a new one would be posted as a new document each time, so it stops at the
            // size check below.
            if (size > WorkflowBase.ContentSizeLimit && !string.IsNullOrWhiteSpace(RoutingID))
            {
                // Comments, SaveAction and the attachment list are saved here so they can be
                // restored after the loop rewrites them.
                var _comments = transaction.RoutingData.Comments;
                var _save = transaction.SaveAction;
                var _attachments = transaction.AttachmentList;
                ObservableCollection<brivoNorAttachmentList> _brivoNorAttachmentList = new ObservableCollection<brivoNorAttachmentList>();
                // foreach evaluates transaction.AttachmentList once, so reassigning it inside the
                // loop does not change what is enumerated; each original item is visited.
                foreach (var attatchment in transaction.AttachmentList)
                {
                    if (attatchment == null) { continue; }
                    // Each partial body carries just one attachment, SaveAction 0 and a fixed
                    // comment, and one working collection is reused for all of them.
                    _brivoNorAttachmentList.Clear();
                    _brivoNorAttachmentList.Add(attatchment);
                    transaction.SaveAction = 0;
                    transaction.AttachmentList = _brivoNorAttachmentList;
                    transaction.RoutingData.Comments = "Attachment added seperately.";
                    json = JsonConvert.SerializeObject(transaction);
                    json = await CreateBlockRowData(json, transaction);
                    // This body is measured after CreateBlockRowData has rewritten its rows.
                    size = json.Length / 1024;
                    if (size <= WorkflowBase.ContentSizeLimit)
                    {
                        _brivoNorRoutingStatus = await PutAttatchmentOnly(json, user, RoutingID);
                    }
                    else
                    {
                        _brivoNorRoutingStatus.Message = "Attachment " + attatchment.FileName + ", size of " + size.ToString() + " not allowed. Must be less that " + WorkflowBase.ContentSizeLimit;
                    }
                    // A non-null Message, from the server or from a failed request, stops further
                    // uploads and gives the caller's transaction its attachments, comment and
                    // SaveAction back.
                    if (!(_brivoNorRoutingStatus.Message == null))
                    {
                        transaction.AttachmentList = _attachments;
                        transaction.RoutingData.Comments = _comments;
                        transaction.SaveAction = _save;
                        return _brivoNorRoutingStatus;
                    }
                }
                // When a non-null attachment was sent, AttachmentList is the one-item working list
                // here, so Clear empties it and the main body goes without attachments. The
                // caller's collection, kept in _attachments, keeps its items but is no longer
                // referenced by the transaction.
                transaction.AttachmentList.Clear();
                transaction.RoutingData.Comments = _comments;
                transaction.SaveAction = _save;
                json = JsonConvert.SerializeObject(transaction);
            }
          
            // The size checked below is that of the body before CreateBlockRowData rewrites its
            // rows.
            size = json.Length / 1024;

            json = await CreateBlockRowData(json, transaction);

            // An existing document can also end here if the body left after its attachments were
            // removed is still over the limit.
            if (size > WorkflowBase.ContentSizeLimit)
            {
                _brivoNorRoutingStatus.Message = "Upload size limit of " + WorkflowBase.ContentSizeLimit + " KB exceeded";
                return _brivoNorRoutingStatus;
            }

            HttpContent content = new StringContent(json);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var client = GenralHelpers.LoadWFHttpClient(user);
            // With an empty RoutingID the URL ends in /transaction/ and the body is posted there.
            var url = new Uri(WorkflowBase.BaseURL + "/transaction/" + RoutingID);
            client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
            client.BaseAddress = url;
            try
            {
                HttpResponseMessage response;
                // A RoutingID of spaces trims to empty and is posted; a null one throws here,
                // inside the try, and comes back as the exception message.
                if (RoutingID.Trim() == "")
                {
                    response = await client.PostAsync(url, content);
                }
                else
                {
                    response = await client.PutAsync(url, content);
                }
                var responseText = await response.Content.ReadAsStringAsync();
                // An empty reply is reported as a message instead of being deserialized.
                if (string.IsNullOrEmpty(responseText))
                {
                    _brivoNorRoutingStatus.Message = "No confirmation received from the server.";
                    return _brivoNorRoutingStatus;
                }
                // The server's status replaces the local one, so Message is whatever the server
                // sent.
                _brivoNorRoutingStatus = JsonConvert.DeserializeObject<brivoNorRoutingStatus>(responseText);
                return _brivoNorRoutingStatus;
            }
            catch (Exception ex)
            {
                _brivoNorRoutingStatus.Message = ex.Message;
                return _brivoNorRoutingStatus;
            }
        }

        /// <summary>
        /// Replaces each row object in the serialized body with the row's key-value properties, so
        /// arbitrary row keys become plain JSON properties. Blocks and rows are matched by position
        /// with transaction.Form. A transaction without a form or blocks has no rows, and its body
        /// is returned as it came.
        /// </summary>
        public async Task<string> CreateBlockRowData(string body, brivoNorTransactionNew transaction)
        {
            // The method has no awaits and runs synchronously.
            if (transaction.Form?.Blocks == null) return body;
            var newJson = JObject.Parse(body);
            foreach (var block in transaction.Form.Blocks)
            {
                // IndexOf gives the first block equal to this one, which is its position unless
                // blocks repeat.
                var i = transaction.Form.Blocks.IndexOf(block);
               
                foreach (brivoNorBlockRow row in block.Rows)
                {
                    var j = block.Rows.IndexOf(row);
                    // ToList copies the row's children first, so removing them does not change the
                    // collection being enumerated; each in-memory row needs a row at the same
                    // place in the body, or this access throws.
                    newJson["Form"]["Blocks"][i]["Rows"][j].ToList().ForEach(doc => doc.Remove());
                    // The properties dictionary is serialized on its own, so a row whose
                    // properties hold Qty with the value "3" becomes {"Qty":"3"}, and that object
                    // takes the row's place in the body.
                    JObject tempObject = JObject.Parse(JsonConvert.SerializeObject(row.properties));
                    newJson["Form"]["Blocks"][i]["Rows"][j] = tempObject;
                }
            }

            return newJson.ToString();
        }

        /// <summary>
        /// Sends an already serialized body without any size check, choosing POST or PUT and
        /// reporting failures in Message the same way as PutTransaction; PutTransaction uses it for
        /// each single-attachment body.
        /// </summary>
        public async Task<brivoNorRoutingStatus> PutAttatchmentOnly(string body, brivoNorUserCredentials user, string RoutingID)
        {
            var _brivoNorRoutingStatus = new brivoNorRoutingStatus();
            HttpContent content = new StringContent(body);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            var client = GenralHelpers.LoadWFHttpClient(user);
            var url = new Uri(WorkflowBase.BaseURL + "/transaction/" + RoutingID);
            client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
            client.BaseAddress = url;
            try
            {
                HttpResponseMessage response;
                if (RoutingID.Trim() == "")
                {
                    response = await client.PostAsync(url, content);
                }
                else
                {
                    response = await client.PutAsync(url, content);
                }

                var responseText = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(responseText))
                {
                    _brivoNorRoutingStatus.Message = "No confirmation received from the server.";
                    return _brivoNorRoutingStatus;
                }
                _brivoNorRoutingStatus = JsonConvert.DeserializeObject<brivoNorRoutingStatus>(responseText);
                return _brivoNorRoutingStatus;
            }
            catch (Exception ex)
            {
                _brivoNorRoutingStatus.Message = ex.Message;
                return _brivoNorRoutingStatus;
            }
        }
    }
}
