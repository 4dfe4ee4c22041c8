/*
 * Drives CurrentUserProcessor and InstructionFolderProcessor through ProcessData, with Castle
 * proxies in place of the local store, sync policy and event sink. Each proxy is backed by a
 * Recorder that both answers calls and logs them. A test sets the answers, calls ProcessData, then
 * checks which store methods were called and with what arguments. The first test runs one
 * processor twice in a row and clears the log in between; the second checks a single subfolder
 * reply.
 */
namespace TalbeVia.Tests.Client
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Castle.DynamicProxy;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.Client.Offline;
    using TalbeVia.Client.Offline.Sync;
    using TalbeVia.Client.Offline.Sync.Processor;
    using TalbeVia.CommonTypes;
    using TalbeVia.Offline.Common;
    using Xunit;

    /// <summary>
    /// Processing of the server's answers by the offline client's sync processors, with the local
    /// store, sync policy and event sink standing in.
    /// </summary>
    public class SyncProcessorTests
    {
        /// <summary>
        /// Records every call; answers the members named in the map, a policy time with the time
        /// it was given, anything else with the default.
        /// </summary>
        private class Recorder : IInterceptor
        {
            public readonly List<IInvocation> Calls = new List<IInvocation>();
            /// <summary>
            /// Answers are keyed by method name, so overloads share one answer. Each function
            /// receives the call's arguments.
            /// </summary>
            public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

            /// <summary>
            /// Each call is logged before it is answered. Without an answer, a DateTime method
            /// given a single DateTime returns that same time. Other value types get their default,
            /// because a null return cannot be unboxed to a value type, and reference types stay
            /// null.
            /// </summary>
            public void Intercept(IInvocation invocation)
            {
                Calls.Add(invocation);
                Func<object[], object> answer;
                var type = invocation.Method.ReturnType;
                if (Answers.TryGetValue(invocation.Method.Name, out answer))
                    invocation.ReturnValue = answer(invocation.Arguments);
                else if (type == typeof(DateTime) && invocation.Arguments.Length == 1 && invocation.Arguments[0] is DateTime)
                    invocation.ReturnValue = invocation.Arguments[0];
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = Activator.CreateInstance(type);
            }

            /// <summary>
            /// Returns the calls to one method, in the order they were made, so a test can check
            /// how often a store method was called and with what.
            /// </summary>
            public IInvocation[] Of(string method)
            {
                return Calls.Where(c => c.Method.Name == method).ToArray();
            }
        }

        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        private static T Proxy<T>(Recorder recorder) where T : class
        {
            return Proxies.CreateInterfaceProxyWithoutTarget<T>(recorder);
        }

        /// <summary>
        /// Builds a CURRENTUSER table with one ID row per id given.
        /// </summary>
        private static DataSet UserData(params long[] ids)
        {
            var table = new DataTable("CURRENTUSER");
            table.Columns.Add("ID", typeof(long));
            foreach (var id in ids)
                table.Rows.Add(id);
            return new DataSet { Tables = { table } };
        }

        [Fact]
        public void CurrentUserIsSavedOnTheFirstSyncAndDeletedWhenTheServerSendsNone()
        {
            var storage = new Recorder();
            var sink = new Recorder();
            var processor = new CurrentUserProcessor(Proxy<ILocalDataStorage>(storage), Proxy<ISyncPolicy>(new Recorder()),
                Proxy<IDataLayerEventSink>(sink), null);
            // Maps a scheduler key to a CURRENTUSER object whose key is taken from the scheduler
            // key's ObjectID1.
            storage.Answers["TranslateSchedulerKey"] = a => new ScheduleKeyInfo
            {
                EntityName = "CURRENTUSER",
                Key = new CompoundKey(((ScheduleKey)a[0]).ObjectID1)
            };

            // Nothing stored yet: the server's user is saved under its id.
            storage.Answers["GetObjectList"] = a => new DataSet();
            var item = new SchedulerItem { Key = new ScheduleKey(), Status = 1 };
            // The store answers with an empty DataSet and the server sends id 7, so the id comes
            // from the server and ReceiveId is not asked for one.
            var result = processor.ProcessData(item, new SyncMethodResult { Data = UserData(7) }, true);

            Assert.Equal(PostProcessAction.Complete, result.Action);
            Assert.Equal(7L, item.Key.ObjectID1);
            Assert.Empty(storage.Of("ReceiveId"));
            Assert.Equal(new CompoundKey(7L), storage.Of("SaveObject").Single().Arguments[0]);
            Assert.Single(sink.Of("ReceiveData"));

            // The server no longer sends the user: the stored one is deleted.
            storage.Calls.Clear();
            // Now the store holds user 7, while the server sends an empty DataSet without a
            // CURRENTUSER table, which counts as no user.
            storage.Answers["GetObjectList"] = a => UserData(7);
            result = processor.ProcessData(item, new SyncMethodResult { Data = new DataSet() }, true);

            Assert.Equal(PostProcessAction.Complete, result.Action);
            Assert.Equal(new CompoundKey(7L), storage.Of("DeleteObject").Single().Arguments[0]);
            Assert.Empty(storage.Of("SaveObject"));
        }

        [Fact]
        public void FetchedSubfoldersAreSavedAndScheduledForTheirOwnSync()
        {
            var storage = new Recorder();
            var processor = new InstructionFolderProcessor(Proxy<ILocalDataStorage>(storage), Proxy<ISyncPolicy>(new Recorder()),
                Proxy<IDataLayerEventSink>(new Recorder()), null);
            // One fetched folder, id 5000, with its server update time. The table name matches the
            // ObjectType given for it in the reply.
            var folder = new DataTable("INSTRUCTIONFOLDER");
            folder.Columns.Add("ID", typeof(long));
            folder.Columns.Add("ServerLastUpdateTime", typeof(DateTime));
            folder.Rows.Add(5000L, new DateTime(2024, 3, 1));
            // RequestTag.SubfolderData marks this as the answer to a subfolder request. Each
            // ObjectData carries its own key, type and DataSet.
            var data = new SyncMethodResult
            {
                Request = new RequestData { Tag = RequestTag.SubfolderData },
                ObjectData = new[] { new ObjectData { ID = new CompoundKey(5000L), ObjectType = "INSTRUCTIONFOLDER", Data = new DataSet { Tables = { folder } } } }
            };

            var result = processor.ProcessData(new SchedulerItem { Key = new ScheduleKey(), Status = 1 }, data, true);

            // The result is CompleteIfLast rather than Complete. The folder is saved under its
            // key, and a single SetItem call with the InstructionFolder action as its second
            // argument schedules the folder's own sync.
            Assert.Equal(PostProcessAction.CompleteIfLast, result.Action);
            Assert.Equal(new CompoundKey(5000L), storage.Of("SaveObject").Single().Arguments[0]);
            Assert.Equal(SyncActions.InstructionFolder, storage.Of("SetItem").Single().Arguments[1]);
        }
    }
}
