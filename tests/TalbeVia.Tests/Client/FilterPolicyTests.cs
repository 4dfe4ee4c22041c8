/*
 * Checks when FilterPolicy.IsOfflineRequest sends a DOCUMENT request to the local store instead of
 * the server. The local data manager, service state and sync policy are Castle interface proxies
 * without a target. Each is answered by an Answers interceptor whose map the test changes between
 * calls, so one policy object is led through several states in order.
 */
namespace TalbeVia.Tests.Client
{
    using System.Collections.Generic;
    using Castle.DynamicProxy;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Client.Offline;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Exceptions;
    using Xunit;

    public class FilterPolicyTests
    {
        /// <summary>
        /// Answers the members named in the map (changeable between calls); everything else false.
        /// </summary>
        private class Answers : IInterceptor
        {
            public readonly Dictionary<string, bool> Values = new Dictionary<string, bool>();

            /// <summary>
            /// Property getters arrive as get_ methods, so the map keys use those names. A name
            /// missing from the map leaves value at false after TryGetValue.
            /// </summary>
            public void Intercept(IInvocation invocation)
            {
                bool value;
                Values.TryGetValue(invocation.Method.Name, out value);
                invocation.ReturnValue = value;
            }
        }

        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        [Fact]
        public void RequestGoesOfflineWhenTheServerIsDownAndOnlineOnlyForUnsyncedMailFolders()
        {
            var state = new Answers();
            var sync = new Answers();
            var policy = new FilterPolicy(Proxies.CreateInterfaceProxyWithoutTarget<ILocalDataManager>(new Answers()),
                Proxies.CreateInterfaceProxyWithoutTarget<IServiceState>(state), Proxies.CreateInterfaceProxyWithoutTarget<ISyncPolicy>(sync));
            var inbox = new CompoundKey(1999L);

            // With neither the server nor the local store available the request cannot be served
            // at all, and ServerIsNotAvailableException is thrown.
            Assert.Throws<ServerIsNotAvailableException>(() => policy.IsOfflineRequest(null, "DOCUMENT", inbox, null, null));

            state.Values["get_IsLocalStorageAvailable"] = true;
            // With only the local store available the request goes offline. With both available
            // and no sync flags set, it goes to the server.
            Assert.True(policy.IsOfflineRequest(null, "DOCUMENT", inbox, null, null));

            state.Values["get_IsOnlineServerAvailable"] = true;
            Assert.False(policy.IsOfflineRequest(null, "DOCUMENT", inbox, null, null));
            // The system inbox (folder 1999) is read locally once its sync is on; other folders stay online.
            sync.Values["get_SyncInboxMailFolder"] = true;
            Assert.True(policy.IsOfflineRequest(null, "DOCUMENT", inbox, null, null));
            Assert.False(policy.IsOfflineRequest(null, "DOCUMENT", new CompoundKey(2101L), null, null));
            Assert.False(policy.IsOfflineRequest(null, "DOCUMENT", new CompoundKey(5000L), null, null));

            // Even with inbox sync on, losing the local store sends the request back to the
            // server, which is still available.
            state.Values["get_IsLocalStorageAvailable"] = false;
            Assert.False(policy.IsOfflineRequest(null, "DOCUMENT", inbox, null, null));
        }
    }
}
