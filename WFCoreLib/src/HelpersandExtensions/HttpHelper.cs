/*
 * Fetches a response body over HTTP GET for the workflow service. The two methods differ only in
 * how a failed status is reported: one returns an empty string, the other throws with the status
 * code and reason phrase.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;

namespace WFCoreLib.HelpersandExtensions
{
   internal static class HttpHelper
   {
       public static async Task<string> GetJsonResponseAsString(string partialUrl, brivoNorUserCredentials user, bool useToken = true)
       {
           // A path not starting with "http" is appended to WorkflowBase.BaseURL by plain
           // concatenation, so "api/items" becomes BaseURL + "api/items" with no separator added.
           if (!partialUrl.StartsWith("http"))
               partialUrl = WorkflowBase.BaseURL + partialUrl;

           var uri = new Uri(partialUrl);

           var client = GenralHelpers.LoadWFHttpClient(user);


           client.BaseAddress = uri;
           // The token goes in a custom Authorization-Token header; pass useToken as false for
           // calls that must not send it.
           if (useToken)
               client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
           var response = await client.GetAsync(uri);

           if (response.IsSuccessStatusCode)
               return await response.Content.ReadAsStringAsync();

           // A non-success status gives the same empty string that an empty successful body would.
           return "";
       }


       public static async Task<string> GetJsonResponseAsStringOrException(string partialUrl, brivoNorUserCredentials user, bool useToken = true)
       {
           if (!partialUrl.StartsWith("http"))
               partialUrl = WorkflowBase.BaseURL + partialUrl;

           var uri = new Uri(partialUrl);

           var client = GenralHelpers.LoadWFHttpClient(user);


           client.BaseAddress = uri;
           if (useToken)
               client.DefaultRequestHeaders.Add("Authorization-Token", user.token);
           var response = await client.GetAsync(uri);

           if (response.IsSuccessStatusCode)
               return await response.Content.ReadAsStringAsync();

           throw new Exception( response.StatusCode + ": " + response.ReasonPhrase);
       }
   }
}
