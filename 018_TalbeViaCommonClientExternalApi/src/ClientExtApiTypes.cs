/*
 * Defines the public external API for driving a desktop client over a local named-pipe WCF
 * connection, the version-matching flags used when starting or connecting, and the internal proxy
 * layer behind the API. ClientProxyPool turns the Begin/End method pairs of IClientExtContract
 * into tasks, and passes each task-returning call through Wrap with the one cancellation token
 * that instance owns. PoolFactory creates a proxy from an endpoint address. SharedContext runs
 * background housekeeping: a one-shot task deletes registered client entries whose files fail a
 * version check, and a 15-second periodic task probes each registered API host. Both background
 * routines watch a shared event that Dispose sets.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Interop;

namespace TalbeVia.Common.Client.ExternalApi
{
    public interface IClientExtApi : IDisposable
    {
        bool IsIdle { get; }

        bool IsConnected { get; }

        bool IsClosed { get; }

        string UserName { get; }

        Exception ConnectException { get; }

        void Ping();

        void Stop();

        Task<bool> WaitForIdleAsync(TimeSpan timeout);

        Task<bool> WaitForReadyAsync(TimeSpan timeout);

        Task<VocabularyResult> SelectVocabularyAsync(long ownerFormHandle, string[] types, VocabularySelectionInfo selectionInfo);

        Task<IList<long>> SelectJournalAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo);

        Task<IList<long>> SelectDocumentAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo);

        Task<IList<long>> SelectUserAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo);

        void ActivateWindow(long ownerFormHandle);

        Task ShowObjectByUrlAsync(string uri);

    }

    /// <summary>
    /// The values are distinct bits, so callers combine them with |; for example NotLessVersion |
    /// PreferOldVersions gives 0x0A.
    /// </summary>
    [Flags]
    public enum StartOptions
    {
        None = 0x00,
        ExactVersion = 0x01,
        NotLessVersion = 0x02,
        LastRun = 0x04,
        PreferOldVersions = 0x08
    }

    /// <summary>
    /// Bits 0x01, 0x02 and 0x08 match StartOptions, but 0x04 means PreferMainForm here rather than
    /// LastRun, so casting one enum to the other changes the meaning of that bit.
    /// </summary>
    [Flags]
    public enum ConnectOptions
    {
        None = 0x00,
        ExactVersion = 0x01,
        NotLessVersion = 0x02,
        PreferMainForm = 0x04,
        PreferOldVersions = 0x08
    }

    internal interface IClientProxy : ICommunicationObject, IDisposable
    {
        int ProcessId { get; }

        Task<bool> Authenticate(string user, string pass, string server);

        void Ping(bool keepConnection);

        Task<VocabularyResult> SelectVocabularyAsync(long ownerFormHandle, string[] types, VocabularySelectionInfo selectionInfo);

        Task<IList<long>> SelectJournalAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo);

        Task<IList<long>> SelectDocumentAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo);

        Task<IList<long>> SelectUserAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo);

        void ActivateWindow(long ownerFormHandle);

        Task ShowObjectByUrlAsync(string uri);

        System.ServiceModel.Description.ServiceEndpoint Endpoint { get; }

        ClientApiStates ClientState();

        void Cancel();
    }

    internal interface IPoolFactory
    {
        IClientProxy Create(string endpoint);
    }

    /// <summary>
    /// Each instance owns a single cancellation source. After Cancel, every later wrapped call on
    /// the same instance also receives the already-cancelled token.
    /// </summary>
    internal class ClientProxyPool : ClientBase<IClientExtContract>, IClientProxy
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ClientExtApi));

        public ClientProxyPool(string address) : base(new NetNamedPipeBinding(), new EndpointAddress(address))
        {
            // The second argument is the fallback, so the operation timeout is one hour unless the
            // ApiOperationTimeout setting supplies another value.
            InnerChannel.OperationTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("ApiOperationTimeout", TimeSpan.FromHours(1));
        }

        public int ProcessId
        {
            // Each read makes a synchronous call over the channel rather than returning a stored
            // value.
            get { return Channel.GetProcessId(); }
        }

        public Task<bool> Authenticate(string user, string pass, string server)
        {
            // The channel is captured once, so the begin and end lambdas run against the same
            // channel object.
            var channel = Channel;
            // FromAsync bridges the APM pair into a Task. The state argument is null because the
            // lambdas already close over everything they need.
            var task = Task.Factory.FromAsync(
                (c, s) => channel.BeginAuthenticate(user, pass, server, c, s),
                a => channel.EndAuthenticate(a), null);

            return Wrap(task);
        }

        public void Ping(bool keepConnection)
        {
            Channel.Ping(keepConnection);
        }

        public Task<VocabularyResult> SelectVocabularyAsync(long ownerFormHandle, string[] types, VocabularySelectionInfo selectionInfo)
        {
            var channel = Channel;

            var task = Task.Factory.FromAsync(
                (c, s) => channel.BeginSelectVocabulary(ownerFormHandle, types, selectionInfo, c, s),
                a => channel.EndSelectVocabulary(a), null);

            return Wrap(task);
        }

        public Task<IList<long>> SelectJournalAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo)
        {
            var channel = Channel;

            var task = Task.Factory.FromAsync(
                (c, s) => channel.BeginSelectJournal(ownerFormHandle, selectionInfo, c, s),
                a => channel.EndSelectJournal(a), null);

            return Wrap(task);
        }

        public Task<IList<long>> SelectDocumentAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo)
        {
            var channel = Channel;

            var task = Task.Factory.FromAsync(
                (c, s) => channel.BeginSelectDocument(ownerFormHandle, selectionInfo, c, s),
                a => channel.EndSelectDocument(a), null);

            return Wrap(task);
        }

        public Task<IList<long>> SelectUserAsync(long ownerFormHandle, VocabularySelectionInfo selectionInfo)
        {
            var channel = Channel;

            var task = Task.Factory.FromAsync(
                (c, s) => channel.BeginSelectUser(ownerFormHandle, selectionInfo, c, s),
                a => channel.EndSelectUser(a), null);

            return Wrap(task);
        }

        public void ActivateWindow(long ownerFormHandle)
        {
            var channel = Channel;
            // Begin is followed at once by End, so this call blocks the caller until the remote
            // side finishes. It is never wrapped, so Cancel does not affect it.
            var asyncResult = channel.BeginActivateWindow(ownerFormHandle, null, null);
            channel.EndActivateWindow(asyncResult);
        }

        public Task ShowObjectByUrlAsync(string uri)
        {
            var channel = Channel;

            // EndShowObjectByUrlAsync returns nothing, so a dummy 0 makes a Task<int> that the
            // generic Wrap accepts. It is then returned as a plain Task.
            var task = Task.Factory.FromAsync<int>(
                (c, s) => channel.BeginShowObjectByUrlAsync(uri, c, s),
                a =>
                {
                    channel.EndShowObjectByUrlAsync(a);
                    return 0;
                }, null);

            return Wrap(task);
        }

        System.ServiceModel.Description.ServiceEndpoint IClientProxy.Endpoint
        {
            get { return base.Endpoint; }
        }

        public ClientApiStates ClientState()
        {
            // The raw contract value is converted by its numeric value.
            return (ClientApiStates) Channel.ClientState();
        }

        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public void Cancel()
        {
            log.Debug("Cancel");
            _cancellation.Cancel();
        }

        private Task<T> Wrap<T>(Task<T> source)
        {
            return TaskHelper.WrapForCancel(source, _cancellation.Token);
        }
    }

    internal sealed class PoolFactory : IPoolFactory
    {
        public IClientProxy Create(string endpoint)
        {
            return new ClientProxyPool(endpoint);
        }
    }

    internal sealed class SharedContext : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ClientExtApi));

        /// <summary>
        /// This event is the stop signal for both background routines. CheckFiles polls it between
        /// entries, and it is passed into CheckHostForLife.
        /// </summary>
        private readonly ManualResetEventSlim _disposed = new ManualResetEventSlim(false);
        private Task _checkFileTask;
        private IPeriodicTimerTask _checkLife;

        public SharedContext()
        {
            // The periodic host check starts as soon as the context is constructed.
            _checkLife = TimerUtils.StartPeriodicTask(TimeSpan.FromSeconds(15), TaskCheckForLife);
            // CheckFiles runs once on the thread pool. VerifyClientsTask exposes this task so
            // callers can await the cleanup.
            _checkFileTask = Task.Factory.StartNew(CheckFiles);
        }

        public Task VerifyClientsTask
        {
            get { return _checkFileTask; }
        }

        private void CheckFiles()
        {
            Version appVersion;
            var clients = LocalRegistry.GetClientPaths(out appVersion);

            foreach (var client in clients)
            {
                // The event is checked before each entry, so after Dispose at most the current
                // entry is still processed.
                if (_disposed.IsSet)
                    return;
                // The try/catch is per entry, so one failing path is logged and skipped while the
                // rest are still checked.
                try
                {
                    var isValid = LocalRegistry.CheckFileVersion(client.LocalPath, client.Version, true);
                    if (!isValid)
                        LocalRegistry.DeleteClientPath(client.Version);
                }
                catch (Exception ex)
                {
                    log.InfoFormat("CheckFiles. Skip/failed {0} [{1}]: {2}", client.Version, client.LocalPath, ex);
                }
            }
        }

        private void TaskCheckForLife()
        {
            log.Debug("TaskCheckForLife. Start");

            var apiHosts = LocalRegistry.GetApiHosts();

            // One factory is shared by all hosts in this tick.
            var poolFactory = new PoolFactory();
            foreach (var host in apiHosts)
            {
                // Hosts are checked one after another, so a slow host delays the hosts after it
                // within the same tick.
                ClientExtApi.CheckHostForLife(host.Endpoint, 10, true, _disposed, poolFactory);
            }

            log.Debug("TaskCheckForLife. Exit");
        }

        void IDisposable.Dispose()
        {
            // The event is set before the timer is stopped, so loops that are already running see
            // the stop request right away.
            _disposed.Set();

            _checkLife.Stop();
            // Dispose waits at most 10 seconds. If CheckFiles is still inside a registry or file
            // call, Dispose returns without waiting for it to finish.
            _checkFileTask.Wait(TimeSpan.FromSeconds(10));
        }
    }
}
