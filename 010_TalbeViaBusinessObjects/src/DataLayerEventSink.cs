using System;
using System.Data;
using System.Threading;
using System.Reflection;

// Логгирование
using log4net;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Security.Client.Interfaces.CommonTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Events;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Релинализация объекта-стока для слоя доступа к данным. Добавление данных в кэш клиентских объектов.
    /// </summary>
    public class DataLayerEventSink : IDataLayerEventSink
    {
        private SynchronizationContext _syncContext;

        /// <summary>
        /// This context is passed to every EventsPublisher call, so subscribers on it get the
        /// events in that thread.
        /// </summary>
        public DataLayerEventSink(SynchronizationContext syncContext)
        {
            _syncContext = syncContext;
        }

        #region IDataLayerEventSink Members

        public void ObjectDeleted(CompoundKey id, string objectType)
        {
            log.DebugFormat("вход type={0} id={1}", objectType, id);
            IBusinessObject businessObject = ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(id, objectType);
            if (businessObject == null)
                return;
        }

        /// <summary>
        /// The cached object is found by its old key and given the new key before the event fires.
        /// Objects that are not StorableObject only get the event. If nothing is cached under
        /// oldId, no event is raised.
        /// </summary>
        public void SaveNewObject(CompoundKey oldId, CompoundKey newId, string objectType)
        {
            log.DebugFormat("вход type={0} oldId={1} newId={2}", objectType, oldId, newId);
            IBusinessObject businessObject = ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(oldId, objectType);
            if (businessObject == null)
            {
                log.WarnFormat("Объект не найден: type={0} oldId={1} newId={2}", objectType, oldId, newId);
                return;
            }
            StorableObject obj = businessObject as StorableObject;
            if (obj != null)
            {
                obj.NewObjectSaved(newId, null);
            }
            
            // обработка события в своем потоке сихронизации, если
            // где-то есть подписчики на события в потоке сихронизации
            EventsPublisher.Instance.FireSaveNewObject(_syncContext, this, new SaveNewObjectEventArgs(oldId, newId, objectType));
        }

        /// <summary>
        /// Получение данных асинхронных запросов объектов.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objectType"></param>
        /// <param name="data"></param>
        public void ReceiveData(CompoundKey id, string objectType, DataSet data)
        {
            log.DebugFormat("ReceiveData: вход, type={0}, id={1}", objectType, id);
            // Vocabulary lists are only flagged for reload by the DataSet name. The data is not
            // parsed and no event is fired.
            if (objectType == "VOCABULARIESLIST")
            {
                VocabulariesLists.Instance.GetListDirect(data.DataSetName).NeedsReload = true;
                return;
            }
            // Получить соответствующий объект из кэша и вызвать ParseData.
            IRuntimeBusinessObject webObject = CommonUtils.Cast<IRuntimeBusinessObject>(((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(id, objectType), true);
            // If no object is cached, the data is dropped and no event is raised.
            if (webObject == null)
            {
                log.DebugFormat("ReceiveData: объект не найден: type {0}, id {1}", objectType, id);
                return;
            }
        
            // The data is parsed into the cached object before subscribers are notified.
            webObject.ParseData(data, ParseDataSchema.BaseSaveDetail);
            
            // обработка события в своем потоке сихронизации, если
            // где-то есть подписчики на события в потоке сихронизации
            EventsPublisher.Instance.FireDataReceived(_syncContext, 
                this, new ObjectDataReceivedEventArgs(id, objectType, data));
        }

        /// <summary>
        /// Errors and cancellations are forwarded without touching the cache.
        /// </summary>
        public void RequestError(Guid requestID, CompoundKey objectID, string objectType, string message)
        {
            // обработка события в своем потоке сихронизации, если
            // где-то есть подписчики на события в потоке сихронизации
            EventsPublisher.Instance.FireRequestError(_syncContext, 
                this, new RequestErrorEventArgs(requestID, objectID, objectType, message));
        }

        /// <summary>
        /// Генерирует событие отмены запроса чтения объекта
        /// </summary>
        /// <param name="requestID">Идентификатор запроса чтения объекта</param>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="сancelReason">Причина отмены запроса чтения объекта</param>
        public void RequestCanceled(
            Guid requestID, 
            CompoundKey objectID,
            string objectType, 
            RequestCancelReason сancelReason)
        {
            EventsPublisher.Instance.FireRequestCanceled(_syncContext,
                this, new RequestCancelEventArgs(requestID, objectID, objectType, сancelReason));
        }

        #endregion

        #region Implementation

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
