// Stand-in for the workflow server: its in-memory store, loaded from seed.json at start.
// Shapes that go over the wire are the core library's own data models.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;

namespace WorkflowServer
{
    public class Store
    {
        public string DemoHost;
        public Dictionary<string, string> Settings;
        public List<brivoNorMultiInstall> Installations;
        public List<brivoNorDemoServers> DemoServers;
        public List<brivoNorActionBarList> AdhocActionBarList;
        public List<User> Users;
        public List<Process> Processes;
        public List<JObject> Forms;
        public Dictionary<string, Finder> Finders;
        public List<Routing> Routings;
        public List<brivoNorTimeManagementGet> TimeOff;
        public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();

        /// <summary>
        /// Reads the seed file; {today}, {today+N} and {today-N} in it become dates (yyyy/MM/dd)
        /// relative to the day the server starts.
        /// </summary>
        public static Store Load(string path)
        {
            var text = Regex.Replace(File.ReadAllText(path), @"\{today([+-]\d+)?\}",
                m => DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value) : 0).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
            return JsonConvert.DeserializeObject<Store>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }
    }

    public class User
    {
        public int userid;
        public string Password;
        public List<string> Roles;
        public brivoNorUser Profile;
    }

    public class Session
    {
        public User User;
        public brivoNorUserCredentials Login;
    }

    public class Process
    {
        public int ProcessID;
        public string ProcessName, ProcessDescription, Company, Transaction, DocPrfx, DocType;
        public int ModuleID, FormID, NextDocNumber;
        /// <summary>DocDesc of a new document: {COLUMN} stands for that cell of the document's rows.</summary>
        public string DocDesc;
        /// <summary>The inbox's third info line: the sum of this column over the document's rows.</summary>
        public string Info3Label, Info3Column;
        /// <summary>In order; the first is the start activity.</summary>
        public List<Activity> Activities;
    }

    public class Activity
    {
        public int ActivityID;
        public string Description;
        public List<string> Roles;
        /// <summary>Offered on a document at this activity, and (NewActionBarList) on a new one.</summary>
        public List<brivoNorActionBarList> ActionBarList, NewActionBarList = new List<brivoNorActionBarList>();
        public List<int> ActivityActions = new List<int>();
    }

    public class Finder
    {
        /// <summary>FieldCode of a relation parameter → the column it filters.</summary>
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
        public JArray Rows;
    }

    public class Routing
    {
        public int RoutingID, ProcessID, DocNumber, ActivityID, PrevActivityID, Urgency;
        public string DocDesc, Originator, Role, AdhocUserID;
        public string Status = "Active";
        public DateTime DocDate, Arrived;
        /// <summary>BlockID → rows, each a flat object of ColumnName → text.</summary>
        public Dictionary<string, JArray> Data = new Dictionary<string, JArray>();
        public List<brivoNorAttachmentList> Attachments = new List<brivoNorAttachmentList>();
        public List<brivoNorRoutingHistory> History = new List<brivoNorRoutingHistory>();
    }
}
