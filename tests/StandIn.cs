using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.StandIn;

namespace Prinotix.Tests
{
    /// <summary>
    /// The server's stand-in on a free loopback port, with the program pointed at it and a new
    /// local store.
    /// </summary>
    sealed class StandIn : IAsyncDisposable
    {
        private WebApplication app;
        public Server Server;

        public static async Task<StandIn> Start()
        {
            StandIn running = new StandIn();
            running.app = Server.Build("0", out running.Server);
            await running.app.StartAsync();
            Helper.OurContact = null;
            Helper.SystemSettings = new Settings { ID = 1, domain = running.app.Urls.First() };
            return running;
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }
}
