using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using WorkflowServer;

namespace WFMobile.Tests
{
    /// <summary>
    /// The workflow server stand-in started in-process on a free loopback port, with a fresh store
    /// from its seed data; disposing stops it. ApiUrl is what WorkflowBase.BaseURL points at.
    /// </summary>
    public sealed class ServerHost : IAsyncDisposable
    {
        private WebApplication _app;
        public string BaseAddress { get; private set; }
        public string ApiUrl => BaseAddress + "/api";
        /// <summary>What the server holds now, e.g. its sessions with the credentials each sign-in sent.</summary>
        public Store Store => _app.Services.GetRequiredService<Store>();

        public static async Task<ServerHost> StartAsync()
        {
            var (app, baseAddress) = await Server.StartAsync();
            return new ServerHost { _app = app, BaseAddress = baseAddress };
        }

        public async ValueTask DisposeAsync() => await Server.StopAsync(_app);
    }
}
