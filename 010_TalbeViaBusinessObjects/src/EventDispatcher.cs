/*
 * Relays data-layer notifications (new object saved, data received, object deleted, request
 * canceled or failed) to another IDataLayerEventSink through a synchronization context. Each
 * member logs where applicable, then posts a closure that calls the same member on the target sink
 * with the captured arguments. The target sink is therefore run wherever that context runs posted
 * work, not directly on the caller's stack.
 */
using System;
using System.Data;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using static TalbeVia.DataLayer.DataManager;
using System.Threading;

namespace TalbeVia.BusinessObjects
{	public class EventDispatcher: IDataLayerEventSink
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private ISynchronizationContext _syncContext;
		private IDataLayerEventSink _targetSink;

		public EventDispatcher(SynchronizationContext context, IDataLayerEventSink targetSink)
		{	_syncContext = context as ISynchronizationContext;
			if (_syncContext == null)
				_syncContext = new SynchContext(context);
			_targetSink = targetSink;
		}

		#region IDataLayerEventSink members

		public void SaveNewObject(CompoundKey oldId, CompoundKey newId, string objectType)
		{	log.DebugFormat("вход type={0} oldId={1} newId={2}", objectType, oldId, newId);
			_syncContext.Post(x => _targetSink.SaveNewObject(oldId, newId, objectType), null);
		}

		public void ReceiveData(CompoundKey id, string objectType, DataSet data)
		{	log.DebugFormat("вход type={0} id={1}", objectType, id);
			_syncContext.Post(x => _targetSink.ReceiveData(id, objectType, data), null);
		}

		public void ObjectDeleted(CompoundKey id, string objectType)
		{	log.DebugFormat("вход type={0} id={1}", objectType, id);
			_syncContext.Post(x => _targetSink.ObjectDeleted(id, objectType), null);
		}
		
		public void RequestCanceled(Guid requestID, CompoundKey objectID, string objectType, RequestCancelReason сancelReason)
		{	_syncContext.Post(x => _targetSink.RequestCanceled(requestID, objectID, objectType, сancelReason), null);
		}
		
		public void RequestError(Guid requestID, CompoundKey objectID, string objectType, string message)
		{	_syncContext.Post(x => _targetSink.RequestError(requestID, objectID, objectType, message), null);
		}

		#endregion
	}
}
