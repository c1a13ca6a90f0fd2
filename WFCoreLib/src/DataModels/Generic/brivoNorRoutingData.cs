/*
 * Carries the routing state of one document through a workflow. It holds the routing, process,
 * ProID, state and activity identifiers, the previous activity, the document descriptors and date,
 * the acting user, role and ad hoc user, comments, urgency, the document action, and update audit
 * fields. Every setter stores its value and then calls NotifyPropertyChanged with a hard-coded
 * name matching the property. There is no comparison first, so each assignment raises the event
 * even when nothing changed. No value is validated or converted on the way in.
 */
using System;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Generic {
    public class brivoNorRoutingData : INotifyPropertyChanged {
        private int _routingid;
        private int _processid;
        /// <summary>
        /// DocNumber is a string here, but an int on BrivoNorFormObject and brivoNorAttachmentList.
        /// </summary>
        private string _docnumber;
        private string _proid;
        private string _staid;
        private int _activityid;
        private string _activity;
        /// <summary>
        /// Typed object, so it may hold null, a boxed number or a string. Readers must check the
        /// runtime type, unlike ActivityID, which is an int.
        /// </summary>
        private object _prevactivityid;
        private string _prevactivity;
        private string _docdesc;
        private int _moduleid;
        private string _doctype;
        private string _docprfx;
        /// <summary>
        /// DateTime is a value type, so DocDate reads as DateTime.MinValue until assigned rather
        /// than null.
        /// </summary>
        private DateTime _docdate;
        private string _userid;
        private string _rolid;
        private string _adhocuserid;
        private string _comments;
        private int _urgency;
        private int _docactionid;
        private string _whoupdated;
        private object _whenupdated;
        /// <summary>
        /// ObjectState is an int here, while brivoNorBlockRow uses the brivoNorObjectStates type.
        /// </summary>
        private int _objectstate;

        /// <summary>
        /// The event fires after the field is updated, so handlers reading RoutingID see the new
        /// value.
        /// </summary>
        public int RoutingID {
            get { return _routingid; }
            set {
                _routingid = value;
                NotifyPropertyChanged("RoutingID");
            }
        }

        public int ProcessID {
            get { return _processid; }
            set {
                _processid = value;
                NotifyPropertyChanged("ProcessID");
            }
        }

        /// <summary>
        /// Stored as text, so any ordering or arithmetic on document numbers needs the caller to
        /// parse it first.
        /// </summary>
        public string DocNumber
        {
            get { return _docnumber; }
            set {
                _docnumber = value;
                NotifyPropertyChanged("DocNumber");
            }
        }

        public string ProID {
            get { return _proid; }
            set {
                _proid = value;
                NotifyPropertyChanged("ProID");
            }
        }

        public string StaID {
            get { return _staid; }
            set {
                _staid = value;
                NotifyPropertyChanged("StaID");
            }
        }

        public int ActivityID
        {
            get { return _activityid; }
            set {
                _activityid = value;
                NotifyPropertyChanged("ActivityID");
            }
        }

        public string Activity {
            get { return _activity; }
            set {
                _activity = value;
                NotifyPropertyChanged("Activity");
            }
        }

        /// <summary>
        /// The property keeps its lowercase name and the notification string repeats it exactly. If
        /// either one is renamed without the other, bindings stop refreshing.
        /// </summary>
        public object prevactivityid
        {
            get { return _prevactivityid; }
            set {
                _prevactivityid = value;  
                NotifyPropertyChanged("prevactivityid");
            }       
        }

        public string PrevActivity
        {
            get { return _prevactivity; }
            set {
                _prevactivity = value;
                NotifyPropertyChanged("PrevActivity");
            }
        }

        public string DocDesc
        {
            get { return _docdesc; }
            set {
                _docdesc = value;
                NotifyPropertyChanged("DocDesc");
            }
        }

        public int ModuleID
        {
            get { return _moduleid; }
            set {
                _moduleid = value;
                NotifyPropertyChanged("ModuleID");
            }
        }

        public string DocType
        {
            get { return _doctype; }
            set {
                _doctype = value;
                NotifyPropertyChanged("DocType");
            }
        }

        public string DocPrfx
        {
            get { return _docprfx; }
            set {
                _docprfx = value;
                NotifyPropertyChanged("DocPrfx");
            }
        }

        /// <summary>
        /// No time zone or date-only conversion is applied: the DateTime is stored exactly as
        /// given, including its Kind.
        /// </summary>
        public DateTime DocDate
        {
            get { return _docdate; }
            set {
                _docdate = value;
                NotifyPropertyChanged("DocDate");
            }
        }

        public string UserID {
            get { return _userid; }
            set {
                _userid = value;
                NotifyPropertyChanged("UserID");
            }
        }

        public string RolID {
            get { return _rolid; }
            set {
                _rolid = value;
                NotifyPropertyChanged("RolID");
            }
        }

        public string AdhocUserID
        {
            get { return _adhocuserid; }
            set {
                _adhocuserid = value;
                NotifyPropertyChanged("AdhocUserID");
            }
        }

        public string Comments
        {
            get { return _comments; }
            set {
                _comments = value;
                NotifyPropertyChanged("Comments");
            }
        }

        /// <summary>
        /// A plain int with no range check, so any value, including negatives, is accepted and
        /// notified.
        /// </summary>
        public int Urgency
        {
            get { return _urgency; }
            set {
                _urgency = value;
                NotifyPropertyChanged("Urgency");
            }
        }

        public int DocActionID
        {
            get { return _docactionid; }
            set {
                _docactionid = value;
                NotifyPropertyChanged("DocActionID");
            }
        }

        public string WhoUpdated
        {
            get { return _whoupdated; }
            set {
                _whoupdated = value;
                NotifyPropertyChanged("WhoUpdated");
            }
        }

        /// <summary>
        /// Typed object, unlike the string WhenUpdated on brivoNorAttachmentList.
        /// </summary>
        public object WhenUpdated
        {
            get { return _whenupdated; }
            set {
                _whenupdated = value;
                NotifyPropertyChanged("WhenUpdated");
            }
        }

        /// <summary>
        /// Any int is accepted; nothing here checks it against brivoNorObjectStates.
        /// </summary>
        public int ObjectState
        {
            get { return _objectstate; }
            set {
                _objectstate = value;
                NotifyPropertyChanged("ObjectState");
            } 
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event, passing the source property that is being updated.
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
