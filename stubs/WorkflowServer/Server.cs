// Stand-in for the workflow server the app talks to: the REST endpoints it calls under /api
// (sign-in, profile, users, inbox, transactions, finders, attachments, history, time off, the
// installation directory and the demo-server list), every answer computed from the store.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;

namespace WorkflowServer
{
    /// <summary>
    /// Serves the app's REST calls from a Store loaded from seed.json. A middleware first answers
    /// 404 to any proxied request except the demo host's /api/values. It then runs the remaining
    /// requests one at a time under a one-slot semaphore. Outside the three open paths, it answers
    /// 401 unless the Authorization-Token header names a session created by /api/account. Handlers
    /// read the caller from that session. Both document writes go through Apply, which checks the
    /// comment and the ad hoc user before it stores block rows and attachments. It then moves the
    /// document by action code and, for a nonzero action, logs history.
    /// </summary>
    public class Server
    {
        public static void Main(string[] args) => Build(args).Run();

        /// <summary>
        /// Starts a server with a fresh store on url (port 0 picks a free port) and returns it with
        /// the address it is bound to, e.g. http://127.0.0.1:41234.
        /// </summary>
        public static async Task<(WebApplication App, string BaseAddress)> StartAsync(string url = "http://127.0.0.1:0")
        {
            var app = Build(new[] { "--urls", url });
            await app.StartAsync();
            return (app, app.Urls.First());
        }

        public static async Task StopAsync(WebApplication app)
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            new Server(store).Map(app);
            return app;
        }

        readonly Store s;
        readonly SemaphoreSlim gate = new SemaphoreSlim(1, 1);
        static readonly string[] Open = { "/api/account", "/api/multiinstall", "/api/values" };

        Server(Store store) { s = store; }

        void Map(WebApplication app)
        {
            app.Use(async (c, next) =>
            {
                var path = c.Request.Path.Value.TrimEnd('/').ToLowerInvariant();
                // A request through a proxy names its host: only the demo host's list is served so.
                var proxied = c.Features.Get<IHttpRequestFeature>().RawTarget.StartsWith("http", StringComparison.OrdinalIgnoreCase);
                if (proxied && !(string.Equals(c.Request.Host.Host, s.DemoHost, StringComparison.OrdinalIgnoreCase) && path == "/api/values"))
                {
                    c.Response.StatusCode = 404;
                    return;
                }
                await gate.WaitAsync();
                try
                {
                    if (!Open.Contains(path))
                    {
                        if (!s.Sessions.TryGetValue(c.Request.Headers["Authorization-Token"].ToString(), out var session))
                        {
                            c.Response.StatusCode = 401;
                            return;
                        }
                        c.Items["session"] = session;
                    }
                    await next();
                }
                finally { gate.Release(); }
            });

            app.MapPost("/api/account", async (HttpContext c) =>
            {
                var login = (await Body(c)).ToObject<brivoNorUserCredentials>();
                var name = login.username?.Split('\\').Last();
                var user = s.Users.FirstOrDefault(u => Is(name, u) && u.Password == login.password);
                login.password = null;
                if (user == null)
                {
                    login.token = "";
                    login.error = "Invalid user name or password.";
                    return Json(login);
                }
                login.userid = user.userid;
                login.token = Guid.NewGuid().ToString("N");
                login.error = "";
                s.Sessions[login.token] = new Session { User = user, Login = login };
                return Json(login);
            });

            app.MapGet("/api/profile", (HttpContext c) => Json(Me(c).Profile));

            app.MapPut("/api/profile", async (HttpContext c) =>
            {
                var p = (await Body(c)).ToObject<brivoNorUser>();
                var me = Me(c).Profile;
                me.FullName = p.FullName; me.Email = p.Email; me.Phone1 = p.Phone1; me.Phone2 = p.Phone2;
                me.Extension = p.Extension; me.FaxNumber = p.FaxNumber; me.Department = p.Department;
                me.Location = p.Location; me.Picture = p.Picture;
                return Results.Ok();
            });

            app.MapGet("/api/users", (HttpContext c) =>
            {
                var user = s.Users.FirstOrDefault(u => Is(Q(c, "userid"), u));
                return user == null ? Results.NotFound() : Json(user.Profile);
            });

            app.MapGet("/api/users/GetUsers", () => Json(s.Users.Select(u => u.Profile)));

            app.MapGet("/api/inbox", (HttpContext c) =>
            {
                var me = Me(c);
                var mine = s.Routings.Where(r => InInbox(r, me));
                var processId = Q(c, "processId");
                if (processId == "")
                    return Json(mine.GroupBy(r => r.ProcessID).Select(g => new brivoNorInboxItem
                    {
                        ProcessID = g.Key,
                        ProcessName = Proc(g.Key).ProcessName,
                        High = g.Count(r => r.Urgency == 1),
                        Medium = g.Count(r => r.Urgency == 2),
                        Low = g.Count(r => r.Urgency != 1 && r.Urgency != 2)
                    }));
                return Json(mine.Where(r => processId == "-1" || r.ProcessID.ToString() == processId).Select(r => Header(r, me)));
            });

            app.MapGet("/api/transaction", (HttpContext c) =>
            {
                var me = Me(c);
                var r = s.Routings.FirstOrDefault(x => x.RoutingID.ToString() == Q(c, "routingId"));
                if (r == null || !Visible(r, me)) return Results.NotFound();
                var p = Proc(r.ProcessID);
                return Json(new
                {
                    RoutingData = RoutingData(r),
                    AttachmentList = r.Attachments.Select(Listed),
                    Form = Form(p, r),
                    NextActivities = Next(p, Here(r)),
                    Here(r).ActivityActions,
                    ActionBarList = Offered(r, me)
                });
            });

            app.MapGet("/api/transaction/create", (HttpContext c) =>
            {
                var me = Me(c);
                if (Q(c, "processId") == "")
                    return Json(s.Processes.Select(p => (p, roles: p.Activities[0].Roles.Where(me.Roles.Contains).ToList()))
                        .Where(x => x.roles.Count > 0)
                        .Select(x => new brivoNorNewTransactionType
                        {
                            ProcessID = x.p.ProcessID,
                            ProcessName = x.p.ProcessName,
                            ProcessDescription = x.p.ProcessDescription,
                            ActivityID = x.p.Activities[0].ActivityID,
                            Company = x.p.Company,
                            Transaction = x.p.Transaction,
                            FormID = x.p.FormID,
                            FormName = (string)Form(x.p, null)["FormName"],
                            DefViewCtl = "",
                            NumberOfRoles = x.roles.Count,
                            Roles = string.Concat(x.roles.Select(role => role + ";"))
                        }));

                var process = s.Processes.FirstOrDefault(x => x.ProcessID.ToString() == Q(c, "processId"));
                var start = process?.Activities[0];
                var chosen = Q(c, "role");
                if (start == null || start.ActivityID.ToString() != Q(c, "activityId") || !start.Roles.Contains(chosen) || !me.Roles.Contains(chosen))
                    return Results.NotFound();
                return Json(new
                {
                    RoutingData = new brivoNorRoutingData
                    {
                        ProcessID = process.ProcessID, ProID = process.ProcessID.ToString(), DocNumber = "", ActivityID = start.ActivityID,
                        Activity = start.Description, ModuleID = process.ModuleID, DocType = process.DocType, DocPrfx = process.DocPrfx,
                        DocDate = DateTime.Now, UserID = me.Profile.UserID, RolID = chosen, Comments = "", Urgency = 2
                    },
                    AttachmentList = new object[0],
                    Form = Form(process, null),
                    NextActivities = Next(process, start),
                    start.ActivityActions,
                    ActionBarList = start.NewActionBarList
                });
            });

            app.MapGet("/api/transaction/GetFinderData", (HttpContext c) =>
            {
                var form = s.Forms.FirstOrDefault(f => (string)f["FormID"] == Q(c, "formId"));
                var field = form?.SelectTokens("Blocks[*].Fields[*]").FirstOrDefault(f => (string)f["FieldID"] == Q(c, "fieldId"));
                if (field == null || !s.Finders.TryGetValue((string)field["FinderQueryRef"] ?? "", out var finder)) return Json(new JArray());
                IEnumerable<JToken> rows = finder.Rows;
                // Each parameter is "FieldCode;value"; an empty value does not filter.
                foreach (string parameter in c.Request.Query["parameters"])
                {
                    var cut = parameter.IndexOf(';');
                    var value = cut < 0 ? "" : parameter.Substring(cut + 1);
                    if (value != "" && finder.Parameters.TryGetValue(cut < 0 ? parameter : parameter.Substring(0, cut), out var column))
                        rows = rows.Where(row => (string)row[column] == value);
                }
                return Json(rows.ToList());
            });

            app.MapGet("/api/Settings", (HttpContext c) => Results.Text(s.Settings.TryGetValue(Q(c, "SettingsName"), out var value) ? value : ""));

            app.MapPost("/api/transaction", async (HttpContext c) =>
            {
                var session = (Session)c.Items["session"];
                var body = await Body(c);
                var data = body["RoutingData"].ToObject<brivoNorRoutingData>();
                var action = (int?)body["SaveAction"] ?? 0;
                var process = s.Processes.FirstOrDefault(x => x.ProcessID == data.ProcessID);
                var start = process?.Activities[0];
                if (start == null || start.ActivityID != data.ActivityID || !start.Roles.Contains(data.RolID) || !session.User.Roles.Contains(data.RolID))
                    return Fail("You may not start this process.");
                var offered = start.NewActionBarList.FirstOrDefault(x => x.Key == action);
                if (action != 0 && offered == null) return Fail("This action is not offered on a new document.");

                var r = new Routing
                {
                    RoutingID = s.Routings.Max(x => x.RoutingID) + 1, ProcessID = process.ProcessID, DocNumber = process.NextDocNumber,
                    DocDate = DateTime.Now, Arrived = DateTime.Now, Originator = session.User.Profile.UserID, Role = data.RolID,
                    ActivityID = start.ActivityID, Urgency = data.Urgency == 0 ? 2 : data.Urgency
                };
                var status = Apply(r, session, body, action, offered?.Value);
                if (status.Message != null) return Json(status);
                r.DocDesc = Fill(process.DocDesc, r);
                process.NextDocNumber++;
                s.Routings.Add(r);
                return Json(status);
            });

            app.MapPut("/api/transaction/{id}", async (HttpContext c, int id) =>
            {
                var session = (Session)c.Items["session"];
                var body = await Body(c);
                var action = (int?)body["SaveAction"] ?? 0;
                var r = s.Routings.FirstOrDefault(x => x.RoutingID == id);
                if (r == null || !InInbox(r, session.User)) return Fail("The document is not in your inbox.");
                var offered = Offered(r, session.User).FirstOrDefault(x => x.Key == action);
                if (action != 0 && offered == null) return Fail("This action is not offered on the document.");
                return Json(Apply(r, session, body, action, offered?.Value));
            });

            app.MapGet("/api/attachment", (HttpContext c) =>
            {
                var me = Me(c);
                var a = s.Routings.Where(r => r.ProcessID.ToString() == Q(c, "processId") && Visible(r, me))
                    .SelectMany(r => r.Attachments).FirstOrDefault(x => x.UniqueID.ToString() == Q(c, "id"));
                return a == null ? Results.NotFound() : Json(a);
            });

            app.MapGet("/api/routingHistory/{id}", (HttpContext c, int id) =>
            {
                var r = s.Routings.FirstOrDefault(x => x.RoutingID == id);
                return r == null || !Visible(r, Me(c)) ? Results.NotFound() : Json(r.History);
            });

            app.MapGet("/api/TimeManagement", (HttpContext c) => Json(s.TimeOff.Where(t => Is(t.User, Me(c)))));

            app.MapPost("/api/TimeManagement", async (HttpContext c) =>
            {
                var t = (await Body(c)).ToObject<brivoNorTimeManagement>();
                s.TimeOff.Add(new brivoNorTimeManagementGet
                {
                    ID = (s.TimeOff.Select(x => int.Parse(x.ID)).DefaultIfEmpty(0).Max() + 1).ToString(),
                    User = Me(c).Profile.UserID,
                    Comments = t.Reason,
                    FromDate = t.FromDate + " " + t.FromTime,
                    ToDate = t.ToDate + " " + t.ToTime,
                    Active = "True"
                });
                return Results.Ok();
            });

            app.MapGet("/api/multiinstall", (HttpContext c) => Json(s.Installations.Select(i =>
                new brivoNorMultiInstall { InstallationID = i.InstallationID, InstallName = i.InstallName, ApiUrl = Self(c) + "/api" })));

            app.MapGet("/api/values", (HttpContext c) => Json(s.DemoServers.Select(d =>
                new brivoNorDemoServers { ServerName = d.ServerName, ServerUrl = Self(c), Username = d.Username, Password = d.Password })));
        }

        /// <summary>
        /// Stores the document's rows and attachment changes, carries out the action and writes
        /// its history row. Returns where the document went, or a Message and nothing changed.
        /// </summary>
        brivoNorRoutingStatus Apply(Routing r, Session session, JObject body, int action, string label)
        {
            var me = session.User;
            var p = Proc(r.ProcessID);
            var acts = p.Activities;
            var here = Here(r);
            var i = acts.IndexOf(here);
            var data = body["RoutingData"]?.ToObject<brivoNorRoutingData>() ?? new brivoNorRoutingData();
            var comment = data.Comments ?? "";
            if (action != 0 && comment == "" && here.ActivityActions.Contains((int)RoutingAction.aForceComment))
                return Failed("Comments must be supplied.");
            var adhoc = s.Users.FirstOrDefault(u => Is(data.AdhocUserID, u));
            if (action == 5 && adhoc == null) return Failed("Choose the user to send the document to.");

            foreach (var block in body["Form"]?["Blocks"] as JArray ?? new JArray())
                if (block["Rows"] is JArray rows) r.Data[(string)block["BlockID"]] = rows;
            foreach (var a in body["AttachmentList"]?.ToObject<List<brivoNorAttachmentList>>() ?? new List<brivoNorAttachmentList>())
            {
                if (a.ObjectState == (int)brivoNorObjectStates.Delete) r.Attachments.RemoveAll(x => x.UniqueID == a.UniqueID);
                if (a.ObjectState != (int)brivoNorObjectStates.Create) continue;
                a.UniqueID = s.Routings.Append(r).SelectMany(x => x.Attachments).Select(x => x.UniqueID).DefaultIfEmpty(9000).Max() + 1;
                a.RoutingID = r.RoutingID; a.ProcessID = r.ProcessID; a.DocNo = r.DocNumber; a.AttachedUser = me.Profile.UserID;
                a.FileSize = Convert.FromBase64String(a.Attachment as string ?? "").Length;
                a.FilePath = null;
                a.ObjectState = (int)brivoNorObjectStates.Unchanged;
                r.Attachments.Add(a);
            }

            Activity to = null;
            switch (action)
            {
                case 1: case 7: if (i + 1 < acts.Count) to = acts[i + 1]; else r.Status = "Completed"; break;
                case 2: case 11: to = acts[Math.Max(i - 1, 0)]; break;
                case 3: r.Status = "Discarded"; break;
                case 5: r.AdhocUserID = adhoc.Profile.UserID; break;
                case 6: to = acts[0]; break;
                case 8: r.Status = "Completed"; break;
                case 9: r.Status = "Deleted"; break;
                // Back to the activity that returned the document, else onwards.
                case 10: to = acts.Skip(1).FirstOrDefault(a => a.ActivityID == r.PrevActivityID) ?? acts[Math.Min(i + 1, acts.Count - 1)]; break;
                case 12: r.AdhocUserID = null; break;
            }
            if (to != null)
            {
                r.PrevActivityID = here.ActivityID;
                r.ActivityID = to.ActivityID;
                r.AdhocUserID = null;
                r.Arrived = DateTime.Now;
            }
            if (action != 0)
                r.History.Add(new brivoNorRoutingHistory
                {
                    UniqueID = s.Routings.Append(r).SelectMany(x => x.History).Select(h => h.UniqueID).DefaultIfEmpty(0).Max() + 1,
                    RoutedDate = DateTime.Now, ActivityID = here.ActivityID, ActivityDescription = here.Description,
                    UserID = me.Profile.UserID, UserName = me.Profile.UserID, UserFullName = me.Profile.FullName,
                    UserDevice = session.Login.devicename, DocumentAction = action, DocumentActionDescription = label, Comments = comment
                });

            var rolesUsers = new Dictionary<string, List<string>>();
            if (r.Status == "Active" && string.IsNullOrEmpty(r.AdhocUserID))
                rolesUsers[Role(r)] = s.Users.Where(u => InInbox(r, u)).Select(u => u.Profile.FullName).ToList();
            return new brivoNorRoutingStatus
            {
                ProcessName = p.ProcessName, Transaction = p.Transaction, DocPrefix = p.DocPrfx, DocNo = r.DocNumber,
                FormattedDocNo = p.DocPrfx + Number(r), CurrActivityID = r.ActivityID, CurrActivityDesc = Here(r).Description,
                LastAction = label, RolesUsers = rolesUsers, AdhocUser = action == 5 ? adhoc.Profile.FullName : null
            };
        }

        /// <summary>
        /// A document in flight is in the ad hoc user's inbox when it was sent to one; else at the
        /// start activity in its originator's, elsewhere in the inbox of every holder of the
        /// activity's roles.
        /// </summary>
        bool InInbox(Routing r, User u) => r.Status == "Active" &&
            (!string.IsNullOrEmpty(r.AdhocUserID) ? Is(r.AdhocUserID, u)
            : r.ActivityID == Proc(r.ProcessID).Activities[0].ActivityID ? Is(r.Originator, u)
            : Here(r).Roles.Any(u.Roles.Contains));

        bool Visible(Routing r, User u) => InInbox(r, u) || Is(r.Originator, u) || r.History.Any(h => Is(h.UserID, u));

        IEnumerable<brivoNorActionBarList> Offered(Routing r, User u) =>
            !InInbox(r, u) ? new List<brivoNorActionBarList>()
            : !string.IsNullOrEmpty(r.AdhocUserID) ? s.AdhocActionBarList : Here(r).ActionBarList;

        brivoNorDocumentHeaderData Header(Routing r, User me)
        {
            var p = Proc(r.ProcessID);
            var sum = r.Data.Values.SelectMany(rows => rows).Select(row => (string)row[p.Info3Column])
                .Sum(v => decimal.TryParse(v, NumberStyles.Number, CultureInfo.InvariantCulture, out var d) ? d : 0);
            return new brivoNorDocumentHeaderData
            {
                Urgency = r.Urgency, RoutingID = r.RoutingID, ProcessName = p.ProcessName, FormID = p.FormID, DocDesc = r.DocDesc,
                Created = Text(r.DocDate), Actioned = Text(r.Arrived), Duration = ((int)(DateTime.Now - r.Arrived).TotalDays).ToString(),
                Info1Label = "Document No", Info1Value = p.DocPrfx + Number(r),
                Info2Label = "Originator", Info2Value = s.Users.First(u => Is(r.Originator, u)).Profile.FullName,
                Info3Label = p.Info3Label, Info3Value = sum.ToString(CultureInfo.InvariantCulture),
                ActionBarList = new ObservableCollection<brivoNorActionBarList>(Offered(r, me))
            };
        }

        brivoNorRoutingData RoutingData(Routing r)
        {
            var p = Proc(r.ProcessID);
            return new brivoNorRoutingData
            {
                RoutingID = r.RoutingID, ProcessID = r.ProcessID, DocNumber = Number(r), ProID = p.ProcessID.ToString(), StaID = r.Status,
                ActivityID = r.ActivityID, Activity = Here(r).Description, prevactivityid = r.PrevActivityID,
                PrevActivity = p.Activities.FirstOrDefault(a => a.ActivityID == r.PrevActivityID)?.Description, DocDesc = r.DocDesc,
                ModuleID = p.ModuleID, DocType = p.DocType, DocPrfx = p.DocPrfx, DocDate = r.DocDate, UserID = r.Originator, RolID = Role(r),
                AdhocUserID = r.AdhocUserID, Comments = "", Urgency = r.Urgency, DocActionID = r.History.LastOrDefault()?.DocumentAction ?? 0,
                ObjectState = (int)brivoNorObjectStates.Unchanged
            };
        }

        /// <summary>The process's form definition with the document's rows in every block.</summary>
        JObject Form(Process p, Routing r)
        {
            var form = (JObject)s.Forms.First(f => (int)f["FormID"] == p.FormID).DeepClone();
            foreach (var block in form["Blocks"])
                block["Rows"] = r != null && r.Data.TryGetValue((string)block["BlockID"], out var rows) ? rows.DeepClone() : new JArray();
            return form;
        }

        static brivoNorAttachmentList Listed(brivoNorAttachmentList a)
        {
            var listed = JObject.FromObject(a).ToObject<brivoNorAttachmentList>();
            listed.Attachment = null;
            listed.ObjectState = (int)brivoNorObjectStates.Unchanged;
            return listed;
        }

        static IEnumerable<brivoNorNextActivities> Next(Process p, Activity a) =>
            p.Activities.SkipWhile(x => x != a).Skip(1).Take(1).Select(x => new brivoNorNextActivities { Key = x.ActivityID, Value = x.Description });

        string Fill(string format, Routing r) => Regex.Replace(format ?? "", @"\{(\w+)\}",
            m => r.Data.Values.SelectMany(rows => rows).Select(row => (string)row[m.Groups[1].Value]).FirstOrDefault(v => v != null) ?? "");

        Process Proc(int id) => s.Processes.First(p => p.ProcessID == id);
        Activity Here(Routing r) => Proc(r.ProcessID).Activities.First(a => a.ActivityID == r.ActivityID);
        string Role(Routing r) => Here(r) == Proc(r.ProcessID).Activities[0] ? r.Role : Here(r).Roles[0];
        static string Number(Routing r) => r.DocNumber.ToString("D6");
        static string Text(DateTime d) => d.ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
        static bool Is(string userId, User u) => string.Equals(userId, u.Profile.UserID, StringComparison.OrdinalIgnoreCase);
        static User Me(HttpContext c) => ((Session)c.Items["session"]).User;
        static string Q(HttpContext c, string name) => c.Request.Query[name].ToString();
        static IResult Json(object o) => Results.Text(JsonConvert.SerializeObject(o), "application/json");
        static IResult Fail(string message) => Json(Failed(message));
        static brivoNorRoutingStatus Failed(string message) =>
            new brivoNorRoutingStatus { FormattedDocNo = "", RolesUsers = new Dictionary<string, List<string>>(), Message = message };

        static async Task<JObject> Body(HttpContext c) => JsonConvert.DeserializeObject<JObject>(
            await new StreamReader(c.Request.Body).ReadToEndAsync(), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });

        /// <summary>The address this request reached the server on, e.g. http://127.0.0.1:5080.</summary>
        static string Self(HttpContext c)
        {
            var ip = c.Connection.LocalIpAddress;
            if (ip.IsIPv4MappedToIPv6) ip = ip.MapToIPv4();
            return new UriBuilder(c.Request.Scheme, ip.ToString(), c.Connection.LocalPort).Uri.GetLeftPart(UriPartial.Authority);
        }
    }
}
