using System;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Offline.Common;
using log4net;

namespace TalbeVia.Client.Offline
{
    #region RequestData

    /// <summary>
    /// Данные запроса
    /// </summary>
    [Serializable]
    public class RequestData
    {
        /// <summary>
        /// ИД запроса
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Ключ объекта, ассоциированного с запросом
        /// </summary>
        public BusinessObjectKey MainObjectId { get; set; }

        /// <summary>
        /// Сериализованный запрос
        /// </summary>
        public byte[] Content { get; set; }

        /// <summary>
        /// Состояние запроса
        /// </summary>
        public LocalRequestState State { get; set; }

        ///<summary>
		///Подтип запроса
        ///</summary>
		public RequestSubType SubType { get; set; }

		///<summary>
		///Источник запроса
        ///</summary>
        public RequestSource Source{ get; set; }

        ///<summary>
		///Время завершения создания запроса
        ///</summary>
		public DateTime CreateTime { get; set; }

		/// <summary>
		///Время окончания обработки запроса
		/// </summary>
		public DateTime ExecTime { get; set; }
       
		/// <summary>
        ///Очередность запроса
        ///</summary>
		public long Order { get; set; }

		///<summary>
		///Приоритет запроса
		///</summary>
        public int Priority { get; set; }

        /// <summary>
        ///ИД объектов, содержащихся в запросе
        ///</summary>
        public long[] Contains { get; set; }

		///<summary>
        ///ИД объектов, от которых зависит запрос (запрос зависит от создания объекта)
        ///</summary>
        public long[] Depends { get; set; }

        /// <summary>
        ///ИД связанных файлов
        ///</summary>
        public long[] Files { get; set; }

        ///<summary>
		///Список локальных файлов (необходимо для копирования)
		///</summary>
		public FileInfo[] LocalFiles { get; set; }

        ///<summary>
		///Тэг запроса
		///</summary>
		public RequestTag Tag { get; set; }

        /// <summary>
        /// Запрос в виде строки
        /// </summary>
        public override string ToString()
        {
            object content = null;
            if (Content != null)
            {
                try
                {
                    // The deserializer must match the way the content was written: binary for
                    // scheduler requests, and the request serializer for everything else.
                    if (Source == RequestSource.Scheduler) //Запрос создан, планировщиком - он бинарно сериализован
                        content = new Sync.BinarySerializer().Deserialize(Content);
                    else //Запросы созданные клиентом, сериализованы биндерами
                        content = new TalbeVia.Offline.Requests.Serializer().Deserialize(Content);
                }
                catch (Exception ex)
                {
					_log.WarnFormat("RequestData.ToString(): ошибка десериализации контента. Реквест ID: [{0}] [{1}]", ID, ex.Message);
                }
            }
            return String.Format("Id={0}  State={1} Source={2} SubType={3} CreateTime={4} ExecTime={5} Tag={6}  Contains={7} Depends={8}, Запрос={9}", ID,
                                 State, Source, SubType, CreateTime, ExecTime, Tag,
                                 Contains.GetArrayText(), Depends.GetArrayText(), content);
        }

        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    #endregion
}
