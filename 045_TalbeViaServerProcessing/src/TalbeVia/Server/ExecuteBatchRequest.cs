/*
 * Runs a request's list of operations as one batch, moving every operation's processor through
 * ordered parse, lock, prepare, execute and postprocess phases. A per-batch BatchContext carries
 * the optional input streams, the current phase, the index being processed and each item's future
 * result, registered before any phase starts. Parse fills one shared list of lock requests, which
 * is merged per object key and locked before prepare and released after the transaction. A failure
 * in any phase is logged with its operation index, reported to the context and rethrown. Results
 * are read from each item's merged future only after the locks are released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.DataLayer.Locks.Service;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Processing.Batches;
using log4net;

namespace TalbeVia.Server
{
    public class ExecuteBatchRequest : Processing.Request
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// May be null; this is only checked when the batch is executed, not at construction.
        /// </summary>
        private readonly BatchRequest _request;

        // ReSharper disable once TooManyDependencies
        public ExecuteBatchRequest(IObjectContainer objectContainer, IUserData userData, BatchRequest request) : base(objectContainer, userData, null, 0)
        {
            _request = request;
        }

        public sealed override void Execute()
        {
            // Any exception from the batch propagates and leaves Response unassigned.
            Response = ExecuteBatch();
        }

        private BatchResult ExecuteBatch()
        {
            if (_request == null)
            {
                throw new LoggedArgumentNullException("Request is null", log);
            }
            if (_request.Operations == null)
            {
                throw new LoggedArgumentNullException("Request.Operations is null", log);
            }

            log.DebugFormat("ExecuteBatch. {0}", _request);

            // Filled by each processor's Parse and handed to the lock service only after all
            // operations are parsed.
            var lockItems = new List<LockItem>();

            // The context is disposed on every exit path, including the rethrow in the catch
            // below.
            using (var ctx = new BatchContext(Container, User, _request))
            {
                // Stream input is attached only for a present, non-empty multistream; otherwise
                // the context gets no data.
                if (_request.MultiStream != null && !_request.EmptyStream)
                {
                    IStreamList list = new MultiStreamInput<HybridDoubleStream>(_request.MultiStream);
                    ctx.SetData(list);
                }

                // Built before the try, so a factory failure in CreateProcessor is not passed to
                // RegisterOperationError.
                var items = CreateBatchItems(ctx);

                try
                {
                    ParseItems(items, lockItems, ctx);

                    // Runs after parsing succeeds, but a parse failure still reaches
                    // RegisterOperationError through the catch.
                    ctx.RegisterOperationStart();

                    // The lock is taken once, after every processor has declared its needs; the
                    // service may return null, which the finally below allows for.
                    var obToDispose = Container.DataManager.LockService.Lock(BuildLockItems(lockItems));
                    try
                    {
                        PrepareItems(items, ctx);

                        // Prepare runs under the locks but outside this transaction; Complete is
                        // reached only when every execute and postprocess step returned normally.
                        using (var tran = Container.DataManager.CreateTransaction())
                        {
                            ExecuteItems(items, ctx);

                            tran.Complete();
                        }

                        // Set only after the transaction scope has closed.
                        ctx.State = BatchState.Complete;
                        ctx.RegisterOperationSuccess();
                    }
                    finally
                    {
                        if (obToDispose != null)
                        {
                            obToDispose.Dispose();
                        }
                    }

                    return CreateBatchResult(items);
                }
                catch (Exception ex)
                {
                    log.Info("ExecuteBatch. Enter failed state.");
                    ctx.RegisterOperationError(ex);
                    throw;
                }
            }
        }

        private List<BatchItem> CreateBatchItems(BatchContext ctx)
        {
            log.Debug("CreateBatchItems");

            // A null operation becomes an item with LocalID 0, a null Tag and no processor;
            // assigning Processor links the processor's future into the item's merged result.
            var items = _request.Operations.Select(i => new BatchItem { LocalID = i != null ? i.LocalID : 0L, Tag = i != null ? i.Tag : null, Processor = CreateProcessor(i, ctx) }).ToList();

            for (int idx = 0; idx < items.Count; idx++)
            {
                var item = items[idx];
                item.Index = idx;
                // Items without a processor get the fixed key 0 at once, since no phase will run
                // for them.
                if (item.Processor == null)
                {
                    log.DebugFormat("CreateBatchItems. Null processor for op#{0}", idx);
                    item.SetItemResult((CompoundKey)0L);
                }
                // Registered by both index and LocalID before parsing, so the context holds every
                // item's future from the start.
                ctx.RegisterFutureResult(idx, item.LocalID, item.ItemResult);
            }

            return items;
        }

        private IBatchProcessor CreateProcessor(BatchOperation operation, BatchContext context)
        {
            // Null operations are skipped rather than rejected; a null from the factory for a real
            // operation throws instead.
            if (operation == null)
            {
                return null;
            }
            var result = Container.BatchProcessorFactory.CreateProcessor(operation, context);
            if (result == null)
            {
                throw new LoggedArgumentException(log, "CreateProcessor: unexpected processor for op [{0}]", operation);
            }
            return result;
        }

        private void ParseItems(List<BatchItem> items, List<LockItem> lockItems, BatchContext ctx)
        {
            log.Debug("ParseItems");
            ctx.State = BatchState.Parse;
            for (int idx = 0; idx < items.Count; idx++)
            {
                var item = items[idx];
                if (item.Processor != null)
                {
                    try
                    {
                        log.DebugFormat("Parsing op#{0}", idx);
                        // Tells the context which operation is active before each phase call; the
                        // same pattern repeats in prepare and execute.
                        ctx.SetProcessingIndex(idx);
                        var repItem = item.Processor.Parse(lockItems);
                        if (repItem != null)
                        {
                            log.DebugFormat("ExecuteBatch. Op#{0} replace processor", idx);
                            // Replacing the processor through the setter swaps the new
                            // processor's FutureResult into the item's merged future, the one the
                            // context already holds.
                            item.Processor = repItem;
                        }
                    }
                    catch (Exception)
                    {
                        // Items were built from Operations in order, so idx indexes the same
                        // operation here.
                        log.ErrorFormat("Parse. Op#{0} [{1}]: Failed", idx, _request.Operations[idx]);
                        throw;
                    }
                }
            }
        }

        internal static LockItem[] BuildLockItems(IList<LockItem> lockItems)
        {
            // With fewer than two entries the list is returned as is, including an entry of type
            // None.
            if (lockItems.Count < 2)
            {
                return lockItems.ToArray();
            }
            // Keys are grouped with LongComparer.Instance, not the default comparer for long[].
            var dict = new Dictionary<long[], LockType>(LongComparer.Instance);
            foreach (var item in lockItems)
            {
                // None requests never produce a lock.
                if (item.Type == LockType.None) continue;

                LockType existing;
                if (dict.TryGetValue(item.ObjectKey, out existing))
                {
                    // Only Shared is upgraded to Exclusive; an Exclusive is never downgraded.
                    // Example: Shared A, Exclusive A, Shared B, None C gives A Exclusive and B
                    // Shared, with C dropped.
                    if (existing == LockType.Shared && item.Type == LockType.Exclusive)
                    {
                        dict[item.ObjectKey] = item.Type;
                    }
                }
                else
                {
                    dict[item.ObjectKey] = item.Type;
                }
            }

            // Output order follows dictionary enumeration, not the order the requests were made.
            return dict.Select(kv => new LockItem(kv.Value, kv.Key)).ToArray();
        }

        private void PrepareItems(List<BatchItem> items, BatchContext ctx)
        {
            log.Debug("PrepareItems");
            ctx.State = BatchState.Prepare;
            for (int idx = 0; idx < items.Count; idx++)
            {
                var item = items[idx];
                if (item.Processor != null)
                {
                    try
                    {
                        log.DebugFormat("Preparing op#{0}", idx);
                        ctx.SetProcessingIndex(idx);
                        item.Processor.Prepare();
                    }
                    catch (Exception)
                    {
                        log.ErrorFormat("Prepare. Op#{0} [{1}]: Failed", idx, _request.Operations[idx]);
                        throw;
                    }
                }
            }
        }

        private void ExecuteItems(List<BatchItem> items, BatchContext ctx)
        {
            log.Debug("ExecuteItems");
            ctx.State = BatchState.Execute;
            var anyPostprocessing = false;

            for (int idx = 0; idx < items.Count; idx++)
            {
                var item = items[idx];
                if (item.Processor != null)
                {
                    try
                    {
                        log.DebugFormat("Executing op#{0}", idx);
                        ctx.SetProcessingIndex(idx);
                        var result = item.Processor.Execute();
                        // Sets the item's local future, which is part of the merged ItemResult
                        // read when the result is built.
                        item.SetItemResult(result);

                        // Once any processor needs postprocessing the flag stays true, so the
                        // second pass runs if at least one does.
                        if (!anyPostprocessing)
                        {
                            anyPostprocessing = item.Processor.NeedsPostprocessing;
                        }
                    }
                    catch (Exception)
                    {
                        log.ErrorFormat("Execute. Op#{0} [{1}]: Failed", idx, _request.Operations[idx]);
                        throw;
                    }
                }
            }

            if (anyPostprocessing)
            {
                log.Debug("postprocessing");

                // Postprocessing starts only after every operation has executed, still inside the
                // transaction.
                for (int idx = 0; idx < items.Count; idx++)
                {
                    var item = items[idx];
                    if (item.Processor != null)
                    {
                        try
                        {
                            log.DebugFormat("postprocessing op {0}", idx);

                            if (item.Processor.NeedsPostprocessing)
                            {
                                item.Processor.Postprocess();
                            }
                        }
                        catch (Exception)
                        {
                            log.ErrorFormat("postprocessing op {0} {1}", idx, _request.Operations[idx]);
                            throw;
                        }
                    }
                }
            }
        }

        private BatchResult CreateBatchResult(List<BatchItem> items)
        {
            return new BatchResult
            {
                Results = items.Select(i => new BatchOperationResult { LocalID = i.LocalID, Tag = i.Tag, ResultEx = i.ItemResult.Get() }).ToArray()
            };
        }

        /// <summary>
        /// Per-operation state whose ItemResult merges a locally set value with whichever
        /// processor's future is current.
        /// </summary>
        private class BatchItem
        {
            private readonly FutureSimpleValue<CompoundKey> _localResult = new FutureSimpleValue<CompoundKey>();
            private readonly FutureMergedValue<CompoundKey> _itemResult;
            private IBatchProcessor _processor;

            public BatchItem()
            {
                // The local future is merged from construction, so SetItemResult works even with
                // no processor.
                _itemResult = new FutureMergedValue<CompoundKey>(_localResult);
            }

            public int Index { get; set; }

            public long LocalID { get; set; }

            public string Tag { get; set; }

            public IBatchProcessor Processor
            {
                get
                {
                    return _processor;
                }
                set
                {
                    // The old processor's future is removed before the new one is added, so the
                    // merged result follows only the current processor after a replacement in
                    // parse.
                    if (_processor != null)
                    {
                        _itemResult.Remove(_processor.FutureResult);
                    }
                    _processor = value;
                    if (_processor != null)
                    {
                        _itemResult.Add(_processor.FutureResult);
                    }
                }
            }

            public IFutureValue<CompoundKey> ItemResult
            {
                get
                {
                    return _itemResult;
                }
            }

            public void SetItemResult(CompoundKey value)
            {
                _localResult.Set(value);
            }
        }
    }
}
