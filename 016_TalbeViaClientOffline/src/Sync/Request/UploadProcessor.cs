/*
 * Uploads a request's local files to the server in fixed-size chunks and repairs server copies
 * that fail integrity checks. Execute passes each file to ProcessFileUploading, which asks the
 * server to check it. A missing file is sent whole, and an integrity fault leads to ReloadChunks.
 * UploadInvalidChunks compares server chunk hashes with local ones, merges the matching ranges and
 * resends only the gaps between them. Between steps the code polls Sync.IsDisposing and stops
 * early, so the request is reported as waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Talbevia.Client.CommonTypes;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Common.Helpers;

namespace TalbeVia.Client.Offline.Sync.Request
{
	public class UploadProcessor : AbstractProcessor, IRequestProcessor
	{
		/// <summary>
		/// Read once per instance from the "FileChunkSize" app setting, with 16384 bytes as the
		/// fallback; it caps every StoreFileChunk payload.
		/// </summary>
		readonly int _chunkSize =
			AppSettingsHelper.GetAppSettingsInt("FileChunkSize", 16384);

		#region Constructor

		internal UploadProcessor(Guid sessionId,
		                         ILocalDataStorage localStorage,
		                         EventHandler<SyncMethodResult> requestCompleteEvent,
		                         IDataLayerEventSink eventSink, 
		                         ILocalDataManager localDataManager,
		                         ISynchronizer sync)
			: base(sessionId, localStorage, requestCompleteEvent, eventSink, localDataManager, sync)
		{
		}

		#endregion

		int GetChunkSize()
		{
			return _chunkSize;
		}

		/// <summary>
		/// Expects the lowest offset on top of the stack, so ranges pop in ascending order. A
		/// popped pair that touches or overlaps (b starts at or before a's end) is merged and
		/// pushed back to absorb further ranges. Otherwise a is final and b returns to the stack.
		/// E.g. {0,100} and {100,50} become {0,150}, while {0,100} and {200,50} stay apart.
		/// </summary>
		IEnumerable<FileChunkInfo> ConcatIntersectedChunks(Stack<FileChunkInfo> chunksToConcat)
		{
			List<FileChunkInfo> result = new List<FileChunkInfo>();
			while (chunksToConcat.Count > 0)
			{
				FileChunkInfo a = chunksToConcat.Pop();
				if (chunksToConcat.Count == 0)
				{
					result.Add(a);
				}
				else
				{
					FileChunkInfo b = chunksToConcat.Pop();
					if (b.Offset > a.Offset + a.Size)
					{
						result.Add(a);
						chunksToConcat.Push(b);
						continue;
					}

					long max = Math.Max(a.Offset + a.Size, b.Offset + b.Size);
					FileChunkInfo c = new FileChunkInfo
						              {
						              	Offset = a.Offset,
						              	Size = max - a.Offset
						              };
					chunksToConcat.Push(c);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the parts of [0, targetSize) not covered by the ascending, merged ranges. E.g.
		/// ranges {0,150} and {200,50} with targetSize 300 give gaps {150,50} and {250,50}.
		/// </summary>
		IEnumerable<FileChunkInfo> SubstractChunks(IEnumerable<FileChunkInfo> chunksToSubstract, long targetSize)
		{
			long futureOffset = 0;
			List<FileChunkInfo> invalid = new List<FileChunkInfo>();
			foreach (FileChunkInfo info in chunksToSubstract)
			{
				if (futureOffset < info.Offset)
				{
					FileChunkInfo newInfo = new FileChunkInfo
						                        {
						                        	Offset = futureOffset,
						                        	Size = info.Offset - futureOffset
						                        };

					invalid.Add(newInfo);
				}
				futureOffset = info.Offset + info.Size;
			}

			if (futureOffset < targetSize)
			{
				// An empty input yields the whole file as one gap. Otherwise the trailing gap is
				// added only when the last range ended past offset 0.
				if (chunksToSubstract.Count() == 0 ||
				    (chunksToSubstract.Count() > 0 && futureOffset > 0))
				{
					invalid.Add(new FileChunkInfo()
						            {
						            	Offset = futureOffset,
						            	Size = targetSize - futureOffset
						            });
				}
			}

			return invalid;
		}

		void UploadInvalidChunks(FileInfo fileInfo, FileChunkInfo[] serverChunks, IAsyncAccessServer connection, RequestData requestData)
		{
			if (Sync != null && Sync.IsDisposing) return;

			// Sorting by descending offset and then pushing leaves the lowest offset on top, the
			// order ConcatIntersectedChunks relies on.
			serverChunks = serverChunks.OrderByDescending(info => info.Offset).ToArray();
			Stack<FileChunkInfo> valid = new Stack<FileChunkInfo>();

			foreach (FileChunkInfo info in serverChunks)
			{
				if (Sync != null && Sync.IsDisposing) return;

				// Hashes the same local byte range the server reported; only ranges whose hashes
				// match count as already correct.
				byte[] localChunk = LocalDataStorage.GetFileChunk(fileInfo, info.Offset, (int)info.Size);
				byte[] localHash = TalbeVia.Offline.Common.Helpers.CryptographyHelper.GetHash(localChunk);
				if (CryptographyHelper.HashesAreEqual(info.Hash, localHash))
				{
					valid.Push(info);
				}
			}

			IEnumerable<FileChunkInfo> concatedValid = ConcatIntersectedChunks(valid);
			IEnumerable<FileChunkInfo> invalid = SubstractChunks(concatedValid, fileInfo.Size);
			int chunkSize = GetChunkSize();
			foreach (FileChunkInfo chunkInfo in invalid)
			{
				// Ceiling division. A 40000-byte gap with 16384-byte chunks gives 3 pieces at
				// relative offsets 0, 16384 and 32768, and the last piece is 7232 bytes.
				long chunksAmount = (chunkInfo.Size % chunkSize == 0)
				                    	? chunkInfo.Size/chunkSize
				                    	: chunkInfo.Size/chunkSize + 1;

				for (long i = 0; i < chunksAmount; i++)
				{
					long localChunkOffset = i*chunkSize;
					long chunkOffset = chunkInfo.Offset + localChunkOffset;
					int size = (int) Math.Min(chunkSize, chunkInfo.Size - localChunkOffset);
					byte[] chunk = LocalDataStorage.GetFileChunk(fileInfo, chunkOffset, size);
					if (Sync != null && Sync.IsDisposing) return;
					connection.StoreFileChunk(SessionId, fileInfo, chunkOffset, chunk);
				}
			}
		}

		private void ProcessFileUploading(RequestData request, IAsyncAccessServer connection, FileInfo localFileInfo)
		{
			byte[] chunk = null;
			
			int size = GetChunkSize();

			if (Sync != null && Sync.IsDisposing) return;

			bool isFilePersistent;
			// A not-found fault means the server has no copy, so the whole file is sent. An
			// integrity fault means a damaged copy exists, so only mismatching ranges are resent,
			// using the fault's hashes.
			try
			{
				connection.CheckFile(SessionId, localFileInfo);
				isFilePersistent = true;
			}
			catch (System.ServiceModel.FaultException<TalbeVia.Offline.Common.Faults.AASFileNotFoundFault>)
			{
				isFilePersistent = false;
			}
			catch (System.ServiceModel.FaultException<TalbeVia.Offline.Common.Faults.AASFileIntegrityFault> exception)
			{
				isFilePersistent = true;
				ReloadChunks(request, exception.Detail.Hashes, connection, localFileInfo);
			}

			if(!isFilePersistent)
			{
				long offset = 0;
				int chunkSize = GetChunkSize();

				// Sends the file in order from offset 0, each piece at most chunkSize bytes.
				while (offset < localFileInfo.Size)
				{
					size = (int)Math.Min(chunkSize, localFileInfo.Size - offset);
					chunk = LocalDataStorage.GetFileChunk(localFileInfo, offset, size);
					if (Sync != null && Sync.IsDisposing) return;
					connection.StoreFileChunk(SessionId, localFileInfo, offset, chunk);
					offset += size;
				}

				// Verifies the fresh upload. A mismatch gets one repair pass, and any other
				// failure is logged and rethrown.
				try
				{
					connection.CheckFile(SessionId, localFileInfo);
				}
				catch (System.ServiceModel.FaultException<TalbeVia.Offline.Common.Faults.AASFileIntegrityFault> fault)
				{
					ReloadChunks(request, fault.Detail.Hashes, connection, localFileInfo);
				}
				catch (Exception ex)
				{
					Log.Warn(ex.Message, ex);
					throw;
				}
			}
		}

		void ReloadChunks(RequestData request, FileChunkInfo[] serverChunks, IAsyncAccessServer connection, FileInfo localFileInfo)
		{
			// A fault that carries no hashes forces an explicit request for the server's chunk
			// hashes.
			if (serverChunks == null)
			{
				serverChunks = connection.GetFileChunkHashes(SessionId, request.ID, localFileInfo);
			}

			if (Sync != null && Sync.IsDisposing) return;
			UploadInvalidChunks(localFileInfo, serverChunks, connection, request);
			if (Sync != null && Sync.IsDisposing) return;

			// A second integrity fault gets one more repair pass. If the last CheckFile still
			// fails, the fault reaches Execute, which reports the request as waiting.
			try
			{
				connection.CheckFile(SessionId, localFileInfo);
			}
			catch (System.ServiceModel.FaultException<TalbeVia.Offline.Common.Faults.AASFileIntegrityFault> exception)
			{
				// some errors can occur during uploading
				UploadInvalidChunks(localFileInfo, exception.Detail.Hashes, connection, request);
				if (Sync != null && Sync.IsDisposing) return;
				connection.CheckFile(SessionId, localFileInfo);
			}
		}

		#region IRequestProcessor Members

		/// <summary>
		/// Returns Completed only after every file passes. Synchronizer disposal, an integrity
		/// fault or an untyped FaultException give Waiting with RequestCompleted false, and other
		/// exceptions propagate.
		/// </summary>
		public ExecuteStatus Execute(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
		{
			result = new SyncMethodResult();
			result.Source = request.Source;
			result.Request = request;
			try
			{
				foreach (FileInfo info in request.LocalFiles)
				{
					ProcessFileUploading(request, connection, info);
					if (Sync != null && Sync.IsDisposing)
					{
						result.RequestCompleted = false;
						return ExecuteStatus.Waiting;
					}
				}
			}
			catch (System.ServiceModel.FaultException<TalbeVia.Offline.Common.Faults.AASFileIntegrityFault>)
			{
				// eat
				result.RequestCompleted = false;
				return ExecuteStatus.Waiting;
			}
			catch (System.ServiceModel.FaultException faultException)
			{
				// A typed FaultException<T> exposes Detail and is rethrown; only a plain
				// FaultException is treated as retryable.
				PropertyInfo detailProperty = faultException.GetType().GetProperty("Detail");
				if (detailProperty != null)
				{
					throw;
				}

				result.RequestCompleted = false;
				return ExecuteStatus.Waiting;
			}
			catch (Talbevia.Client.CommonTypes.Exceptions.CommunicationFaultException)
			{
				throw;
			}
			catch (Exception)
			{
				throw;
			}
			result.RequestCompleted = true;
			return ExecuteStatus.Completed;
		}

		/// <summary>
		/// Rerunning the upload is cheap for intact files, since they pass the first CheckFile and
		/// are not resent.
		/// </summary>
		public ExecuteStatus Check(RequestData request, IAsyncAccessServer connection, out SyncMethodResult result)
		{
			return Execute(request, connection, out result);
		}

		#endregion

		/// <summary>
		/// Used to log failures of the check that follows a full upload.
		/// </summary>
		private static readonly ILog Log =
			LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	}
}
