/*
 * Gathers one document's parts: the form id, a save action code, routing data, the attachment
 * list, form data (the header and detail collections in brivoNorFormData), next activities and
 * action bar entries. Each setter stores the value and raises PropertyChanged with a literal name,
 * and none compares with the old value.
 */
using System;
using System.ComponentModel;
using WFCoreLib.DataModels.Generic;
using System.Collections.ObjectModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class dmWFPOSDocument : INotifyPropertyChanged
    {       
        /// <summary>
        /// All fields start at 0 or null, so collections and nested objects must be assigned before
        /// use.
        /// </summary>
        private int _formID;
        /// <summary>
        /// An int code whose meanings are not defined here; it reads 0 until set.
        /// </summary>
        private int _saveAction;
        private brivoNorRoutingData _routingdata;
        private ObservableCollection<brivoNorAttachmentList> _attachmentlist;
        /// <summary>
        /// Changes made inside FormData, such as replacing its POSHDR collection, raise
        /// PropertyChanged on the brivoNorFormData object, not on this document. Listeners that
        /// need them must subscribe to FormData itself and subscribe again when FormData is
        /// replaced.
        /// </summary>
        private brivoNorFormData _formdata;
        private ObservableCollection<brivoNorNextActivities> _nextactivities;
        private ObservableCollection<brivoNorActionBarList> _actionbarlist;

        public int FormID
        {
            get
            {
                return _formID;
            }
            set
            {
                _formID = value;
                NotifyPropertyChanged("FormID");
            }
        }

        public int SaveAction
        {
            get
            {
                return _saveAction;
            }
            set
            {
                _saveAction = value;
                NotifyPropertyChanged("SaveAction");
            }
        }

        public brivoNorRoutingData RoutingData
        {
            get
            {
                return _routingdata;
            }
            set
            {
                _routingdata = value;
                NotifyPropertyChanged("RoutingData");
            }
        }

        /// <summary>
        /// Replacing the list raises this event; adding an attachment to the existing collection
        /// raises its CollectionChanged instead.
        /// </summary>
        public ObservableCollection<brivoNorAttachmentList> AttachmentList
        {
            get
            {
                return _attachmentlist;
            }
            set
            {
                _attachmentlist = value;
                NotifyPropertyChanged("AttachmentList");
            }
        }

        public brivoNorFormData FormData
        {
            get
            {
                return _formdata;
            }
            set
            {
                _formdata = value;
                NotifyPropertyChanged("FormData");
            }
        }

        public ObservableCollection<brivoNorNextActivities> NextActivities
        {
            get
            {
                return _nextactivities;
            }
            set
            {
                _nextactivities = value;
                NotifyPropertyChanged("NextActivities");
            }
        }

        public ObservableCollection<brivoNorActionBarList> ActionBarList
        {
            get
            {
                return _actionbarlist;
            }
            set
            {
                _actionbarlist = value;
                NotifyPropertyChanged("ActionBarList");
            }
        }


        #region Binding Event Handlers
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
