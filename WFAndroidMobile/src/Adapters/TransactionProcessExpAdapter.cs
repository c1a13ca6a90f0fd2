/*
 * Backs an ExpandableListView that lists processes as groups and their role names as child rows,
 * each row with an arrow button. The button's tag carries the group and child positions. Its click
 * handler passes the process and the role index to ShowNewTrx on the hosting context, which does
 * something only when that context is a TransactionNewSelectActivity or a MainActivity. Errors
 * while building rows are stored in GlobalHelper._lastErrorMessage and shown through the error
 * dialog, with the context cast to Activity.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using WFAndroidMobile.Activities;
using WFAndroidMobile.Helpers;
using System;
using System.Collections.ObjectModel;
using Android.App;
using WFCoreLib.DataModels.Workflow;

namespace WFAndroidMobile.Adapters
{
   /// <summary>
   /// Two-level list for starting a new transaction: one group per process
   /// (brivoNorNewTransactionType), one child row per role name in its ListOfRoles.
   /// </summary>
   public class TransactionProcessExpAdapter : BaseExpandableListAdapter
    {
        Context _context;
        /// <summary>
        /// Held by reference, not copied, so the adapter reads the current collection on every
        /// call.
        /// </summary>
        ObservableCollection<brivoNorNewTransactionType> _values;

        public TransactionProcessExpAdapter(Context context, ObservableCollection<brivoNorNewTransactionType> values)
        {
            _context = context;

            _values = values;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Rows are not selectable; the arrow button handles taps instead.
            return false;
        }

        public override bool HasStableIds
        {
            // Ids are child positions (GetChildId) or always 0 (GetGroupId), so they are not
            // stable.
            get { return false; }
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            // Falls back to an empty string when the indexes do not resolve, after the shared
            // error dialog has been requested.
            string child = "";

            try
            {
                 child = _values[groupPosition].ListOfRoles[childPosition].ToString();
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null) GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                ((Activity)_context).ShowDialog(GlobalHelper._error_Dialog);
            }

            return child;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            // -1 is returned when the group or its role list cannot be read.
            int result = -1;

            try
            {
                result = _values[groupPosition].ListOfRoles.Count;
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null) GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                ((Activity)_context).ShowDialog(GlobalHelper._error_Dialog);
            }

            return result;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            // Returns the process name as the group object; unlike the child lookups, a bad index
            // is not caught here.
            return _values[groupPosition].ProcessName.ToString();
        }



        public override long GetGroupId(int groupPosition)
        {
            return 0;
        }

        public override int GroupCount
        {
            get
            {
                return _values.Count;
            }
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = null;

            try
            {
                // A recycled row is reused, and only a newly inflated row gets a click handler, so
                // no button holds two handlers.
                if (convertView != null) view = convertView;
                else view = ((LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.listviewrolechildrow, parent, false);

                TextView textView = (TextView)view.FindViewById(Resource.Id.userlist_child_txt);
                textView.Text = _values[groupPosition].ListOfRoles[childPosition];


                Button btnRoleArrow = (Button)view.FindViewById(Resource.Id.btnRoleArrow);
                // The positions go in the tag as "group;child" on every call, so the one click
                // handler, attached when the row is first inflated, still starts the process and
                // role that a recycled row now shows.
                btnRoleArrow.Tag = groupPosition + ";" + childPosition;
                if (convertView == null)
                {
                    btnRoleArrow.Click += (obj, args) =>
                    {
                       string[] positions = ((Button)obj).Tag.ToString().Split(';');
                       int groupIndex = Int32.Parse(positions[0]);
                       int childIndex = Int32.Parse(positions[1]);
                       // Example: the tag "2;0" opens process _values[2] with role index 0. The
                       // exact type is compared, so a subclass of either activity gets no call.
                       if (_context.GetType() == typeof(TransactionNewSelectActivity)) ((TransactionNewSelectActivity)_context).ShowNewTrx(_values[groupIndex], childIndex);
                       else if (_context.GetType() == typeof(MainActivity)) ((MainActivity)_context).ShowNewTrx(_values[groupIndex], childIndex);
                   };
                }
            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null) GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                ((Activity)_context).ShowDialog(GlobalHelper._error_Dialog);
            }

            // Null when inflation failed; otherwise the row, possibly with its text not set.
            return view;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = null;

            try
            {
                if (convertView != null) view = convertView;
                else view = ((LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.listviewrolegroup, parent, false);

                TextView textView = (TextView)view.FindViewById(Resource.Id.userlist_row_header_txt);

                brivoNorNewTransactionType transactionType = _values[groupPosition];
                // The group header shows only the process name.
                textView.Text = transactionType.ProcessName;

            }
            catch (Exception ex)
            {
                GlobalHelper.HideProgressDialog();
                GlobalHelper._lastErrorMessage = ex.Message;
                if (ex.InnerException != null) GlobalHelper._lastErrorMessage = GlobalHelper._lastErrorMessage + " InnerEx: " + ex.InnerException.Message;
                ((Activity)_context).ShowDialog(GlobalHelper._error_Dialog);
            }

            return view;
        }
    }
}
