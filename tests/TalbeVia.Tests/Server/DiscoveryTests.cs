/*
 * Runs a discovery Find in a separate AppDomain configured with the application server's shipped
 * App.config, and checks that it returns exactly the net.tcp endpoint. The found addresses come
 * back as strings through domain data, because the static callback runs in the other domain.
 */
namespace TalbeVia.Tests.Server
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using TalbeVia.Common.Interfaces.Discovery;
    using TalbeVia.CommonTypes;
    using TalbeVia.Server;
    using Xunit;

    public class DiscoveryTests
    {
        private static string ShippedServerConfig([CallerFilePath] string here = null)
        {
            // CallerFilePath makes the path relative to this source file, reaching the shipped
            // config three folders up.
            return Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", "067_TalbeViaServerService", "config", "App.config");
        }

        /// <summary>
        /// Asks the server of the shipped .config for IDorvaDor as the client does (transport and
        /// NotSecured scopes) and keeps the addresses it finds.
        /// </summary>
        private static void FindAsTheClientDoes()
        {
            // The DorvaDor instance is created without running any constructor, so Find here works
            // only from the domain's configuration.
            var server = (DorvaDor)FormatterServices.GetUninitializedObject(typeof(DorvaDor));
            var found = server.Find(new FindCriteria(typeof(IDorvaDor), TalbeViaDiscovery.NetTcp, TalbeViaDiscovery.NotSecured));
            AppDomain.CurrentDomain.SetData("found", found.Select(e => e.Endpoint.ToString()).ToArray());
        }

        [Fact]
        public void ClientFindsTheServerOverNetTcpWithoutSecurity()
        {
            // The test output folder is the domain's base so that it loads the same assemblies as
            // the test.
            var domain = AppDomain.CreateDomain("server", null, new AppDomainSetup
            {
                ApplicationBase = Path.GetDirectoryName(typeof(DiscoveryTests).Assembly.Location),
                ConfigurationFile = ShippedServerConfig()
            });
            try
            {
                domain.DoCallBack(FindAsTheClientDoes);
                Assert.Equal(new[] { "net.tcp://localhost:8731/TalbeVia/DorvaDor" }, (string[])domain.GetData("found"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
