/*
 * Shows finder objects as list rows. Each row has up to five "key: value" labels taken from the
 * object's properties. Count, GetItem and GetView all read the public _values list. FilterResults
 * replaces that list with the result of vmWfFinderObject.SearchFinderObject over a full list and
 * then calls NotifyDataSetChanged. GetView logs its start and end through TrxHelper, and it
 * catches and logs any exception rather than throwing it. After an exception it returns the row as
 * far as it got.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using WFAndroidMobile.Activities;
using WFAndroidMobile.Helpers;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.ViewModels.Generic;
using static WFCoreLib.WorkflowBase;
using WFAndroidMobile.Dialogs;
using System.Collections.ObjectModel;

namespace WFAndroidMobile.Adapters
{
    class FinderArrayAdapter : ArrayAdapter<WFCoreLib.DataModels.Generic.brivoNorFinderObject>
    {
        /// <summary>
        /// Set to the application context. GetView wraps it with the app theme before inflating.
        /// </summary>
        private Context _context;
        /// <summary>
        /// This list is public and is replaced by FilterResults. The base ArrayAdapter keeps the
        /// original list, so Count is read from _values.
        /// </summary>
        public List<WFCoreLib.DataModels.Generic.brivoNorFinderObject> _values;

        public FinderArrayAdapter(Context context, List<WFCoreLib.DataModels.Generic.brivoNorFinderObject> values) : base(context, Resource.Layout.ListItem_Finder, values)
        {
            // These log lines mark the constructor's start and end in the TrxHelper log.
            TrxHelper.AddToLog("Function FinderArrayAdapter - Start");
            this._context = context.ApplicationContext;
            this._values = values;           
            TrxHelper.AddToLog("Function FinderArrayAdapter - End");
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TrxHelper.AddToLog("Function FinderArrayAdapter.GetView - Start");

            View view = null;
            try
            {
                // A recycled row keeps its old label text, which is why labels are cleared further
                // down.
                if (convertView == null)
                {
                    LayoutInflater inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
                    var localInflater = inflater.CloneInContext(new ContextThemeWrapper(_context, Helpers.GlobalThemeHelper.GetThemeId(_context)));
                    view = localInflater.Inflate(Resource.Layout.ListItem_Finder, parent, false);
                }
                else
                {
                    view = convertView;
                }

                RelativeLayout layMain = view.FindViewById<RelativeLayout>(Resource.Id.layMain);
                TextView lblKey1 = view.FindViewById<TextView>(Resource.Id.lblKey1);
                TextView lblKey2 = view.FindViewById<TextView>(Resource.Id.lblKey2);
                TextView lblKey3 = view.FindViewById<TextView>(Resource.Id.lblKey3);
                TextView lblKey4 = view.FindViewById<TextView>(Resource.Id.lblKey4);
                TextView lblKey5 = view.FindViewById<TextView>(Resource.Id.lblKey5);

                // Indexes _values, so after filtering the positions refer to the filtered list.
                brivoNorFinderObject lstItem = this._values[position];

                // lblKey2 to lblKey5 are emptied so a recycled row does not show the previous
                // object's values. An object with two properties fills lblKey1 and lblKey2 and
                // leaves the other three blank. lblKey1 is not cleared here and keeps its old text
                // if the object has no properties.
                lblKey2.Text = "";
                lblKey3.Text = "";
                lblKey4.Text = "";
                lblKey5.Text = "";

                int count = 1;
                // Labels are filled in the order the dictionary enumerates its keys.
                foreach (string property in lstItem.properties.Keys)
                {
                    if (count == 1)
                    {
                        lblKey1.Text =  property + ": " + lstItem.properties[property];
                    }
                    if (count == 2)
                    {
                        lblKey2.Text = property + ": " + lstItem.properties[property];
                    }
                    if (count == 3)
                    {
                        lblKey3.Text = property + ": " + lstItem.properties[property];
                    }
                    if (count == 4)
                    {
                        lblKey4.Text = property + ": " + lstItem.properties[property];
                    }
                    if (count == 5)
                    {
                        lblKey5.Text = property + ": " + lstItem.properties[property];
                    }

                    // The loop gives up on the sixth key without writing it, so at most five
                    // properties are shown.
                    if (count > 5)
                    {
                        break;
                    }

                    count++;
                }     
            
            }
            catch (System.Exception ex)
            {
                // Adds the inner exception's message so the log line carries both messages.
                string message = ex.Message;
                if (ex.InnerException != null)
                {
                    message = message + "Inner: " + ex.InnerException.Message;
                }

                TrxHelper.AddToLog("Function FinderArrayAdapter.GetView - Error: " + message);
            }

            TrxHelper.AddToLog("Function FinderArrayAdapter.GetView - End");
            // Null if the exception happened before a view was inflated or taken from convertView.
            return view;
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {          
            return GetView(position, convertView, parent);
        }

        public override int Count
        {
            // Read from _values rather than the base list, so the row count follows the filtered
            // results.
            get { return this._values.Count; }
        }

        public brivoNorFinderObject GetItem(int position)
        {
            // Reads the same list as Count and GetView, so a position from a click matches the row
            // that was shown.
            return this._values[position];
        }

        public void FilterResults(string FilterByValue, List<brivoNorFinderObject> allFinderValues)
        {          
            // A null or empty full list leaves the current rows as they are.
            if (allFinderValues != null && allFinderValues.Count > 0)
            {
                vmWfFinderObject _vmFinderObject = new vmWfFinderObject();
                // The full list is wrapped in a new ObservableCollection before the search, and
                // the search result is copied into a new List below.
                ObservableCollection<brivoNorFinderObject> returnValues = _vmFinderObject.SearchFinderObject(new ObservableCollection<brivoNorFinderObject>(allFinderValues), FilterByValue);
                this._values = new List<brivoNorFinderObject>(returnValues);
                // Makes the list ask for Count and GetView again, so the filtered rows are shown.
                this.NotifyDataSetChanged();
            }
        }
    }
}
