using System.Linq;
using System.Threading.Tasks;
using WFCoreLib;
using WFCoreLib.DataModels.Generic;
using WFCoreLib.DataModels.Workflow;
using Xunit;

namespace WFMobile.Tests
{
    /// <summary>
    /// Sign-in and routing through the core library's view models against the server stand-in.
    /// </summary>
    [Collection("WorkflowBase")]
    public class SignInAndRoutingTests
    {
        private static async Task<brivoNorUserCredentials> SignIn(string user, string password)
        {
            var credentials = await WorkflowBase.ViewModel_UserProfile.AuthenticateUser(
                new brivoNorUserCredentials { username = user, password = password, deviceid = "test", devicename = "test", devicetype = "68" });
            credentials.username = user;
            return credentials;
        }

        [Fact]
        public async Task ApprovedDocumentReachesTheNextActivitysInboxWithAHistoryRow()
        {
            await using var server = await ServerHost.StartAsync();
            WorkflowBase.BaseURL = server.ApiUrl;

            var manager = await SignIn("msmith", "password");
            Assert.Equal("", manager.error);
            await WorkflowBase.ViewModel_WFDocumentHeaders.LoadData(manager, "1");
            var header = WorkflowBase.ViewModel_WFDocumentHeaders.DocumentHeaders.Single(d => d.DocDesc == "Laptops for new hires");
            var transaction = await WorkflowBase.ViewModel_WFTransaction.GetTransaction(manager, header.RoutingID.ToString(), header.FormID.ToString());
            transaction.RoutingData.Comments = "Approved";
            var status = await WorkflowBase.ViewModel_WFTransactionNew.PutTransaction(manager, new brivoNorTransactionNew
            {
                RoutingData = transaction.RoutingData, Form = transaction.Form, AttachmentList = transaction.AttachmentList, SaveAction = 1
            }, header.RoutingID.ToString());
            Assert.Null(status.Message);
            Assert.Equal(new[] { "Alice Ford" }, status.RolesUsers.Values.Single());

            var finance = await SignIn("aford", "password");
            await WorkflowBase.ViewModel_WFDocumentHeaders.LoadData(finance, "1");
            Assert.Contains(WorkflowBase.ViewModel_WFDocumentHeaders.DocumentHeaders, d => d.RoutingID == header.RoutingID);
            var history = await WorkflowBase.ViewModel_WFRoutingHistory.GetRoutingHistory(finance, header.RoutingID.ToString());
            Assert.Equal(("msmith", "Approved"), (history.Last().UserID, history.Last().Comments));
        }

        [Fact]
        public async Task WrongPasswordGetsTheServersErrorAndNoToken()
        {
            await using var server = await ServerHost.StartAsync();
            WorkflowBase.BaseURL = server.ApiUrl;

            var credentials = await SignIn("msmith", "wrong");

            Assert.Equal("Invalid user name or password.", credentials.error);
            Assert.Equal("", credentials.token);
        }
    }
}
