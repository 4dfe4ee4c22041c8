/*
 * Declares batch-processing contracts: a context that exposes the container, user, request and
 * current index and resolves references to future keys, a processor with Parse, Prepare, Execute
 * and Postprocess steps, and a factory that pairs each operation with a context.
 */
using System.Collections.Generic;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;

namespace TalbeVia.Server.Processing.Batches
{
    public interface IBatchContext: IRequestContext
    {
        IObjectContainer Container { get; }
        
        IUserData User { get; }

        BatchRequest Request { get; }

        int CurrentIndex { get; }

        /// <summary>
        /// Lookups by macro, local ID or index each return a future value rather than a ready key.
        /// </summary>
        IFutureValue<CompoundKey> TryResolveMacro(string macro);

        IFutureValue<CompoundKey> TryReferByLocalID(long localID);

        IFutureValue<CompoundKey> TryReferByIndex(int index);

        void RegisterOperation(string operTypeName, long? objectID); 
         
        void RegisterFutureOperation(string operTypeName, FutureSimpleValue<CompoundKey> operationValue);
    }

    public interface IBatchProcessor
    {
        IFutureValue<CompoundKey> FutureResult { get; }

        IBatchProcessor Parse(ICollection<LockItem> lockItems);

        void Prepare();

        CompoundKey Execute();

        bool NeedsPostprocessing { get; }

        void Postprocess();
    }

    public interface IBatchProcessorFactory
    {
        IBatchProcessor CreateProcessor(BatchOperation operation, IBatchContext context);
    }
    
    /// <summary>
    /// Declared without an access modifier, so it is internal; values 0 to 4 run from Init, through
    /// the Parse, Prepare and Execute steps that are also named as processor methods, to Complete.
    /// </summary>
    enum BatchState
    {
        Init = 0,
        Parse = 1,
        Prepare = 2,
        Execute = 3,
        Complete = 4
    }
}
