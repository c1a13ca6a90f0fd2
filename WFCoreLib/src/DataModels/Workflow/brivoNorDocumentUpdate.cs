/*
 * Carries one document update as five public auto-properties: id, comments, saveAction, adhocUser
 * and nextActivityId. Their setters store values without raising PropertyChanged, so a bound view
 * isn't told when they change.
 */
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorDocumentUpdate : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _transactionRoutingId;
        private string _comments;
        private short _saveAction;
        private string _adhocUser;
        private int _nextActivityId;

        public string id
        { get; set; }

        public string comments
        { get; set; }

        /// <summary>
        /// saveAction and adhocUser are typed short, so a wider value can't be assigned without an
        /// explicit conversion.
        /// </summary>
        public short saveAction
        { get; set; }

        public short adhocUser
        { get; set; }

        public int nextActivityId
        { get; set; }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
