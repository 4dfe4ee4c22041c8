/*
 * Checks that UpdateInstructionRequest on an existing instruction, key 42, asks for an exclusive
 * lock on it. LockingServer answers every container call through one interceptor. It records the
 * LockItem array of every ILockServiceClient.Lock call, proxies other interfaces recursively and
 * returns defaults for value types. Whatever the request throws afterwards is ignored; only the
 * recorded locks are checked.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System.Collections.Generic;
    using System.Linq;
    using Castle.DynamicProxy;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces.Locks;
    using TalbeVia.Server.Processing;
    using Xunit;

    public class UpdateInstructionRequestTests
    {
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        /// <summary>
        /// A server whose lock service notes every lock asked for and holds none yet; every other
        /// call answers a stand-in or the default of its type.
        /// </summary>
        private class LockingServer : IInterceptor
        {
            public readonly List<LockItem> Locks = new List<LockItem>();

            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                // Matching the declaring type keeps Lock methods of other interfaces on the
                // ordinary path.
                if (invocation.Method.Name == "Lock" && invocation.Method.DeclaringType == typeof(ILockServiceClient))
                    Locks.AddRange((LockItem[])invocation.Arguments[0]);
                else if (type.IsInterface)
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget(type, this);
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(type);
            }
        }

        [Fact]
        public void UpdateOfAnExistingInstructionHoldsItExclusively()
        {
            var server = new LockingServer();
            var container = Proxies.CreateInterfaceProxyWithoutTarget<IObjectContainer>(server);
            var user = new UserData(3, "user", 1, 0, 0, new long[0], new long[0], new long[0], 3, null);

            // The exception is discarded because the lock request is made before any later failure
            // matters to this test.
            Record.Exception(() => new UpdateInstructionRequest(container, user, 42, new Dictionary<string, object>()).Execute());

            // Single requires exactly one recorded lock whose key is the one-part key 42.
            var instructionLock = server.Locks.Single(l => l.ObjectKey.SequenceEqual(new[] { 42L }));
            Assert.Equal(LockType.Exclusive, instructionLock.Type);
        }
    }
}
