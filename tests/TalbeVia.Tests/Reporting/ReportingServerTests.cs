/*
 * Starts the reporting server and an application-server client in two separate AppDomains. Each
 * domain uses a copy of its part's shipped App.config, with the reporting server's ports replaced
 * by free ones, and the test checks that the client reaches that server. Results come back from
 * each domain through AppDomain.SetData and GetData, because the static callbacks run inside the
 * other domain. The server domain is started before the client asks, and both domains are unloaded
 * afterwards.
 */
namespace TalbeVia.Tests.Reporting
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Reporting.Server;
    using TalbeVia.Server.DataLayer.Reporting;
    using Xunit;

    public class ReportingServerTests
    {
        /// <summary>
        /// This is the output folder of the test assembly: the config copies are written here, and
        /// it is the ApplicationBase of both domains.
        /// </summary>
        private static readonly string Bin = Path.GetDirectoryName(typeof(ReportingServerTests).Assembly.Location);

        /// <summary>
        /// A domain with a copy of a part's shipped .config, the reporting server's two ports moved to the given ones.
        /// </summary>
        private static AppDomain WithShippedConfig(string part, int[] ports, [CallerFilePath] string here = null)
        {
            // CallerFilePath gives the path of this source file, so the shipped config is found
            // three folders up, under the part's config folder.
            var text = File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "..", part, "config", "App.config"));
            var copy = Path.Combine(Bin, part + ".config");
            File.WriteAllText(copy, text.Replace("localhost:8735/", "localhost:" + ports[0] + "/").Replace("localhost:8736/", "localhost:" + ports[1] + "/"));
            return AppDomain.CreateDomain(part, null, new AppDomainSetup { ApplicationBase = Bin, ConfigurationFile = copy });
        }

        private static void StartAsTheProgramDoes()
        {
            // Storing the opened host in the domain's data keeps a reference to it while the
            // domain is loaded.
            AppDomain.CurrentDomain.SetData("host", Program.Open(ElbeRen.CreateInstance()));
        }

        /// <summary>
        /// Calls the reporting server through the application server's own channels (043 Reporting).
        /// </summary>
        private static void AskAsTheApplicationServerDoes()
        {
            using (var connection = new ServerConnectionHolder())
            using (var server = connection.Get())
                AppDomain.CurrentDomain.SetData("version", server.Object.GetServerVersion());
            using (var initChannels = new ChannelPool<IElbeRenInitChannel>())
            using (var init = initChannels.Get())
                AppDomain.CurrentDomain.SetData("initialized", init.Object.IsInitialized());
        }

        [Fact]
        public void ApplicationServerReachesTheReportingServerOfItsConfig()
        {
            // Port 0 lets the system pick two free loopback ports. The listeners are stopped right
            // away so that the server can bind the same ports.
            var listeners = new[] { new TcpListener(IPAddress.Loopback, 0), new TcpListener(IPAddress.Loopback, 0) };
            Array.ForEach(listeners, l => l.Start());
            var ports = Array.ConvertAll(listeners, l => ((IPEndPoint)l.LocalEndpoint).Port);
            Array.ForEach(listeners, l => l.Stop());
            var server = WithShippedConfig("065_TalbeViaReportingServer", ports);
            var client = WithShippedConfig("067_TalbeViaServerService", ports);
            try
            {
                server.DoCallBack(StartAsTheProgramDoes);
                client.DoCallBack(AskAsTheApplicationServerDoes);
                Assert.Equal(new Version(CommonUtils.ApplicationVersion), client.GetData("version"));
                Assert.Equal(false, client.GetData("initialized"));
            }
            finally
            {
                AppDomain.Unload(client);
                AppDomain.Unload(server);
            }
        }
    }
}
