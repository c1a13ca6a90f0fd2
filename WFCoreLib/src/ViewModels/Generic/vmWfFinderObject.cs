/*
 * Fetches the lookup rows that a form field offers, then searches and sorts such row collections
 * in memory. GetFinderData finds the field in the form and builds relation parameters from values
 * in the current row or the parameter block's first row. It then calls the workflow service and
 * turns each JSON object into a key/value row. SearchFinderObject and SortFinderObject do no
 * network work. Each takes a collection and returns a new collection holding the same row
 * instances, leaving the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;

namespace WFCoreLib.ViewModels.Generic
{
    public class vmWfFinderObject
    {

        public ObservableCollection<brivoNorFinderObject> Finder = new ObservableCollection<brivoNorFinderObject>();
        public vmWfFinderObject()
        {

        }

        /// <summary>
        /// Returns null when FieldID is found in none of the form's blocks, and also when the
        /// request, JSON parsing or casting throws. CurrentRow is optional and only supplies
        /// parameter values.
        /// </summary>
        public async Task<ObservableCollection<brivoNorFinderObject>> GetFinderData(brivoNorUserCredentials user, string ProcessID, string role, int blockNumber, int FieldID, BrivoNorFormObject Form, brivoNorBlockRow CurrentRow = null)
        {
            try
            {
                ObservableCollection<brivoNorFinderObject> _finder = new ObservableCollection<brivoNorFinderObject>();

                string noCacheVar = "&noCache=" + Guid.NewGuid().ToString();
                HttpClient client = GenralHelpers.LoadWFHttpClient(user);


                BrivoNorFieldObject fieldObject = new BrivoNorFieldObject();

                // Blocks are searched in order and the first block holding the field wins;
                // fieldObject is reassigned on every pass, so after the loop null means no block
                // matched.
                foreach (brivoNorBlockObject blockObject in Form.Blocks)
                {
                    fieldObject = blockObject.Fields.Where(itemx => itemx.FieldID == FieldID).FirstOrDefault();

                    if (fieldObject != null)
                        break;
                }

                if (fieldObject == null)
                {
                    return null;
                }


                string parameterVars = "";

                if (fieldObject.RelationParameters != null)
                {
                    foreach (string parameter in fieldObject.RelationParameters)
                    {
                        // The text before the first underscore names the block, while the whole
                        // parameter string is matched against FieldCode. For example "B1_X" looks
                        // in block "B1" for field code "B1_X".
                        string[] blockVars = parameter.Split('_');

                        string blockCode = blockVars[0];

                        brivoNorBlockObject parameterBlock = Form.Blocks.Where(bid => bid.BlockCode == blockCode).FirstOrDefault();



                        if (parameterBlock != null)
                        {
                            string parameterField = parameterBlock.Fields.Where(fid => fid.FieldCode == parameter).FirstOrDefault().ColumnName;

                            if (!string.IsNullOrEmpty(parameterField))
                            {
                                string parameterValue = "";
                                // A value in the current row takes precedence; if there is no row,
                                // or its value is empty, the parameter block's first row is used
                                // instead.
                                if (CurrentRow != null)
                                {
                                    parameterValue = CurrentRow.getKeyValue(parameterField);
                                }

                                if (string.IsNullOrEmpty(parameterValue))
                                {
                                    parameterValue = parameterBlock.Rows[0].getKeyValue(parameterField);
                                }




                                // Each parameter becomes a repeated "parameters" query key holding
                                // code and value joined by a semicolon, e.g.
                                // "&parameters=B1_X;42".
                                parameterVars += "&parameters=" + parameter + ";" + parameterValue;
                            }
                        }


                    }
                }






                // The query already begins with "?processId=", which is why the parameters and the
                // no-cache value are appended with "&".
                string[] allURLVars = { WorkflowBase.BaseURL, @"/transaction/GetFinderData?processId=", ProcessID, "&role=", role, "&formId=", Form.FormID.ToString(), "&fieldId=", FieldID.ToString(), parameterVars, noCacheVar };

                Uri requiredDocPath = new System.Uri(string.Concat(allURLVars));
                client.BaseAddress = requiredDocPath;



                client.DefaultRequestHeaders.Add("Authorization-Token", user.token);


                // The response must be a JSON array of objects. Any other shape makes the parse or
                // the cast below throw, and the method then returns null.
                JArray jsonResponse = JArray.Parse(await client.GetStringAsync(requiredDocPath));


                for (int i = 0; i < jsonResponse.Count; i++)
                {
                    // Properties are walked in document order; names and values are trimmed, and a
                    // nested value is stored as its JSON text.
                    var child = ((JObject)jsonResponse[i]).First;
                    brivoNorFinderObject finderJ = new brivoNorFinderObject();

                    while (child != null)
                    {
                        var data = (JProperty)child;
                        finderJ.addKeyValue(data.Name.Trim(), data.Value.ToString().Trim());
                        child = child.Next;
                    }


                    _finder.Add(finderJ);
                }


                return _finder;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A row matches if any of its cell values contains searchText, ignoring case. It is added
        /// once, at its first matching cell. An empty searchText matches every row that has at
        /// least one cell.
        /// </summary>
        public ObservableCollection<brivoNorFinderObject> SearchFinderObject(ObservableCollection<brivoNorFinderObject> FinderObject, string searchText)
        {
            ObservableCollection<brivoNorFinderObject> filteredRows = new ObservableCollection<brivoNorFinderObject>();
            foreach (brivoNorFinderObject rowObject in FinderObject)
            {
                foreach (KeyValuePair<string, string> cell in rowObject.properties)
                {
                    if (cell.Value.ToLower().IndexOf(searchText.ToLower()) >= 0)
                    {
                        filteredRows.Add(rowObject);
                        break;
                    }
                }
            }



            return filteredRows;
        }






















        /// <summary>
        /// Rows without a sortColumn cell are left out of the result. Values are compared as
        /// strings, so "10" sorts before "9". LINQ ordering is stable, so rows with equal values
        /// keep their input order.
        /// </summary>
        public ObservableCollection<brivoNorFinderObject> SortFinderObject(ObservableCollection<brivoNorFinderObject> FinderObject, string sortColumn, sortTypes.SortOrder order)
        {




            ObservableCollection<brivoNorFinderObject> filteredRows = new ObservableCollection<brivoNorFinderObject>();

            List<sortObject> _unsortedList = new List<sortObject>();
            {
                // uniqueItemCounter counts matching cells, not rows; each cell keeps the position
                // of its row in FinderObject, and that position picks the row after sorting.
                int uniqueItemCounter = 0;
                foreach (brivoNorFinderObject rowObject in FinderObject)
                {
                    int indexOfRow = FinderObject.IndexOf(rowObject);

                    foreach (KeyValuePair<string, string> cell in rowObject.properties.Where(item => item.Key == sortColumn))
                    {

                        sortObject item = new sortObject();
                        item.uniqueNumber = uniqueItemCounter;
                        item.key = cell.Key;
                        item.value = cell.Value.ToString();
                        item.rowNumber = indexOfRow;
                        _unsortedList.Add(item);

                        uniqueItemCounter++;
                    }
                }

            }


            List<sortObject> _sortedList;
            if (order == sortTypes.SortOrder.ascending)
            {
                _sortedList = new List<sortObject>(_unsortedList.Where(item => item.key == sortColumn).OrderBy(item => item.value));
            }
            else
            {
                _sortedList = new List<sortObject>(_unsortedList.Where(item => item.key == sortColumn).OrderByDescending(item => item.value));
            }


            // Each sorted entry maps back through its stored position to the original row object,
            // so the result holds the input's row instances rather than copies.
            foreach (sortObject sortedRow in _sortedList)
            {
                filteredRows.Add(FinderObject[sortedRow.rowNumber]);

            }




            return filteredRows;
        }
        /// <summary>
        /// Pairs one cell's key and value with the position of its row in the input collection, so
        /// rows can be reordered by that cell's value.
        /// </summary>
        private class sortObject
        {
            public int uniqueNumber { get; set; }
            public int rowNumber { get; set; }
            public string key { get; set; }
            public string value { get; set; }
        }

        /// <summary>
        /// In SortFinderObject, only ascending is tested; any other SortOrder value takes the
        /// descending branch.
        /// </summary>
        public class sortTypes
        {
            public enum SortOrder { ascending = 1, descending = 2 };
        }


    }
}
