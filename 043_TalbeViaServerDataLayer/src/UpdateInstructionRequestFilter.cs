/*
 * Stamps a write query's ReadDate attribute with the server's local current time, replacing
 * whatever value the request carried. Wrap makes the change in place when the query has ReadDate
 * and leaves other queries as they are. In both cases it returns a pass-through wrapper that
 * forwards every receiver call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using System.Reflection;

namespace TalbeVia.Server.DataLayer
{
	// Фильтр пишет в атрибут ReadDate дату начала выполнения запроса
	internal sealed class UpdateInstructionRequestFilter : IServerDataReceiver
	{
		private readonly DataRequest _request;
		private readonly IServerDataReceiver _dataReceiver;
		private readonly IDataRequestFilter _dataRequestFilter;
		private IRepository _repository;

		public UpdateInstructionRequestFilter(
			DataRequest request,
			IServerDataReceiver dataReceiver,
			IDataRequestFilter dataRequestFilter,
			IRepository repository)
		{
			_request = request;
			_repository = repository;
			_dataReceiver = dataReceiver;
			_dataRequestFilter = dataRequestFilter;
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		/// <summary>
		/// The timestamp is taken when Wrap runs, so it reflects when the filter was built rather
		/// than any later point in the request.
		/// </summary>
		internal static IServerDataReceiver Wrap(DataRequest request, IServerDataReceiver receiver, IDataRequestFilter nextFilter,
			IRepository repository, IDataManagerEx dataManager)
		{
			var userId = request.userData.ID;

			// Only the first attribute named ReadDate is looked up; when none is present, the
			// query is left unchanged.
			var writeQuery = (IWriteQuery)request.Query;

			// Получим значение readDate, которое отправляется
			var srReadDateCol = writeQuery.Attributes.Where(x => x.Attribute.Name == "ReadDate").FirstOrDefault();

			// если пытаются задать  readDate  - устанавливаем дату выполнения запроса в атрибут
			if (srReadDateCol != null)
			{
				((IAttributeEntry)srReadDateCol).Value = DateTime.Now;
			}

			// Returned even when nothing changed, so callers always get a new receiver wrapping
			// the given one.
			return new UpdateInstructionRequestFilter(request, receiver, nextFilter, repository);
		}

		#region IServerDataReceiver Members

		/// <summary>
		/// Each receiver method forwards its arguments unchanged to the wrapped receiver.
		/// </summary>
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
