/*
 * Defines plain data containers for one mobile workflow submission. brivoNorNewSundryMobile is the
 * root and groups a form ID and save action with routing details, attachments, a list of POSHDR
 * form rows, and the key/value choices for next activities and the action bar. The types only hold
 * values and run no logic.
 */
using System.Collections.Generic;

namespace ValsaBex.WP8.Workflow.DataModels
{
    public class RoutingData
    {
        public int RoutingID { get; set; }
        public int ProcessID { get; set; }
        public int DocNumber { get; set; }
        /// <summary>
        /// Properties typed object accept a value of any type, including null, so readers must
        /// check the runtime type before using them.
        /// </summary>
        public object ProID { get; set; }
        public object StaID { get; set; }
        public int ActivityID { get; set; }
        public object PrevActivityID { get; set; }
        public object PrevActivity { get; set; }
        public object Activity { get; set; }
        public object DocDesc { get; set; }
        public int ModuleID { get; set; }
        public object DocType { get; set; }
        public object DocPrfx { get; set; }
        /// <summary>
        /// DocDate is kept as a string, and this class does no parsing or format checking on it.
        /// </summary>
        public string DocDate { get; set; }
        public string UserID { get; set; }
        public string RolID { get; set; }
        public object AdhocUserID { get; set; }
        public object Comments { get; set; }
        public int Urgency { get; set; }
        public int DocActionID { get; set; }
        public object WhoUpdated { get; set; }
        public object WhenUpdated { get; set; }
        public int ObjectState { get; set; }
    }


    public class POSHDR
    {
        public object COMMENT { get; set; }
        public object REQDATE { get; set; }
        public object VALID { get; set; }
    }

    public class FormData
    {
        public List<POSHDR> POSHDR { get; set; }
    }

    public class NextActivity
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Has the same Key/Value shape as NextActivity but is a separate type, so a list of one cannot
    /// be assigned to a property of the other.
    /// </summary>
    public class ActionBarList
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Every list and nested object property starts as null, so a section that was never set must
    /// be checked before it is enumerated or read.
    /// </summary>
    public class brivoNorNewSundryMobile
    {
        public int FormID { get; set; }
        public int SaveAction { get; set; }
        public RoutingData RoutingData { get; set; }
        public List<WFCoreLib.DataModels.Generic.brivoNorAttachmentList> AttachmentList { get; set; }
        public FormData FormData { get; set; }
        public List<NextActivity> NextActivities { get; set; }
        public List<ActionBarList> ActionBarList { get; set; }
    }
}
