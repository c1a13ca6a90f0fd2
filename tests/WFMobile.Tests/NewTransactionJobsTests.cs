/*
 * End-to-end tests for creating a transaction: picking a process and role, filling the Form and
 * Detail tabs, finders, defaults, calculated fields, attachments, and saving or submitting. The
 * helpers open a new form, add a detail row, edit a field in the server's form JSON before the
 * phone fetches its template, and reopen a stored document from the inbox. Results are checked on
 * screen and in the server store's routings. The last test calls the core's view models directly
 * and resets the static size limit in `finally`.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using WFCoreLib;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.ViewModels;
using WFCoreLib.ViewModels.Generic;
using Xunit;

namespace WFMobile.Tests
{
    /// <summary>
    /// Issue 9: creating a new transaction on the stand-in phone against the server stand-in, one
    /// test per job. Form 101 (Purchase Requisition: header, detail lines) is process row 0 of the
    /// New list, form 201 (Leave Request: header only) row 1.
    /// </summary>
    public class NewTransactionJobsTests
    {
        /// <summary>Home → New → the process's group → its first role's arrow.</summary>
        static string StartNew(Phone phone, int process) =>
            phone.Run("tap btnNewLbl", "group lvTransactions " + process, "tap btnRoleArrow");

        /// <summary>In the Detail tab: Add, the item finder's row, the quantity; the popup stays open.</summary>
        static string FillRow(Phone phone, int item, string quantity) =>
            phone.Run("menu detailActionAdd", "tap #4059", "item lvFinderList " + item, "type #4061 " + quantity);

        /// <summary>The field with that code in the server's forms, to change before a New fetches its template.</summary>
        static JObject Field(ServerHost server, string code) =>
            server.Store.Forms.SelectMany(f => f["Blocks"]).SelectMany(b => b["Fields"]).Cast<JObject>().Single(f => (string)f["FieldCode"] == code);

        /// <summary>Home → Inbox → the process → the document with that description → its pager.</summary>
        static string OpenFromInbox(Phone phone, int process, string description)
        {
            // Opening the process lists its documents, one description line each.
            var screen = phone.Run("tap btnInboxLbl", "item lvInbox " + process);
            // Takes the second space-separated token of the matching line, e.g. txtDescription@1.
            // `Single` throws if no line or several lines carry that description.
            var handle = screen.Split('\n').Single(l => l.Contains("txtDescription") && l.Contains('"' + description + '"')).Trim().Split(' ')[1];
            // Appends the handle's suffix (empty for the first row, @1 for the second) to
            // btnActions, so the button of that same row is tapped.
            return phone.Send("tap btnActions" + handle.Substring("txtDescription".Length));
        }

        [Fact]
        public async Task ARoleOfAProcessOpensItsBlankTemplateAndAUserWhoMayStartNothingIsTold()
        {
            await using var server = await ServerHost.StartAsync();
            using (var phone = Phone.SignedIn(server.ApiUrl, "msmith"))
            {
                // Group 0 expands to show the roles the user may start it with. The second
                // process's header is still listed, as [g1].
                var screen = phone.Run("tap btnNewLbl", "group lvTransactions 0");
                Assert.Contains("[TransactionNewSelectActivity]", screen);
                Assert.Contains("[g1] TextView userlist_row_header_txt@1 \"Leave Request\"", screen);
                Assert.Contains("TextView userlist_child_txt \"Requester\"", screen);
                Assert.Contains("TextView userlist_child_txt@1 \"Manager\"", screen);

                // The second role's arrow opens the blank template on the Form tab.
                screen = phone.Send("tap btnRoleArrow@1");
                Assert.Contains("[TransactionNewActivity]", screen);
                Assert.Contains("page 0 of 4: [Form] | Detail | Attachments | Comments", screen);
                Assert.Contains("TextView txtFormCardViewLabel \"Requisition\"", screen);
            }
            using (var phone = Phone.SignedIn(server.ApiUrl, "bjones"))
            {
                // A user who may start nothing gets the message and stays on the home screen.
                var screen = phone.Send("tap btnNewLbl");
                Assert.Contains("You can't create anything.", screen);
                Assert.Contains("[MainActivity]", screen);
            }
        }

        [Fact]
        public async Task TheFormTabDrawsEachControlWithItsDefaultAndStoresWhatIsEntered()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");

            var screen = StartNew(phone, 0);
            Assert.Contains("EditText #801 hint=\"Enter Value\"", screen);
            Assert.Contains("EditText #803 (disabled)", screen);
            // The date field defaults to today in yyyy/MM/dd.
            Assert.Contains("EditText #805 \"" + DateTime.Now.ToString("yyyy/MM/dd") + "\" hint=\"Enter Date\"", screen);
            Assert.Contains("EditText #806 \"John Doe\" (disabled)", screen);
            Assert.Contains("Switch #807 [ ] No", screen);
            Assert.Contains("EditText #808 hint=\"Enter Value\"", screen);
            // Labels are coloured per field; the dump shows the colour name.
            Assert.Contains("TextView \"Description\" (text cherry_red)", screen);
            Assert.Contains("TextView@7 \"Notes\" (text blue_gray)", screen);

            // Cancelling the picker leaves the field as it was. A second open then sets the chosen
            // date.
            Assert.Contains("-- date picker", phone.Send("tap #805"));
            Assert.DoesNotContain("-- date picker", phone.Send("button negative"));
            Assert.Contains("-- date picker", phone.Send("tap #805"));
            Assert.Contains("EditText #805 \"2031/03/07\"", phone.Send("date 2031 3 7"));
            Assert.Contains("Switch #807 [x] Yes", phone.Send("check #807"));
            // Picking vendor row 2 fills that vendor's related fields, which are checked after
            // reopening below.
            phone.Run("type #801 Spare keyboards", "type #808 For the front desk", "tap #802", "item lvFinderList 2");

            // Saving assigns the next document number. The reopened document shows the vendor,
            // currency, the switch stored as True and the notes text.
            Assert.Contains("The transaction PR000124 was saved.", phone.Send("menu Save"));
            Assert.Contains("[MainActivity]", phone.Send("button neutral"));
            screen = OpenFromInbox(phone, 0, "Spare keyboards");
            Assert.Contains("[DocumentActivity] \"PR000124\"", screen);
            foreach (var value in new[] { "Initech", "GBP", "True", "For the front desk" })
                Assert.Contains('"' + value + '"', screen);
        }

        [Fact]
        public async Task AFinderListsTheServersRowsFiltersThemAndFillsTheRelatedFields()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            StartNew(phone, 0);

            var screen = phone.Send("tap #802");
            Assert.Contains("TextView txtLvFinderHeading \"Vendor\"", screen);
            Assert.Contains("ListView lvFinderList (3 rows)", screen);
            // A lowercase filter matches a capitalised name, narrowing 3 rows to 1. An empty
            // filter brings all 3 back.
            screen = phone.Send("type txtLvFinderFilter globex");
            Assert.Contains("ListView lvFinderList (1 rows)", screen);
            Assert.Contains("TextView lblKey2 \"VendorName: Globex Corp\"", screen);
            Assert.Contains("ListView lvFinderList (3 rows)", phone.Send("type txtLvFinderFilter"));

            // A pick closes the popup, sets the code in #802 and fills the read-only name in #803
            // and the currency in #804.
            screen = phone.Send("item lvFinderList 1");
            Assert.DoesNotContain("-- popup --", screen);
            Assert.Contains("EditText #802 \"V002\"", screen);
            Assert.Contains("EditText #803 \"Globex Corp\" (disabled)", screen);
            Assert.Contains("EditText #804 \"EUR\"", screen);

            // The item finder's rows depend on the chosen vendor (RelationParameters).
            screen = phone.Run("page pager 1", "menu detailActionAdd", "tap #4059");
            // The chosen vendor restricts the item finder to one row.
            Assert.Contains("ListView lvFinderList (1 rows)", screen);
            Assert.Contains("TextView lblKey1 \"ItemNo: I-200\"", screen);
        }

        [Fact]
        public async Task DetailRowsAreAddedEditedAndCancelledAndAFinderPickFillsOnlyItsOwnRow()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            StartNew(phone, 0);
            // Vendor row 0 is chosen first so the item finder has rows.
            phone.Run("tap #802", "item lvFinderList 0", "page pager 1");

            FillRow(phone, 0, "2");
            var screen = phone.Send("tap btnSaveDetailUpper");
            Assert.DoesNotContain("-- popup --", screen);
            Assert.Contains("TextView \"Details #1\"", screen);
            Assert.Contains("TextView txtvFieldValue@1 \"Laptop 14 inch\"", screen);

            // A second row's fields continue the index by five. @6 and @8 are its description and
            // cost, just as @1 and @3 are the first row's.
            FillRow(phone, 1, "3");
            screen = phone.Send("tap btnSaveDetailUpper");
            Assert.Contains("TextView txtvFieldValue@1 \"Laptop 14 inch\"", screen);
            Assert.Contains("TextView txtvFieldValue@3 \"1200.00\"", screen);
            Assert.Contains("TextView txtvFieldValue@6 \"Docking station\"", screen);
            Assert.Contains("TextView txtvFieldValue@8 \"180.00\"", screen);

            // TextView@1 is the second row's heading. Its popup holds that row's item, and the
            // quantity saved at @7 (2 + 5) is that row's, not the first's.
            screen = phone.Send("tap TextView@1");
            Assert.Contains("EditText #4059 \"I-101\"", screen);
            screen = phone.Run("type #4061 5", "tap btnSaveDetailLower");
            Assert.Contains("TextView txtvFieldValue@7 \"5\"", screen);

            // Cancel drops the new row: the next saved row is the third.
            Assert.DoesNotContain("-- popup --", phone.Run("menu detailActionAdd", "tap btnCancelDetailUpper"));
            FillRow(phone, 0, "1");
            screen = phone.Send("tap btnSaveDetailUpper");
            Assert.Contains("TextView@2 \"Details #3\"", screen);
            Assert.DoesNotContain("Details #4", screen);
        }

        [Fact]
        public async Task ACancelledRowEditLeavesTheRowAndTheColumnTotalAsTheyWereAndTheyAreSubmitted()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            StartNew(phone, 0);
            phone.Run("type #801 Laptops", "tap #802", "item lvFinderList 0", "page pager 1");
            FillRow(phone, 0, "2");
            phone.Send("tap btnSaveDetailUpper");

            // Editing the quantity to 9 recalculates the line total to 10800 (9 × 1200) while the
            // popup is open.
            Assert.Contains("EditText #4063 \"10800\"", phone.Run("tap TextView", "type #4061 9"));
            // Cancel restores the row's 2 and the column total of 2400 (2 × 1200). The submitted
            // block 1002 row holds those same values.
            var screen = phone.Send("tap btnCancelDetailUpper");
            Assert.Contains("TextView txtvFieldValue@2 \"2\"", screen);
            Assert.Contains("\"Line total Total:2400\"", screen);

            Assert.Contains("was routed to Mary Smith.", phone.Send("menu Submit"));
            var row = server.Store.Routings.Single(r => r.DocDesc == "Laptops").Data["1002"].Single();
            Assert.Equal(("2", "2400"), ((string)row["OQORDERED"], (string)row["EXTENDED"]));
        }

        [Fact]
        public async Task ARowsPopupShowsAndSavesOnlyThatRowsValuesAndAnOptionalDateMayStayEmpty()
        {
            await using var server = await ServerHost.StartAsync();
            // Adds an optional date column after the line total in the server's form before
            // sign-in, so the fetched template includes it.
            Field(server, "DTL_TOTAL").AddAfterSelf(new JObject
            {
                ["FieldID"] = 16, ["FieldCode"] = "DTL_NEEDBY", ["FieldOrder"] = 16, ["BlockID"] = 1002, ["ColumnName"] = "NEEDBY",
                ["FieldDesc"] = "Needed by", ["FieldDescLoc"] = "Needed by", ["FieldType"] = 3, ["CtlType"] = 4, ["PhoneField"] = true, ["TabletField"] = true
            });
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            StartNew(phone, 0);
            phone.Run("tap #802", "item lvFinderList 0", "page pager 1");
            FillRow(phone, 0, "2");
            var screen = phone.Send("tap btnSaveDetailUpper");
            // Saving a row with that date left empty raises no dialog.
            Assert.DoesNotContain("-- dialog", screen);
            Assert.Contains("TextView txtvFieldValue@1 \"Laptop 14 inch\"", screen);

            // A new row saved untouched gets nothing from the last row's popup.
            Assert.Contains("The field Quantity is required but has no value.", phone.Run("menu detailActionAdd", "tap btnSaveDetailUpper"));
            // Dismisses the message, then fills the second row with item row 1, quantity 3 and a
            // date.
            phone.Run("button neutral", "tap #4059", "item lvFinderList 1", "type #4061 3", "tap #4064");
            Assert.Contains("EditText #4064 \"2031/03/07\"", phone.Send("date 2031 3 7"));
            phone.Send("tap btnSaveDetailUpper");

            // The first row, opened in the same popup, shows its own empty date.
            screen = phone.Send("tap TextView");
            Assert.Contains("EditText #4059 \"I-100\"", screen);
            Assert.Contains("EditText #4064 hint=\"Enter Date\"", screen);
        }

        [Fact]
        public async Task DefaultsFillNewRowsAndAFinderDefaultFillsTheRelatedFieldsOfItsOwnRowOnly()
        {
            await using var server = await ServerHost.StartAsync();
            // Defaults are set on the server's fields before the phone fetches the template.
            Field(server, "HDR_VENDOR")["DefaultValue"] = "V001";
            Field(server, "DTL_ITEM")["DefaultValue"] = "I-101";
            Field(server, "DTL_QTY")["DefaultValue"] = "1";
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            Assert.Contains("EditText #802 \"V001\"", StartNew(phone, 0));

            var screen = phone.Run("type #801 Docks", "page pager 1", "menu detailActionAdd");
            Assert.Contains("EditText #4059 \"I-101\"", screen);
            Assert.Contains("EditText #4061 \"1\"", screen);
            // The first row takes item row 0. The second row is saved untouched, so it keeps the
            // item and quantity defaults.
            phone.Run("tap #4059", "item lvFinderList 0", "tap btnSaveDetailUpper");
            screen = phone.Run("menu detailActionAdd", "tap btnSaveDetailUpper");
            // The item default filled the related fields of the second row only (@6, @8). The
            // first row keeps its picked item at @1 and @3.
            Assert.Contains("TextView txtvFieldValue@1 \"Laptop 14 inch\"", screen);
            Assert.Contains("TextView txtvFieldValue@3 \"1200.00\"", screen);
            Assert.Contains("TextView txtvFieldValue@6 \"Docking station\"", screen);
            Assert.Contains("TextView txtvFieldValue@8 \"180.00\"", screen);

            Assert.Contains("was routed to Mary Smith.", phone.Send("menu Submit"));
            var header = server.Store.Routings.Single(r => r.DocDesc == "Docks").Data["1001"].Single();
            // The header default's related name and currency are stored with the submitted header.
            Assert.Equal(("Acme Supplies", "USD"), ((string)header["VDNAME"], (string)header["CURRENCY"]));
        }

        [Fact]
        public async Task HiddenFormFieldsNeitherStopASubmitNorKeepTheCalculatedFieldStale()
        {
            await using var server = await ServerHost.StartAsync();
            // Hides one field and adds a hidden read-only calculated field (days × 480) before
            // LV_HOURS. The submit must pass with both hidden.
            Field(server, "LV_REASON")["IsHidden"] = true;
            Field(server, "LV_HOURS").AddBeforeSelf(new JObject
            {
                ["FieldID"] = 26, ["FieldCode"] = "LV_MINUTES", ["FieldOrder"] = 25, ["BlockID"] = 2001, ["ColumnName"] = "MINUTES",
                ["FieldDesc"] = "Minutes", ["FieldDescLoc"] = "Minutes", ["FieldType"] = 6, ["CtlType"] = 6, ["PhoneField"] = true, ["TabletField"] = true,
                ["IsHidden"] = true, ["IsReadOnly"] = true, ["CalcFormula"] = "[LV_DAYS] * 480"
            });
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            StartNew(phone, 1);
            var to = DateTime.Today.AddDays(2);
            // Picks the to-date two days ahead.
            phone.Run("tap #822", $"date {to.Year} {to.Month} {to.Day}");

            // Entering 3 in #823 makes the calculated #825 show 24 (3 × 8) in the same screen
            // update.
            Assert.Contains("EditText #825 \"24\" (disabled)", phone.Send("type #823 3"));
            Assert.Contains("was routed to Mary Smith.", phone.Send("menu Submit"));
        }

        [Fact]
        public async Task ARowWithAnEmptyRequiredFieldOrANonNumberKeepsThePopupWithTheCodesMessage()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            StartNew(phone, 0);
            // A non-number is typed into the integer quantity and the required item and cost are
            // left empty.
            phone.Run("page pager 1", "menu detailActionAdd", "type #4061 two");

            // All three problems are reported in one dialog.
            var screen = phone.Send("tap btnSaveDetailUpper");
            Assert.Contains("The field Item is required but has no value.", screen);
            Assert.Contains("The value for field Quantity dit not return a integer result.", screen);
            Assert.Contains("The field Unit cost is required but has no value.", screen);

            // Dismissing keeps the popup open with the typed text kept.
            screen = phone.Send("button neutral");
            Assert.Contains("-- popup --", screen);
            Assert.Contains("EditText #4061 \"two\"", screen);
        }

        [Fact]
        public async Task CalculatedFieldsFollowEachStoredValueOnTheFormAndDetailTabs()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");

            StartNew(phone, 0);
            var screen = phone.Run("tap #802", "item lvFinderList 0", "page pager 1", "menu detailActionAdd", "tap #4059", "item lvFinderList 0", "type #4061 2");
            // The line total follows each stored value: 2 × 1200 = 2400, then 2 × 1000 = 2000 once
            // the cost changes.
            Assert.Contains("EditText #4063 \"2400\" (disabled)", screen);
            Assert.Contains("EditText #4063 \"2000\" (disabled)", phone.Send("type #4062 1000"));
            // The saved row's 2000 becomes the column total.
            Assert.Contains("TextView@1 \"Line total Total:2000\"", phone.Send("tap btnSaveDetailUpper"));

            Assert.Contains("[MainActivity]", phone.Send("back"));
            screen = StartNew(phone, 1);
            // A fresh leave form shows 0. It then tracks each entry: 3 gives 24 and 5 gives 40.
            Assert.Contains("EditText #825 \"0\" (disabled)", screen);
            Assert.Contains("EditText #825 \"24\" (disabled)", phone.Send("type #823 3"));
            Assert.Contains("EditText #825 \"40\" (disabled)", phone.Send("type #823 5"));
        }

        [Fact]
        public async Task TheAttachmentsTabTakesAFileAPhotoAndARecordingAndALongPressRemovesOne()
        {
            await using var server = await ServerHost.StartAsync();
            using var phone = Phone.SignedIn(server.ApiUrl, "jdoe");
            // The file is written in the phone's data directory so the picker and camera can be
            // handed its path.
            var file = Path.Combine(phone.DataDir, "quote.txt");
            File.WriteAllText(file, "Quote");
            StartNew(phone, 0);

            Assert.Contains("file picker is waiting", phone.Run("page pager 2", "menu mnuAttachFile"));
            Assert.Contains("TextView lblName \"quote.txt\"", phone.Send("pick " + file));
            Assert.Contains("camera is waiting", phone.Send("menu mnuAttachImage"));
            // The camera result takes a generated name, eWF_Camera_1.jpg, not the picked file's
            // name.
            Assert.Contains("TextView lblName@1 \"eWF_Camera_1.jpg\"", phone.Send("pick " + file));
            Assert.Contains("Button btnStopRecording", phone.Send("menu mnuAttachRecording"));
            var screen = phone.Send("tap btnStopRecording");
            Assert.Contains("ListView lvAttachments (3 rows)", screen);
            Assert.Contains("TextView lblName@2 \"eWF_Recording_", screen);
            // A recording has no file path set; tapping it hands the recording to a viewer.
            screen = phone.Send("item lvAttachments 2");
            Assert.DoesNotContain("FATAL EXCEPTION", screen);
            Assert.Contains("* intent for another app: android.intent.action.VIEW data=content://eWorkflow.x2013.R2.fileprovider/external/ValsaBex/Attachments/eWF_Recording_", screen);

            // A long press on row 1 removes the camera attachment, leaving 2 rows.
            screen = phone.Send("long lvAttachments 1");
            Assert.Contains("ListView lvAttachments (2 rows)", screen);
            Assert.DoesNotContain("eWF_Camera_1.jpg", screen);
        }

        [Fact]
        public async Task SubmittingValidatesFirstThenSendsTheDocumentWithRowsAttachmentAndCommentToTheNextUser()
        {
            await using var server = await ServerHost.StartAsync();
            // `Afternoon` supplies the phone's environment and the hour offset used to read its
            // clock.
            var (offset, environment) = DocumentActionJobsTests.Afternoon();
            using (var phone = new Phone(environment: environment))
            {
                phone.SignIn(server.ApiUrl, "jdoe");
                var file = Path.Combine(phone.DataDir, "quote-acme.txt");
                File.WriteAllText(file, "Quote from Acme");
                StartNew(phone, 0);
                // An empty submit is refused with the missing required header fields listed.
                var screen = phone.Send("menu Submit");
                Assert.Contains("The field Description is required but has no value.", screen);
                Assert.Contains("The field Vendor is required but has no value.", screen);
                phone.Send("button neutral");

                phone.Run("type #801 Laptops for the new team", "tap #802", "item lvFinderList 0", "page pager 1");
                FillRow(phone, 0, "2");
                phone.Send("tap btnSaveDetailUpper");
                FillRow(phone, 1, "3");
                // The phone-clock hour is sampled before attaching and again after. The stored
                // AttachedDate hour must match one of them even if the hour turns over in between.
                var hours = new[] { DateTime.UtcNow.AddHours(offset).ToString("yyyy/MM/dd HH"), null };
                phone.Run("tap btnSaveDetailUpper", "page pager 2", "menu mnuAttachFile", "pick " + file,
                    "page pager 3", "type txtCreateComment Please approve before Monday");
                hours[1] = DateTime.UtcNow.AddHours(offset).ToString("yyyy/MM/dd HH");
                screen = phone.Send("menu Submit");
                Assert.Contains("-- dialog \"Routing status\"", screen);
                Assert.Contains("The transaction PR000124 was routed to Mary Smith.", screen);
                Assert.Contains("[MainActivity]", phone.Send("button neutral"));
                var attached = server.Store.Routings.SelectMany(r => r.Attachments).Single(a => a.FileName == "quote-acme.txt");
                // The first 13 characters are yyyy/MM/dd HH.
                Assert.Contains(attached.AttachedDate.Substring(0, 13), hours);
            }
            using (var phone = Phone.SignedIn(server.ApiUrl, "msmith"))
            {
                // The next user in the route opens the document from their inbox.
                var screen = OpenFromInbox(phone, 0, "Laptops for the new team");
                Assert.Contains("[DocumentActivity] \"PR000124\"", screen);
                Assert.Contains("\"Acme Supplies\"", screen);
                screen = phone.Send("page pager 1");
                // The column total is 2400 + 3 × 180 = 2940, with 540 as the second row's line
                // total.
                foreach (var value in new[] { "I-100", "Laptop 14 inch", "2400", "I-101", "Docking station", "540", "Line total Total:2940" })
                    Assert.Contains('"' + value + '"', screen);
                Assert.Contains("TextView lblName \"quote-acme.txt\"", phone.Send("page pager 2"));
                Assert.Contains("TextView txtActionedFor \"Please approve before Monday\"", phone.Send("page pager 3"));
            }
        }

        /// <summary>
        /// Issue 26: a body over the server's size limit (set low here; the stand-in's is 100 MB) goes
        /// through the core's PutTransaction directly, as no phone run reaches the limit.
        /// </summary>
        [Fact]
        public async Task ATransactionOverTheSizeLimitIsNotPostedInUnlinkedPartsAndAStoppedUploadGivesItBack()
        {
            await using var server = await ServerHost.StartAsync();
            // Points the core's static base URL at this server so the view models reach it
            // directly.
            WorkflowBase.BaseURL = server.ApiUrl;
            var user = await new vmWFUserProfile().AuthenticateUser(new brivoNorUserCredentials { username = "jdoe", password = "password" });
            var created = await new vmWFTransaction().CreateTransaction(user, "1", "10", "Requester", "101");
            // 300 × 1,024 = 307,200 zero bytes encode to 409,600 Base64 characters per attachment.
            var content = Convert.ToBase64String(new byte[300 * 1024]);
            // Each call builds a fresh transaction, so each upload starts unchanged. Every copy
            // shares `created.RoutingData` and its comment.
            brivoNorTransactionNew Transaction() => new brivoNorTransactionNew
            {
                RoutingData = created.RoutingData,
                Form = created.Form,
                SaveAction = 4,
                AttachmentList = new ObservableCollection<brivoNorAttachmentList>
                {
                    new brivoNorAttachmentList { FileName = "a.bin", Attachment = content, ObjectState = 0 },
                    new brivoNorAttachmentList { FileName = "b.bin", Attachment = content, ObjectState = 0 }
                }
            };
            created.RoutingData.Comments = "Please approve";
            var documents = server.Store.Routings.Count;
            try
            {
                // Each attachment alone fits 600 KB, the whole body does not: a new document is refused.
                WorkflowBase.ContentSizeLimit = 600;
                // An empty routing id submits a new document.
                var status = await new vmWFTransactionNew().PutTransaction(user, Transaction(), "");
                Assert.Equal("Upload size limit of 600 KB exceeded", status.Message);
                // No document was added, so no part of the refused body was posted.
                Assert.Equal(documents, server.Store.Routings.Count);

                // An attachment too large alone stops the split upload of a document in the inbox.
                WorkflowBase.ContentSizeLimit = 300;
                var transaction = Transaction();
                var attachments = transaction.AttachmentList;
                // 5004 targets a document already in the inbox.
                status = await new vmWFTransactionNew().PutTransaction(user, transaction, "5004");
                Assert.StartsWith("Attachment a.bin, size of ", status.Message);
                // The caller gets back the same attachment list, save action 4 and its comment
                // after the stopped upload.
                Assert.Same(attachments, transaction.AttachmentList);
                Assert.Equal((4, "Please approve"), (transaction.SaveAction, transaction.RoutingData.Comments));
            }
            finally
            {
                // Puts the shared static limit back to 0 whether or not the asserts passed, so
                // other tests see it unchanged.
                WorkflowBase.ContentSizeLimit = 0;
            }
        }
    }
}
