/*
 * Handles sign-in and the signed-in user's profile against the workflow server. AuthenticateUser
 * posts the credentials as JSON to /account and keeps the returned credentials, whose token the
 * other calls send in an Authorization-Token header. GetUserProfile (also reached through
 * LoadData) reads /profile into UserProfile and sets IsDataLoaded, and PutUserProfile writes a
 * profile back. Failures mostly come back as null rather than as exceptions, and ResetUserProfile
 * only lowers the loaded flag.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels
{
    public class vmWFUserProfile : INotifyPropertyChanged
    {
        public brivoNorUser UserProfile { get; private set; }
        public brivoNorUserCredentials UserCredentials { get; private set; }
        public bool IsDataLoaded { get; private set; }

        public async Task<brivoNorUserCredentials> AuthenticateUser(brivoNorUserCredentials userObject)
        {
            try
            {
                string noCache = "?noCache=" + Guid.NewGuid().ToString();

                HttpContent content = new StringContent(JsonConvert.SerializeObject(userObject));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                HttpClient httpClient = GenralHelpers.LoadWFHttpClient(userObject);
                Uri requestUri = new Uri(WorkflowBase.BaseURL + "/account" + noCache);
                httpClient.BaseAddress = requestUri;

                HttpResponseMessage postResult = await httpClient.PostAsync(requestUri, content);

                if (postResult.IsSuccessStatusCode)
                {
                    string postResultString = await postResult.Content.ReadAsStringAsync();
                    try
                    {
                        // If the body cannot be deserialized, the catch below stores the message
                        // instead, as "message Inner: inner message" when there is an inner
                        // exception.
                        UserCredentials = JsonConvert.DeserializeObject<brivoNorUserCredentials>(postResultString);
                    }
                    catch (Exception ex)
                    {
                        UserCredentials = new brivoNorUserCredentials();
                        UserCredentials.error = ex.Message;

                        if (ex.InnerException != null)
                        {
                            UserCredentials.error = UserCredentials.error + " Inner: " + ex.InnerException.Message;
                        }
                    }

                    // Every double quote is removed from the token, e.g. "\"abc123\"" becomes
                    // abc123.
                    UserCredentials.token = UserCredentials.token.Replace("\"", "");
                    NotifyPropertyChanged("UserCredentials");
                    return UserCredentials;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Network failures and any exception above end here, so null covers both a
                // rejected sign-in and a failed call.
                return null;
            }
        }

        public async Task LoadData(brivoNorUserCredentials UserCredentials)
        {
            // GetUserProfile returns null on failure, so this assignment clears a previously
            // loaded profile. GetUserProfile on its own leaves the old profile in place when it
            // fails.
            UserProfile = await GetUserProfile(UserCredentials);
        }

        public void ResetUserProfile()
        {
            // Only the flag is cleared: UserProfile and UserCredentials keep their values.
            this.IsDataLoaded = false;
        }


        public async Task<brivoNorUser> GetUserProfile(brivoNorUserCredentials UserCredentials)
        {
            try
            {
                HttpClient httpClient = GenralHelpers.LoadWFHttpClient(UserCredentials);

                // TickCount only changes per millisecond, so two requests in the same millisecond
                // share a URL.
                Uri requestUri = new Uri(WorkflowBase.BaseURL + "/profile?UselessRandom=" + Environment.TickCount); //will stop user profile from being cached
                httpClient.BaseAddress = requestUri;

                httpClient.DefaultRequestHeaders.Add("Authorization-Token", UserCredentials.token);

                string json = await httpClient.GetStringAsync(requestUri);
                UserProfile = JsonConvert.DeserializeObject<brivoNorUser>(json);

                // The notification fires before IsDataLoaded is set, and IsDataLoaded gets no
                // notification of its own. Listeners reacting to "UserProfile" still see the old
                // flag.
                NotifyPropertyChanged("UserProfile");

                IsDataLoaded = true;
                return UserProfile;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the profile to the server. The result is "OK" when the server accepts it with an
        /// empty body, the body text otherwise (empty when a rejection carries none), and null on
        /// an exception.
        /// </summary>
        public async Task<string> PutUserProfile(brivoNorUserCredentials UserCredentials, brivoNorUser UserProfile)
        {
            try
            {
                HttpClient httpClient = GenralHelpers.LoadWFHttpClient(UserCredentials);
                // Starts with "&" because the URL already carries "?id=".
                string noCache = "&noCache=" + Guid.NewGuid().ToString();

                HttpContent content = new StringContent(JsonConvert.SerializeObject(UserProfile));
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                httpClient.DefaultRequestHeaders.Add("Authorization-Token", UserCredentials.token);
                // UniqueID is inserted as-is, e.g. 42 gives "/profile?id=42&noCache=<guid>".
                Uri requestUri = new Uri(WorkflowBase.BaseURL + "/profile?id=" + UserProfile.UniqueID + noCache);
                httpClient.BaseAddress = requestUri;

                HttpResponseMessage putMessageResult = await httpClient.PutAsync(requestUri, content);
                // The body is read whatever the status, so a rejection's message can be returned
                // to the caller.
                string result = await putMessageResult.Content.ReadAsStringAsync();

                //tag result will be empty if successful
                if (result == "" && putMessageResult.IsSuccessStatusCode)
                {
                    // The UserProfile parameter shadows the property, which this method does not
                    // assign. The notification only prompts listeners to re-read it.
                    NotifyPropertyChanged("UserProfile");
                    return "OK";
                }
                else
                {
                    return result;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
