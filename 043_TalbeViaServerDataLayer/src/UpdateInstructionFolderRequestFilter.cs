/*
 * Rejects an instruction-folder update that would set ParentID to a folder returned by the
 * repository's folder function for the folder being changed. Wrap runs the check synchronously: it
 * reads the target folder's ID from the request context variables and runs a one-column read on
 * ABSTRACTINSTRUCTIONFOLDER, constrained by GetUserAllMailFolders. It throws if the new parent's
 * ID is among the results. When the update has no ParentID, or the check passes, it returns an
 * UpdateInstructionRequestFilter around the receiver rather than an instance of this class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.DataLayer
{
	// Фильтр проверящий, что изменяемая папка поручения не добавляется подчиненной же папке в качестве родительской
	internal sealed class UpdateInstructionFolderRequestFilter : IServerDataReceiver
	{
		private readonly DataRequest _request;
		private readonly IServerDataReceiver _dataReceiver;
		private readonly IDataRequestFilter _dataRequestFilter;
		private IRepository _repository;

		public UpdateInstructionFolderRequestFilter(
			DataRequest request,
			IServerDataReceiver dataReceiver,
			IDataRequestFilter dataRequestFilter,
			IServerRepository repository)
		{
			_request = request;
			_repository = repository;
			_dataReceiver = dataReceiver;
			_dataRequestFilter = dataRequestFilter;
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		internal static IServerDataReceiver Wrap(DataRequest request, IServerDataReceiver receiver, IDataRequestFilter nextFilter,
			IServerRepository repository, IDataManagerEx dataManager)
		{
			var userId = request.userData.ID;

			var writeQuery = (IWriteQuery)request.Query;

			// Получим значение ParentID, которое пытаются установить
			var srParentCol = writeQuery.Attributes.Where(x => x.Attribute.Name == "ParentID").FirstOrDefault();

			// если пытаются задать parentID, то проверим на иерархию
			if (srParentCol != null)
			{
				// Получим id изменяемой папки
				object objID = null;
				// A ParentID change without an ObjectID variable fails with a plain Exception;
				// updates that leave ParentID alone never need the variable.
				if (!writeQuery.RequestContext.Variables.ContainsKey("ObjectID"))
				{
					throw new Exception("При фильтрации запроса папок поручений не задан ID папки!");
				}
				objID = writeQuery.RequestContext.Variables["ObjectID"];

				var aeKey = "ABSTRACTINSTRUCTIONFOLDER";
				var aeEntity = repository.GetEntity(aeKey);

				// переписываем атрибуты для получения ID всех родительских и подчиненных папок
				var aeIdAttr = aeEntity.GetAttribute("ID");
				var aeIdEntry = new AttributeEntry<IServerAttribute>(aeIdAttr, SortModes.None, true);
				List<IAttributeEntry<IServerAttribute>> aIdEntries = new List<IAttributeEntry<IServerAttribute>>();
				aIdEntries.Add(aeIdEntry);

				// The function receives the folder ID and IncludeParent set to 1, and the query
				// reads only the ID attribute.
				var parameters = new KeyValuePair<string, object>[]
				{
					new KeyValuePair<string, object>("FolderID", objID),
					new KeyValuePair<string, object>("IncludeParent", 1),
				};

				var inConstr = new InFunctionConstraint(aeEntity.SingleModelKey, aeEntity.GetMethod("GetUserAllMailFolders"), parameters);
				var allFolders = new ReadQuery(aeEntity, aIdEntries, inConstr);

				// This load runs inside Wrap with the requesting user's data, before any receiver
				// is returned.
				var allResult = SimpleDataLoader.GetData(dataManager, allFolders, request.userData);

				DataSet allDataSet = allResult.Data;

				// Only the first table of the result is checked; a result with no tables lets the
				// update through.
				if (allDataSet.Tables.Count > 0)
				{
					foreach (DataRow row in allDataSet.Tables[0].Rows)
					{
						// Example: the function returns IDs 12, 15 and 20 for folder 12, and the
						// update sets ParentID to 15. The loop then throws
						// OperationDeniedException on the second row.
						if (row.AsLong("ID") == ((IAttributeEntry)srParentCol).Value.ConvertToLong())
						{
							var e = string.Format("Папке с ID={0} невозможно задать родительскую папку, которая является для неё подчиненной", objID);
							throw new OperationDeniedException(e, Log);
						}
					}
				}
			}

			return new UpdateInstructionRequestFilter(request, receiver, nextFilter, repository);
		}

		#region IServerDataReceiver Members

		public void Canceled(long requestID)
		{
			_dataReceiver.Canceled(requestID);
		}

		public void Completed(long requestID)
		{
			_dataReceiver.Completed(requestID);
		}

		public void RequestAccepted(Guid requestGuid, long requestID)
		{
			_dataReceiver.RequestAccepted(requestGuid, requestID);
		}

		public int TakeCount(long requestID, string dataSetName, string tableName, int count)
		{
			return _dataReceiver.TakeCount(requestID, dataSetName, tableName, count);
		}

		/// <summary>
		/// All receiver calls pass straight through; this class adds no behaviour after
		/// construction.
		/// </summary>
		public IDataWriter GetDataWriter(long requestID)
		{
			return _dataReceiver.GetDataWriter(requestID);
		}

		public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
		{
			_dataReceiver.TakeDataLight(requestID, data);
		}

		#endregion
	}
}
