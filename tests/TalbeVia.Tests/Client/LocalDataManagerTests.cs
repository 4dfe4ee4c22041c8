/*
 * Checks that the offline client's local data manager, asked to undelete document 42, reports
 * success, sets that object's local status to Modified and runs exactly one request against the
 * local store. The store is a Castle proxy whose interceptor records each call. It answers
 * GetObjectHeader with a DOCUMENT header for the asked key, gives value-returning calls their
 * type's default and leaves reference results unset.
 */
namespace TalbeVia.Tests.Client
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using Castle.DynamicProxy;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Client.Offline;
    using TalbeVia.CommonTypes;
    using Xunit;

    /// <summary>
    /// Operations of the offline client's local data manager, with the local store standing in.
    /// </summary>
    public class LocalDataManagerTests
    {
        /// <summary>
        /// Records every call; knows one stored document, answers anything else with the default.
        /// </summary>
        private class Storage : IInterceptor
        {
            /// <summary>
            /// Every intercepted call in order, so the test can find SetLocalStatus and count
            /// ExecuteRequest.
            /// </summary>
            public readonly List<IInvocation> Calls = new List<IInvocation>();

            public void Intercept(IInvocation invocation)
            {
                Calls.Add(invocation);
                var type = invocation.Method.ReturnType;
                // The header's key is built from the first argument, which must be a boxed long;
                // 42 in the test gives CompoundKey(42L).
                if (invocation.Method.Name == "GetObjectHeader")
                    invocation.ReturnValue = new ObjectHeader { Key = new CompoundKey((long)invocation.Arguments[0]), EntityName = "DOCUMENT" };
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = Activator.CreateInstance(type);
            }
        }

        [Fact]
        public void UndeletingAStoredDocumentMarksItChangedAndNotDeleted()
        {
            var storage = new Storage();
            // Only the local store is given; the other arguments are a fresh
            // SynchronizationContext and nulls.
            var manager = new LocalDataManager(new SynchronizationContext(), null,
                new ProxyGenerator().CreateInterfaceProxyWithoutTarget<ILocalDataStorage>(storage), null, null);

            Assert.True(manager.UndeleteDocument(42));

            var status = storage.Calls.Single(c => c.Method.Name == "SetLocalStatus");
            Assert.Equal(new CompoundKey(42L), status.Arguments[0]);
            // The new state is the third argument of SetLocalStatus; the first is the key.
            Assert.Equal(LocalObjectState.Modified, status.Arguments[2]);
            Assert.Single(storage.Calls, c => c.Method.Name == "ExecuteRequest");
        }
    }
}
