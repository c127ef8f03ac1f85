using System;
using System.Collections.Concurrent;
using System.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeLinkRTSvcTests
{
    /// <summary>Runs the care server stand-in at the base URL the test config gives TranCareService.</summary>
    public abstract class CareServerTestBase : IDisposable
    {
        protected readonly CareServer.CareServer server = new CareServer.CareServer(ConfigurationManager.AppSettings["CareServerBaseUrl"] + "/");
        protected readonly BlockingCollection<Tuple<string, string>> received = new BlockingCollection<Tuple<string, string>>();

        protected CareServerTestBase()
        {
            server.Received += (path, json) => received.Add(Tuple.Create(path, json));
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }
    }
}
