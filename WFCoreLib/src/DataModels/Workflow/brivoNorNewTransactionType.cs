/*
 * Describes one transaction type: process id, name and description, activity id, company,
 * transaction, form id and name, default view control, and role details. Every member is an
 * auto-property, so assignments raise no PropertyChanged.
 */
using System;
using System.ComponentModel;
using WFCoreLib.DataModels.Generic;
using System.Collections.Generic;


namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorNewTransactionType : INotifyPropertyChanged
    {
        public int ProcessID { get; set; }
        public string ProcessName { get; set; }
        public string ProcessDescription { get; set; }
        public int ActivityID { get; set; }
        public string Company { get; set; }
        public string Transaction { get; set; }
        public int FormID { get; set; }
        public string FormName { get; set; }
        public string DefViewCtl { get; set; }
        /// <summary>
        /// NumberOfRoles, Roles and ListOfRoles are set independently; nothing here keeps the count
        /// or the list in step with the Roles string.
        /// </summary>
        public int NumberOfRoles { get; set; }
        public string Roles { get; set; }
        public List<string> ListOfRoles { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }       
    }
}
