/*
 * Fetches a JSON list of demo servers over HTTP and deserializes it into DemoServers, which the
 * constructor starts as an empty list so callers can read it before any load.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using WFCoreLib.DataModels.Generic;
using Newtonsoft.Json;


namespace WFCoreLib.ViewModels.Generic
{
    public class vmWfDemoServers
    {

        public List<brivoNorDemoServers> DemoServers { get; set; }

        public vmWfDemoServers()
        {
            DemoServers = new List<brivoNorDemoServers>();
        }

        public async Task<List<brivoNorDemoServers>> loadDemoServers()
        {

            try
            {
                // A fresh GUID in the query string makes every request URL distinct, so no cached
                // response from an earlier call is reused.
                string noCacheVar = "?noCache=" + Guid.NewGuid().ToString();

                HttpClient client = new HttpClient();
                var servers = new Uri("http://ewfdemo.example/api/values" + noCacheVar);
                client.BaseAddress = servers;

                var content = await client.GetStringAsync(servers);

                if (content == null)
                {
                    return null;
                }

                // A successful load replaces the stored list as well as returning it; on any
                // exception null is returned and DemoServers keeps its previous value.
                DemoServers = JsonConvert.DeserializeObject<List<brivoNorDemoServers>>(content);

                return DemoServers;

            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
