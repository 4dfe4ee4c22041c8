/*
 * Handles a batch operation that adds a new version to an existing file from an uploaded stream.
 * Parse settles the target file, either a fixed ID or an earlier operation's result in the batch.
 * For a known ID it looks up the resolved file and its document, locks both, and then checks the
 * stream. Execute logs the operation against the file, opens the chosen stream and sends the
 * add-version request, returning the new key.
 */
using System.IO;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.Batches;
using TalbeVia.Server.Processing.BusinessRequest;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.Processing.Batches
{
  internal class AddVersionProcessor : BatchProcessor
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    private readonly TalbeVia.Common.Interfaces.CommonTypes.Batches.AddVersionOperation _addFileOperation;
    /// <summary>
    /// A successful Parse adds exactly one value here.
    /// </summary>
    private readonly FutureMergedValue<long> _fileID = new FutureMergedValue<long>();

    public AddVersionProcessor(TalbeVia.Common.Interfaces.CommonTypes.Batches.AddVersionOperation addFileOperation,
      IBatchContext context)
      : base(addFileOperation, context)
    {
      _addFileOperation = addFileOperation;
    }

    public override IBatchProcessor Parse(System.Collections.Generic.ICollection<LockItem> lockItems)
    {
      if (_addFileOperation.FileLocalIdRef == 0 && _addFileOperation.FileId == 0)
        throw new LoggedArgumentException("Either FileId or FileLocalIdRef must be set", log);

      if (_addFileOperation.FileLocalIdRef != 0 && _addFileOperation.FileId != 0)
        throw new LoggedArgumentException("Either FileId or FileLocalIdRef must be set, but not both", log);

      if (_addFileOperation.FileLocalIdRef != 0)
      {
        var fv = Context.TryReferByLocalID(_addFileOperation.FileLocalIdRef);

        // if already have returning value - use it
        if (fv.HasValue)
        {
          // If the earlier operation already ran, its key becomes FileId, so the locking block
          // below applies.
          _addFileOperation.FileId = (long)fv.Get();
        }
        else
        {
          // A file reached through an operation that has not run yet gets no locks here.
          _fileID.Add(fv.Convert());
        }
      }

      if (_addFileOperation.FileId != 0)
      {
        // The given ID is first resolved through GetFileRequest.GetFileID. That result is locked
        // exclusively and its document is locked shared.
        long realFileID = GetFileRequest.GetFileID(Container.DataManager, _addFileOperation.FileId);
        long realDocID = Request.GetDocumentByFileID(realFileID, Container.DataManager);
        log.DebugFormat("Parse. Detected realFileID={0}, docID={1}", realFileID, realDocID);

        lockItems.Add(new LockItem(LockType.Exclusive, realFileID));
        lockItems.Add(new LockItem(LockType.Shared, realDocID));

        // The future keeps the ID as given; the resolved file ID is used only for locking.
        _fileID.Add(new FutureSimpleValue<long>(_addFileOperation.FileId));
      }

      // check having stream
      var sl = GetStreamList();
      if (sl == null)
        throw new OperationDeniedException("No attached streams to add file version", log);

      // The same range rule applies as for files: ContentID must be below the stream count and not
      // negative.
      if (sl.Count <= _addFileOperation.ContentID || _addFileOperation.ContentID < 0)
        throw new LoggedArgumentOutOfRangeException(log, "No streams for ContentID={0}", _addFileOperation.ContentID);

      // signal doc version for signed files update
      if (!_addFileOperation.HasSignedOperation)
      {
        Context.RegisterFutureOperation("NEWVERSION", FutureResult);
      }

      return null;
    }

    public override CompoundKey Execute()
    {
      long fileID = _fileID.Get();
      log.InfoFormat("Execute. Add version for file id={0}", fileID);

      // This registration uses the file ID and happens whether or not the operation is signed,
      // unlike the one in Parse, which carries this operation's result key.
      Context.RegisterOperation("NEWVERSION", fileID);

      TalbeVia.Common.Interfaces.CommonTypes.MuitiStream.IStreamList data = GetStreamList();
      using (Stream stream = data.OpenStream(_addFileOperation.ContentID))
      {
        var rq = new AddVersionToFileRequestStreamed(Container, User, fileID, stream);
        rq.Execute(Container, NoLogging);

        return (CompoundKey)CommonUtils.ConvertToLong(rq.Response);
      }
    }
  }
}
