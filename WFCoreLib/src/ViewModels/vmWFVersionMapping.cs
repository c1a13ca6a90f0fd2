/*
 * Asks the server whether this app version on a given device OS is still compatible.
 * GetWorkflowCompatible sends an unauthenticated GET with the OS as a number and the version
 * string. On success it deserializes the body into VersionMapping and raises PropertyChanged. On a
 * failed status it returns a freshly built result saying the app must be updated. Exceptions are
 * not turned into results, so they reach the caller.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Workflow;

namespace WFCoreLib.ViewModels
{
    public class vmWFVersionMapping : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (null != propertyChanged)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only set on the deserialized path; the built must-update results are neither stored here
        /// nor announced.
        /// </summary>
        public brivoNorVersionMapping VersionMapping { get; private set; }

        public async Task<brivoNorVersionMapping> GetWorkflowCompatible(DeviceOS deviceOS, string versionNumber)
        {
            try
            {
                string noCache = "?nocache=" + Guid.NewGuid().ToString();

                // A plain HttpClient is used, so no user credentials or token are sent.
                HttpClient httpClient = new HttpClient();
                // The enum is sent as its underlying number, e.g. a member with value 2 and
                // version "1.0.3" gives "&appType=2&appVersion=1.0.3". A value outside the Int16
                // range makes Convert throw OverflowException.
                Uri requestUri = new Uri(WorkflowBase.BaseURL + "/VersionMapping/CheckCompatibility" + noCache + "&appType=" + Convert.ToInt16(deviceOS).ToString() + "&appVersion=" + versionNumber);
                httpClient.BaseAddress = requestUri;

                HttpResponseMessage result = await httpClient.GetAsync(requestUri);
                if (result.IsSuccessStatusCode)
                {
                    string json = await result.Content.ReadAsStringAsync();

                    if (json == null)
                    {
                        // This has the same content as the non-success branch: Success is true and
                        // the status demands an update, so callers cannot tell which case produced
                        // it.
                        return new brivoNorVersionMapping { Success = true, CompatibleStatus = DeviceOSCompatibility.eWorkflowMustBeUpdated, InformationMessage = "eWorkflow version is outdated" };
                    }

                    VersionMapping = JsonConvert.DeserializeObject<brivoNorVersionMapping>(json);
                    NotifyPropertyChanged("VersionMapping");

                    return VersionMapping;
                }
                else // cannot get information from server - assume that app upgrade is required
                {
                    return new brivoNorVersionMapping { Success = true, CompatibleStatus = DeviceOSCompatibility.eWorkflowMustBeUpdated, InformationMessage = "eWorkflow version is outdated" };
                }
            }
            catch (WebException Wex) // don't do fault handling here.  We want to bubble up webexceptions!
            {
                // Only WebException is caught, and "throw;" keeps its stack trace. Since there is
                // no other catch, every exception propagates.
                throw;
            }
        }
    }
}
