using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Globalization;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WeLinkRTSvcTests
{
    /// <summary>Runs the care server stand-in at the base URL the test config gives TranCareService.</summary>
    public abstract class CareServerTestBase : IDisposable
    {
        protected readonly CareServer.CareServer server = new CareServer.CareServer(ConfigurationManager.AppSettings["CareServerBaseUrl"] + "/");
        protected readonly BlockingCollection<Tuple<string, string>> received = new BlockingCollection<Tuple<string, string>>();

        static CareServerTestBase()
        {
            // The service's region comes from the culture, and Mono has none for LANG=C.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");
            // HKLM values that a test sets go to a store of the tests', not the machine's.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
        }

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
