/*
 * Exposes a named-pipe WCF client's Begin/End operations as Tasks, all tied to one cancellation
 * token owned by the proxy. Each async method reads the channel once, builds a Task with FromAsync
 * and passes it through Wrap, so a single Cancel call reaches every wrapped task. Ping, Shutdown
 * and ProcessId call the channel synchronously and do not use the token.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading.Tasks;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace FenreMex.Connect.WCF
{
    /// <summary>
    /// Класс обёрток для линковки WCF методов с асинхронным методами с TAP, который можно отменить
    /// </summary>
    internal class ClientProxyPool : ClientBase<IFenreMexContract>, IFenreMexProxy, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// There is one source for the proxy's whole life, and a CancellationTokenSource cannot be
        /// reset, so after Cancel the proxy stays cancelled.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource _cancellation =
            new System.Threading.CancellationTokenSource();

        public ClientProxyPool(string address) : base(
            new NetNamedPipeBinding(), new EndpointAddress(address))
        {
            // The operation timeout comes from the FenreMexOperationTimeout app setting, with one
            // hour passed as the fallback value.
            InnerChannel.OperationTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("FenreMexOperationTimeout",
                TimeSpan.FromHours(1d));
        }

        public int ProcessId => Channel.GetProcessId();

        public Task<ScanResult> ScanFile(string defaultPath)
        {
            // The channel is read once into a local so the Begin and End lambdas both use the same
            // channel instance.
            var channel = Channel;
            var task = Task.Factory.FromAsync<ScanResult>(
                            (c, s) => channel.BeginScanFile(defaultPath, c, s),
                            a => channel.EndScanFile(a),
                            null);
            return Wrap(task);
        }

        public Task<ScanResult> CheckScan()
        {
            var channel = Channel;
            var task = Task.Factory.FromAsync<ScanResult>(
                            (c, s) => channel.BeginCheckScan(c, s),
                            a => channel.EndCheckScan(a),
                            null);
            return Wrap(task);
        }

        public void Ping()
        {
            Channel.Ping();
        }

        public Task ActivateWindow()
        {
            var channel = Channel;
            // The bool that EndActivateWindow returns is dropped, because the method returns the
            // task only as a plain Task.
            var task = Task.Factory.FromAsync<bool>(
                            (c, s) => channel.BeginActivateWindow(c, s),
                            a => channel.EndActivateWindow(a),
                            null);
            return Wrap(task);
        }

        public Task WarmUp()
        {
            var channel = Channel;
            var task = Task.Factory.FromAsync<bool>(
                            (c, s) => channel.BeginWarmUp(c, s),
                            a => channel.EndWarmUp(a),
                            null);
            return Wrap(task);
        }

        public void Shutdown()
        {
            Channel.Shutdown();
        }

        public void Cancel()
        {
            log.Debug("Cancel");
            // This cancels only the shared token. It makes no call on the channel itself.
            _cancellation.Cancel();
        }

        private Task<T> Wrap<T>(Task<T> source) => TaskHelper.WrapForCancel(source, _cancellation.Token);
    }
}
