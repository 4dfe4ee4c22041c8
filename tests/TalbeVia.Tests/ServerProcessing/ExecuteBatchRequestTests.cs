/*
 * Runs ExecuteBatchRequest over two update operations, with every container call answered by a
 * Castle DynamicProxy interceptor. The interceptor returns itself whenever an
 * IBatchProcessorFactory is asked for, so CreateProcessor hands out the queued processors in the
 * order the operations ask for them. The first processor's Parse returns a replacement whose
 * result is already 42, while its own result is never set. The second processor reads operation
 * 0's result from the batch context while parsing. The test passes only if that read sees 42, the
 * replacement's value.
 */
namespace TalbeVia.Tests.ServerProcessing
{
    using System.Collections.Generic;
    using Castle.DynamicProxy;
    using TalbeVia.Common.Interfaces.CommonTypes.Batches;
    using TalbeVia.CommonTypes;
    using TalbeVia.Server;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces.Locks;
    using TalbeVia.Server.Processing.Batches;
    using Xunit;

    public class ExecuteBatchRequestTests
    {
        /// <summary>
        /// One generator is shared by every interceptor in the class, so each interface's proxy
        /// type is generated once and reused.
        /// </summary>
        private static readonly ProxyGenerator Proxies = new ProxyGenerator();

        /// <summary>
        /// A server that hands out the given processors in turn; every other call answers a
        /// stand-in or the default of its type.
        /// </summary>
        private class Server : IInterceptor, IBatchProcessorFactory
        {
            /// <summary>
            /// Processors leave in constructor order; a third CreateProcessor call on two
            /// processors makes Dequeue throw InvalidOperationException.
            /// </summary>
            private readonly Queue<IBatchProcessor> _processors;

            public Server(params IBatchProcessor[] processors)
            {
                _processors = new Queue<IBatchProcessor>(processors);
            }

            public IBatchProcessor CreateProcessor(BatchOperation operation, IBatchContext context)
            {
                var processor = _processors.Dequeue();
                // Only a Dependent is given the context, because it alone reads another
                // operation's result.
                var dependent = processor as Dependent;
                if (dependent != null)
                    dependent.Context = context;
                return processor;
            }

            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                // The factory check must come before the general interface case. Otherwise the
                // factory would be answered by a fresh proxy and the queued processors would never
                // be used.
                if (type == typeof(IBatchProcessorFactory))
                    invocation.ReturnValue = this;
                else if (type.IsInterface)
                    invocation.ReturnValue = Proxies.CreateInterfaceProxyWithoutTarget(type, this);
                else if (type.IsValueType && type != typeof(void))
                    invocation.ReturnValue = System.Activator.CreateInstance(type);
            }
        }

        private class Processor : IBatchProcessor
        {
            /// <summary>
            /// The test sets this on the replacement before executing; on the replaced processor it
            /// stays unset.
            /// </summary>
            public readonly FutureSimpleValue<CompoundKey> Result = new FutureSimpleValue<CompoundKey>();
            public IBatchProcessor Replacement;

            public IFutureValue<CompoundKey> FutureResult { get { return Result; } }
            /// <summary>
            /// Parse returns Replacement, which is null unless the test sets it.
            /// </summary>
            public virtual IBatchProcessor Parse(ICollection<LockItem> lockItems) { return Replacement; }
            public void Prepare() { }
            public CompoundKey Execute() { return 0L; }
            public bool NeedsPostprocessing { get { return false; } }
            public void Postprocess() { }
        }

        /// <summary>
        /// Reads the result of the first operation while parsing, as an update of an object named
        /// by an earlier operation does to lock it.
        /// </summary>
        private class Dependent : Processor
        {
            public IBatchContext Context;
            public object Seen;

            public override IBatchProcessor Parse(ICollection<LockItem> lockItems)
            {
                // Index 0 is the first operation of the batch. If it has no value yet, Seen stays
                // null and the assertion fails instead of throwing.
                var first = Context.TryReferByIndex(0);
                // The result is boxed as a long so that Assert.Equal(42L, ...) compares two boxed
                // longs.
                Seen = first.HasValue ? (object)(long)first.Get() : null;
                return null;
            }
        }

        [Fact]
        public void LaterOperationSeesTheResultOfTheProcessorThatReplacedAnEarlierOne()
        {
            var replacement = new Processor();
            // The value is set before Execute, so it is ready when the dependent parses.
            replacement.Result.Set(42L);
            var dependent = new Dependent();
            var server = new Server(new Processor { Replacement = replacement }, dependent);
            var container = Proxies.CreateInterfaceProxyWithoutTarget<IObjectContainer>(server);
            var user = new UserData(3, "user", 1, 0, 0, new long[0], new long[0], new long[0], 3, null);
            var batch = new BatchRequest { Operations = new List<BatchOperation> { new UpdateOperation(), new UpdateOperation() } };

            new ExecuteBatchRequest(container, user, batch).Execute();

            Assert.Equal(42L, dependent.Seen);
        }
    }
}
