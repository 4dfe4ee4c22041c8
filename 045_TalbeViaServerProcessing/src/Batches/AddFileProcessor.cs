/*
 * Handles a batch operation that attaches a file from an uploaded stream to a document. Parse
 * first settles which document is meant, either a fixed ID or the result of an earlier operation
 * in the same batch. It locks the document when the ID is already known, checks the stream, and
 * may register the operation for logging. Execute then reads the document ID, opens the chosen
 * stream and sends the add-file request, returning the new key.
 */
using System.IO;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.Batches;

namespace TalbeVia.Server.Processing.Batches
{
  internal class AddFileProcessor : BatchProcessor
  {
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    private readonly TalbeVia.Common.Interfaces.CommonTypes.Batches.AddFileOperation _addFileOperation;
    /// <summary>
    /// A successful Parse adds exactly one value here: either the fixed ID or the earlier
    /// operation's future result.
    /// </summary>
    private readonly FutureMergedValue<long> _docID = new FutureMergedValue<long>();

    public AddFileProcessor(TalbeVia.Common.Interfaces.CommonTypes.Batches.AddFileOperation addFileOperation,
      IBatchContext context)
      : base(addFileOperation, context)
    {
      _addFileOperation = addFileOperation;
    }

    public override IBatchProcessor Parse(System.Collections.Generic.ICollection<LockItem> lockItems)
    {
      // Exactly one of the two IDs must be non-zero.
      if (_addFileOperation.DocumentLocalIdRef == 0 && _addFileOperation.DocumentId == 0)
        throw new LoggedArgumentException("Either DocumentId or DocumentLocalIdRef must be set", log);

      if (_addFileOperation.DocumentLocalIdRef != 0 && _addFileOperation.DocumentId != 0)
        throw new LoggedArgumentException("Either DocumentId or DocumentLocalIdRef must be set, but not both", log);

      if (_addFileOperation.DocumentLocalIdRef != 0)
      {
        var fv = Context.TryReferByLocalID(_addFileOperation.DocumentLocalIdRef);

        // if already have returning value - use it
        if (fv.HasValue)
        {
          // When the earlier operation has already run, its key becomes DocumentId, so the block
          // below locks it like a fixed ID.
          _addFileOperation.DocumentId = (long)fv.Get();
        }
        else
        {
          // Otherwise the ID stays unknown until Execute, and no lock is added for it.
          _docID.Add(fv.Convert());
        }
      }

      if (_addFileOperation.DocumentId != 0)
      {
        lockItems.Add(new LockItem(LockType.Exclusive, _addFileOperation.DocumentId));
        _docID.Add(new FutureSimpleValue<long>(_addFileOperation.DocumentId));
      }

      // check having stream
      var sl = GetStreamList();
      if (sl == null)
        throw new OperationDeniedException("No attached streams to add file", log);

      // ContentID indexes the stream list: with 2 streams, only 0 and 1 pass.
      if (sl.Count <= _addFileOperation.ContentID || _addFileOperation.ContentID < 0)
        throw new LoggedArgumentOutOfRangeException(log, "No streams for ContentID={0}", _addFileOperation.ContentID);

      // signal doc version for signed files update
      if (!_addFileOperation.HasSignedOperation)
      {
        // FutureResult gets the new file key only when Execute is called through the batch
        // interface.
        Context.RegisterFutureOperation("NEWFILE", FutureResult);
      }

      return null;
    }

    public override CompoundKey Execute()
    {
      long docID = _docID.Get();
      log.InfoFormat("Execute. Add file for document id={0}", docID);

      var data = GetStreamList();
      using (Stream stream = data.OpenStream(_addFileOperation.ContentID))
      {
        var rq = new AddFileToDocumentRequestStreamed(Container, User, docID, _addFileOperation.FileTypeId, _addFileOperation.Name, stream);
        rq.Execute(Container, NoLogging);

        // The response is converted to a long and then cast to a key.
        return (CompoundKey)CommonUtils.ConvertToLong(rq.Response);
      }
    }
  }
}
