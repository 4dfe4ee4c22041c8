/*
 * Intercepts data requests to write document file bodies to a document server and to read them
 * back, while the rest of each request still goes through the base filter. For CREATE or UPDATE
 * writes to DOCUMENTFILE or VERSION, the Content value is taken out of the write query. A put
 * receiver then stores that value through DocumentServerWrapper.PutFileBody when row data arrives,
 * and forwards the data only if the store succeeds. For a READ of VERSIONBODY that asks for
 * Content, Content and Markand are stripped from the query and the identifying columns it needs
 * are added. A get receiver then registers as a data writer callback, refills Content and Markand
 * for each row at flush time, and drops the added columns again. Any other request reaches the
 * base with its original receiver.
 */
namespace TalbeVia.Server.DataLayer {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;

    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Repository;
    using TalbeVia.Server.DataLayer.Interfaces;
    using TalbeVia.Server.DataLayer.Interfaces.Data;
    using TalbeVia.Server.Repository.Constraints;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;

    using log4net;

    internal sealed class DocServerDataRequestFilter : EmptyDataRequestFilter {
        #region Constants

        /// <summary>
        /// Used twice: as the user ID when a request has no userData, and as the AccessDoc value
        /// that makes OnFlush attach Markand bytes to a row.
        /// </summary>
        private const int dboID = 1000;
        /// <summary>
        /// Reads are intercepted only for this entity; writes are matched against FileWriteEntity
        /// and VersionWriteEntity instead.
        /// </summary>
        private const string FileEntity = "VERSIONBODY";

        private const string FileWriteEntity = "DOCUMENTFILE";

        private const string VersionWriteEntity = "VERSION";

        /// <summary>
        /// Имя атрибута в запросе чтения таблицы "VERSIONBODY", содержащего BLOB с содержимым файла.
        /// </summary>
        private const string ContentAttribute = "Content";

        /// <summary>
        /// Имя атрибута в запросе чтения таблицы "VERSIONBODY", содержащего Markand файла.
        /// </summary>
        private const string MarkandAttribute = "Markand";

		/// <summary>
		/// Имя идентификатора файла в таблице "VERSIONBODY".
		/// </summary>
		private const string IdAttribute = "DSID";

        /// <summary>
        /// Имя идентификатора в таблице "DOCUMENTFILE".
        /// </summary>
        private const string WrIdAttribute = "DocumentID";

		/// <summary>
		/// Имя версии файла в таблице "VERSIONBODY".
		/// </summary>
		private const string VersionAttribute = "DSVersion";

        /// <summary>
        /// Имя версии файла в записываемой таблице.
        /// </summary>
        private const string WrVersionAttribute = "SubVerN";

		/// <summary>
		/// Имя доступа в таблице "AccessDoc".
		/// </summary>
		private const string AccessDoc = "AccessDoc";

        #endregion Constants

        #region Static

        #region Logging

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion Logging

        /// <summary>
        /// Read once when the type initializes and defaults to true; when true, file bodies are
        /// read back only if the request context defines the AllowGetFileContent variable, see
        /// ReadFile.
        /// </summary>
        private static bool _filterContentAttribute = AppSettingsHelper.GetAppSettingsBool("FilterContentAttribute", true);

        #endregion Static

        #region Instance

        /// <summary>
        /// Passed into every receiver built here, which uses it for the document server calls,
        /// repository reads, rights checks and viewer records.
        /// </summary>
        private IDataManagerEx _dataManager;

        #region .ctor

        public DocServerDataRequestFilter(IDataManagerEx dataManager) {
            log.Debug("Конструктор");
            this._dataManager = dataManager;
        }

        #endregion .ctor

        /// <summary>
        /// The receiver is wrapped before the base gets the request, so the wrapper receives the
        /// results; by then the request's query may also have been rewritten.
        /// </summary>
        public override void ProcessRequest(DataRequest request, IServerDataReceiver receiver, long requestID) {
            log.Debug("Метод ProcessRequest(DataRequest, IServerDataReceiver, long), вход");

            // Подготовка фильтра подчиненного объекта.
            receiver = this.PrepareRequest(request, receiver);

            base.ProcessRequest(request, receiver, requestID);
            log.Debug("Метод ProcessRequest(DataRequest, IServerDataReceiver, long), выход");
        }

        /// <summary>
        /// Same wrapping as the non-transactional overload, after which the base gets the
        /// transaction along with the rewritten request and wrapped receiver.
        /// </summary>
        public override void ProcessRequest(ITransactionEntry transaction, DataRequest request, IServerDataReceiver receiver, long requestID) {
            log.Debug("Метод ProcessRequest(TransactionEntry, DataRequest, IServerDataReceiver), вход");

            // Подготовка фильтра подчиненного объекта.
            receiver = this.PrepareRequest(request, receiver);

            base.ProcessRequest(transaction, request, receiver, requestID);
            log.Debug("Метод ProcessRequest(TransactionEntry, DataRequest, IServerDataReceiver), выход");
        }

        /// <summary>
        /// Подготовка фильтра подчиненного объекта в соответствии с запросом.
        /// </summary>
        /// <param name="request">Запрос к подчиненному объекту.</param>
        /// <param name="receiver">Подчиненный объект.</param>
        /// <returns>Фильтр, который должен стоять на пути запроса перед подчиненным объектом, либо исходный приемник.</returns>
        private IServerDataReceiver PrepareRequest(DataRequest request, IServerDataReceiver receiver) {
            log.Debug("Метод PrepareRequest, вход");
            // Action matching is exact and case-sensitive; for example "read" or "DELETE" falls
            // through and the receiver comes back unchanged.
            switch (request.Action) {
                case "CREATE":
                    return this.CreateFile(request, receiver);

                case "UPDATE":
                    return this.UpdateFile(request, receiver);

                case "READ":
                    return this.ReadFile(request, receiver);
            }
            return receiver;
        }

        private IServerDataReceiver CreateFile(DataRequest request, IServerDataReceiver receiver) {
            if (!(request.Query is IWriteQuery))
                return receiver;

            IWriteQuery updateQuery = (IWriteQuery)request.Query;
            // Only the first entity of the write query is checked; DOCUMENTFILE or VERSION
            // qualifies, and anything else passes through untouched.
            if (updateQuery.Entities[0].Name != FileWriteEntity && updateQuery.Entities[0].Name != VersionWriteEntity)
                return receiver;

            Stream body = null;
            // Once the checks after the loop pass, DocumentID and SubVerN have been read, so
            // fileTypeId is the only value that can still be 0, when no FileType attribute is
            // sent.
            long fileId = 0,
                 version = 0,
				 fileTypeId = 0;

            // Holds the first entry for each name among entries with IncludeInResult set; the
            // Hashtable keys compare case-sensitively, unlike the case-insensitive dictionary in
            // ReadFile.
            Hashtable usedAttributes = new Hashtable();
            // Поиск всех необходимых полей в запросе.
            foreach (IAttributeEntry<IServerAttribute> attrEntry in updateQuery.Attributes) {
                if (attrEntry.IncludeInResult && !usedAttributes.Contains(attrEntry.Attribute.Name)) {
                    usedAttributes.Add(attrEntry.Attribute.Name, attrEntry);
                }

                // Values are read from every entry, counted or not; if a name repeats, the last
                // entry's value wins.
                string attrName = attrEntry.Attribute.Name;
                if (attrName.Equals(WrIdAttribute))
                    fileId = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(attrEntry.Value);
                else if (attrName.Equals(WrVersionAttribute))
                    version = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(attrEntry.Value);
				else if (attrName.Equals("FileType"))
					fileTypeId = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(attrEntry.Value);
				else if (attrName.Equals(ContentAttribute)) {
                        // A Content value that is null, or neither a Stream nor a byte array,
                        // sends the request on with its query still unchanged and without the
                        // file-body step.
                        body = ExtractStream(attrEntry.Value);
                        if (body == null) {
                            return receiver;
                        }
                    }
                }

			// Content, DocumentID and SubVerN must all be included in the result; if any is
			// missing, the query keeps its Content column and no put receiver is made.
			if (!usedAttributes.Contains(ContentAttribute)) {
				return receiver;
			}
			if (!usedAttributes.Contains(WrIdAttribute)) {
				return receiver;
			}
			if (!usedAttributes.Contains(WrVersionAttribute)) {
				return receiver;
			}

			// Из запроса должен быть удален выводимый атрибут таблицы VERSION/DOCUMENTFILE 'Content'
			updateQuery.Attributes.Remove((IAttributeEntry<IServerAttribute>)usedAttributes[ContentAttribute]);
			// The Content entry has just been taken out of the attribute list, so the repository
			// write no longer carries the body; the body travels separately in the put receiver.
			log.DebugFormat("Метод PrepareRequest, удаление из запроса столбца {0}", ContentAttribute);

			// The position is found first and removed after the loop, because removing inside the
			// foreach would break its enumeration; only the first Content name is removed.
			int index = -1;
			foreach (string s in updateQuery.OrderAttributes) {
				if (s.Equals(ContentAttribute)) {
					index = updateQuery.OrderAttributes.IndexOf(s);
					break;
				}
			}
			if (index >= 0) {
				updateQuery.OrderAttributes.RemoveAt(index);
			}

            log.Debug("Метод PrepareRequest, выход");
            // The long IDs widen to the decimal parameters without loss; a request without
            // userData passes dboID, 1000, as the user ID.
            return DocServerDataReceiver.CreatePutReceiver(this._dataManager, receiver, body, request.userData == null ? dboID : request.userData.ID, fileId, version, fileTypeId, request);
        }

        private IServerDataReceiver UpdateFile(DataRequest request, IServerDataReceiver receiver) {
            if (!(request.Query is IWriteQuery))
                return receiver;

            IWriteQuery updateQuery = (IWriteQuery)request.Query;
            // Unlike CreateFile, only the VERSION entity qualifies here.
            if (updateQuery.Entities[0].Name != VersionWriteEntity)
                return receiver;

            Stream body = null;
            decimal fileId = new Decimal(0),
                 version = new Decimal(0);
            long fileTypeId = 0;

			Hashtable usedAttributes = new Hashtable();
			// Поиск всех необходимых полей в запросе.
			foreach (IAttributeEntry<IServerAttribute> attrEntry in updateQuery.Attributes) {
				if (attrEntry.IncludeInResult && !usedAttributes.Contains(attrEntry.Attribute.Name)) {
					usedAttributes.Add(attrEntry.Attribute.Name, attrEntry);
				}

				string attrName = attrEntry.Attribute.Name;
                // Here DocumentID and SubVerN go through Decimal.Parse of the value's string form
                // in the current culture, so a value of 42 becomes 42m; a null value throws on
                // ToString rather than giving 0.
                if (attrName.Equals(WrIdAttribute))
                    fileId = Decimal.Parse((attrEntry.Value).ToString());
                else if (attrName.Equals(WrVersionAttribute))
                    version = Decimal.Parse((attrEntry.Value).ToString());
				else if (attrName.Equals("FileType"))
					fileTypeId = TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(attrEntry.Value);
				else if (attrName.Equals(ContentAttribute)) {
						body = ExtractStream(attrEntry.Value);
						if (body == null) {
							return receiver;
						}
					}
				}

			// The same three attributes are required as in CreateFile; if any is missing, the
			// query is left untouched.
			if (!usedAttributes.Contains(ContentAttribute)) {
				return receiver;
			}
			if (!usedAttributes.Contains(WrIdAttribute)) {
				return receiver;
			}
			if (!usedAttributes.Contains(WrVersionAttribute)) {
				return receiver;
			}

			// Из запроса должен быть удален выводимый атрибут таблицы VERSION 'Content'
			log.DebugFormat("Метод PrepareRequest, удаление из запроса столбца {0}", ContentAttribute);
			// Content is removed from both the attribute list and the output order, as in
			// CreateFile.
			updateQuery.Attributes.Remove((IAttributeEntry<IServerAttribute>)usedAttributes[ContentAttribute]);

			int index = -1;
			foreach (string s in updateQuery.OrderAttributes) {
				if (s.Equals(ContentAttribute)) {
					index = updateQuery.OrderAttributes.IndexOf(s);
					break;
				}
			}
			if (index >= 0) {
				updateQuery.OrderAttributes.RemoveAt(index);
			}

            log.Debug("Метод PrepareRequest, выход");
            // The decimal IDs pass straight through, and fileTypeId widens from long.
            return DocServerDataReceiver.CreatePutReceiver(this._dataManager, receiver, body, request.userData == null ? dboID : request.userData.ID, fileId, version, fileTypeId, request);
        }

        /// <summary>
        /// A Stream is returned as is; a byte array is wrapped in a non-writable MemoryStream over
        /// that same array; null or any other type yields null, which makes both callers skip the
        /// file-body handling.
        /// </summary>
        private static Stream ExtractStream(object argument) {
            Stream body = argument as Stream;
            if(body == null) {
                byte[] arr = argument as byte[];
                if(arr != null) {
                    body = new MemoryStream(arr, false);
                }
            }
            return body;
        }

        private IServerDataReceiver ReadFile(DataRequest request, IServerDataReceiver receiver) {
            // Only reads of VERSIONBODY are rewritten, and only when they ask for Content.
            if (!(request.Query is IReadQuery))
                return receiver;

            IReadQuery readQuery = request.Query as IReadQuery;
            if (readQuery.Entity.Name != FileEntity)
                return receiver;

            // Keys are case-insensitive, so a request naming "content" or "dsid" still matches the
            // constants; only entries with IncludeInResult count.
            Dictionary<string, IAttributeEntry<IServerAttribute>> usedAttributes = new Dictionary<string, IAttributeEntry<IServerAttribute>>(StringComparer.OrdinalIgnoreCase);
            // Поиск всех необходимых полей в запросе.
            foreach (IAttributeEntry<IServerAttribute> attrEntry in readQuery.Attributes) {
                if (attrEntry.IncludeInResult && !usedAttributes.ContainsKey(attrEntry.Attribute.Name)) {
                    usedAttributes.Add(attrEntry.Attribute.Name, attrEntry);
                }
            }

            // Without Content in the result there is no body to supply, so the query and receiver
            // stay as they are, even if Markand was requested.
            if (!usedAttributes.ContainsKey(ContentAttribute)) {
                return receiver;
            }

            // Из запроса должны быть удалены выводимые атрибуты таблицы VERSIONBODY 'Content' и 'Markand'
            readQuery.Attributes.Remove(usedAttributes[ContentAttribute]);
            // Markand is removed only when it was requested; at flush time it is refilled for
            // qualifying rows from the MARKAND entity.
            if (usedAttributes.ContainsKey(MarkandAttribute)) {
                readQuery.Attributes.Remove(usedAttributes[MarkandAttribute]);
                log.DebugFormat("Метод PrepareRequest, удаление из запроса столбца {0}", MarkandAttribute);
            }

            // Из запроса должны быть удалены выводимые атрибуты таблицы VERSIONBODY 'Content' и 'Markand'
            readQuery.Attributes.Remove(usedAttributes[ContentAttribute]);
            log.DebugFormat("Метод PrepareRequest, удаление из запроса столбца {0}", ContentAttribute);

            // В запрос надо добавить атрибуты 'DSID', 'DSVersion' и ключевое поле
            List<string> addedAttributes = new List<string>();

            // The flush step needs DSID and DSVersion to fetch each body, and the single database
            // key to resolve the file and its Markand. Whatever has to be added is listed, so the
            // receiver removes those columns again and the caller sees only what it asked for.
            if (!usedAttributes.ContainsKey(IdAttribute)) {
                log.DebugFormat("Метод PrepareRequest, добавление к запросу столбца: {0}", IdAttribute);
                addedAttributes.Add(IdAttribute);
                readQuery.Attributes.Add((IAttributeEntry<IServerAttribute>)new AttributeEntry<IServerAttribute>(readQuery.Entity.GetAttribute(IdAttribute)));
            }
            if (!usedAttributes.ContainsKey(VersionAttribute)) {
                log.DebugFormat("Метод PrepareRequest, добавление к запросу столбца: {0}", VersionAttribute);
                addedAttributes.Add(VersionAttribute);
                readQuery.Attributes.Add((IAttributeEntry<IServerAttribute>)new AttributeEntry<IServerAttribute>(readQuery.Entity.GetAttribute(VersionAttribute)));
            }
            // The key name is checked case-insensitively like the others; a key the caller already
            // requested stays in the output.
            if (!usedAttributes.ContainsKey(readQuery.Entity.SingleDatabaseKey.Name)) {
                log.DebugFormat("Метод PrepareRequest, добавление к запросу столбца: {0}", readQuery.Entity.SingleDatabaseKey.Name);
                addedAttributes.Add(readQuery.Entity.SingleDatabaseKey.Name);
                readQuery.Attributes.Add((IAttributeEntry<IServerAttribute>)new AttributeEntry<IServerAttribute>(readQuery.Entity.SingleDatabaseKey));
            }

            // With FilterContentAttribute false, bodies are always read; with it true, they are
            // read only if the context defines AllowGetFileContent, whatever its value. Rows still
            // get Content and Markand columns when bodies are not read, with Content left empty.
            bool extractBody = true;
            if (_filterContentAttribute) {
                extractBody = false;
                if (readQuery.RequestContext != null && readQuery.RequestContext.Variables.ContainsKey("AllowGetFileContent")) {
                    extractBody = true;
                }
            }

            log.Debug("Метод PrepareRequest, выход");
			// The data table name tells the receiver which table writer to hook into; the same
			// dboID fallback applies to the user ID.
			return DocServerDataReceiver.CreateGetReceiver(this._dataManager, receiver, addedAttributes, request.DataTableName, request.userData == null ? dboID : request.userData.ID, request, extractBody);
        }

        /// <summary>
        /// Wraps the original receiver in one of two modes chosen by the factory used. Put mode
        /// stores the body on the document server before forwarding row data; get mode registers as
        /// a writer callback that rewrites the result table. Fields the chosen constructor does not
        /// set keep their defaults.
        /// </summary>
        private class DocServerDataReceiver : IServerDataReceiver, IDataWriterCallback {
            #region Logging

            private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            #endregion Logging

            #region Constructors

            /// <summary>
            /// Создание фильтра приемника данных подчиненного объекта, принимающего данные о телах файлов.
            /// </summary>
            /// <param name="originReceiver">Фильтруемый приемник.</param>
            /// <param name="addedAttributes">Список имен атрибутов, добавленных к запросу при его подготовке.</param>
            /// <param name="dataTableName">Имя таблицы данных, в которой будет находиться столбец с телом файла.</param>
            /// <param name="userID">Идентификатор пользователя.</param>
            /// <returns>Фильтр для приемника данных подчиненного объекта.</returns>
            public static DocServerDataReceiver CreateGetReceiver(IDataManagerEx dataManager, IServerDataReceiver originReceiver, IList<string> addedAttributes, string dataTableName, decimal userID, DataRequest request, bool extractBody) {
                // Get mode passes 0 as the file type and leaves DSID and DSVersion at 0.
                return new DocServerDataReceiver(dataManager, originReceiver, addedAttributes, dataTableName, userID, 0, request, extractBody);
            }

            /// <summary>
            /// Создание фильтра приемника данных подчиненного объекта, принимающего данные о телах файлов.
            /// </summary>
            /// <param name="originReceiver">Фильтруемый приемник.</param>
            /// <param name="body">Поток с телом файла.</param>
            /// <param name="userID">Идентификатор пользователя.</param>
            /// <param name="DSID">Идентификатор записываемого файла.</param>
            /// <param name="DSVersion">Версия записываемого файла.</param>
            /// <returns>Фильтр для приемника данных подчиненного объекта.</returns>
            public static DocServerDataReceiver CreatePutReceiver(IDataManagerEx dataManager, IServerDataReceiver originReceiver, Stream body, decimal userID, decimal DSID, decimal DSVersion, decimal fileTypeID, DataRequest request) {
                return new DocServerDataReceiver(dataManager, originReceiver, body, userID, DSID, DSVersion, fileTypeID, request);
            }

            /// <summary>
            /// Инициализация экземпляра приемника.
            /// </summary>
            /// <param name="originReceiver">Фильтруемый приемник.</param>
            /// <param name="addedAttributes">Список имен атрибутов, добавленных к запросу при его подготовке.</param>
            /// <param name="dataTableName">Имя таблицы данных, в которой будет находиться столбец с телом файла.</param>
            /// <param name="userID">Идентификатор пользователя.</param>
            private DocServerDataReceiver(IDataManagerEx dataManager, IServerDataReceiver originReceiver, IList<string> addedAttributes, string dataTableName, decimal userID, decimal fileTypeID, DataRequest request, bool extractBody) {
                log.Debug("Конструктор, вход");
                this.originReceiver = originReceiver;
                this._dataManager = dataManager;
                this._addedAttributes = addedAttributes;
                this.dataTableName = dataTableName;
                this.userID = userID;
                this.request = request;

                // A Stream in the request context, when present, becomes the target the document
                // server writes each body into; otherwise an empty, growable MemoryStream is used,
                // and OnFlush turns its contents into byte arrays.
                var streamFromContext = request.Query.RequestContext != null ? request.Query.RequestContext.GetData<Stream>() : null;
                _extractBody = extractBody;
				this._fileTypeId = fileTypeID;
                if(streamFromContext != null) {
                    body = streamFromContext;
                } else {
                    body = new MemoryStream(0);
                }
                log.Debug("Конструктор, выход");
            }

            /// <summary>
            /// Инициализация экземпляра приемника.
            /// </summary>
            /// <param name="originReceiver">Фильтруемый приемник.</param>
            /// <param name="body">Поток с телом файла.</param>
            /// <param name="userID">Идентификатор пользователя.</param>
            /// <param name="DSID">Идентификатор записываемого файла.</param>
            /// <param name="DSVersion">Версия записываемого файла.</param>
            private DocServerDataReceiver(IDataManagerEx dataManager, IServerDataReceiver originReceiver, Stream body, decimal userID, decimal DSID, decimal DSVersion, decimal fileTypeID, DataRequest request) {
                log.Debug("Конструктор, вход");
                this.originReceiver = originReceiver;
                this._dataManager = dataManager;
                // In put mode the body is the stream extracted from the write query, and it is
                // written out only when TakeDataLight runs.
                this.body = body;
                this.userID = userID;
                this.DSID = DSID;
                this.DSVersion = DSVersion;
                this.request = request;
				this._fileTypeId = fileTypeID;
                log.Debug("Конструктор, выход");
            }

            #endregion Constructors

            #region ServerDataReceiver methods

            /// <summary>
            /// Completion, cancellation and acceptance pass straight through to the original
            /// receiver.
            /// </summary>
            public void Completed(long requestID) {
                log.Debug("Метод Completed, вход");
                this.originReceiver.Completed(requestID);
                log.Debug("Метод Completed, выход");
            }

            public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data) {
                log.Debug("Метод TakeDataLight, вход");

                // The body is stored before the data is forwarded; on failure the original
                // receiver never sees the data, and the DocServerException propagates to whoever
                // delivered it.
                bool dsresult = DocumentServerWrapper.PutFileBody(this._dataManager, this.DSID, this.DSVersion, this.userID, this._fileTypeId, this.body);

                if (dsresult) {
                    log.Debug("Тело файла сохранено ");
                    this.originReceiver.TakeDataLight(requestID, data);
                }
                else
                {
                    log.Warn("тело файла сохранить не удалось");
                    throw new DocServerException("не сохранено тело файла :((", log);
                }
                log.Debug("Метод TakeDataLight, выход");
            }

            public void Canceled(long requestID) {
                log.Debug("Метод Canceled, вход");
                this.originReceiver.Canceled(requestID);
                log.Debug("Метод Canceled, выход");
            }

            public void RequestAccepted(Guid requestGuid, long requestID) {
                log.Debug("Метод RequestAccepted, вход");
                this.originReceiver.RequestAccepted(requestGuid, requestID);
                log.Debug("Метод RequestAccepted, выход");
            }

            /// <summary>
            /// The count is not passed on to the original receiver, and 0 is always returned.
            /// </summary>
            public int TakeCount(long requestID, string dataSetName, string tableName, int count) {
                log.Debug("Метод TakeCount, вход");
                log.Debug("Метод TakeCount, выход");
                return 0;
            }

            /// <summary>
            /// Registers this object for dataTableName on the original receiver's writer, so the
            /// IDataWriterCallback methods below run when that table is written.
            /// </summary>
            public IDataWriter GetDataWriter(long requestID) {
                log.Debug("Метод GetDataWriter, вход");
                IDataWriter writer = this.originReceiver.GetDataWriter(requestID);
                writer.RegisterCallback(this.dataTableName, false, this);
                return writer;
            }

            #endregion ServerDataReceiver methods

            #region Helpers

            /// <summary>
            /// Получение Markand'а файла.
            /// </summary>
            /// <param name="FileID">Идентификатор файла.</param>
            /// <returns>Массив байт, содержащий Markand.</returns>
            private byte[] GetMarkand(decimal FileID) {
                // Returns the Markant value of the first MARKAND row whose ObjectRef equals
                // FileID; returns null when the entity is missing, no row matches, or the load
                // throws, which is logged.
                byte[] retval = null;
                string tableName = "MARKAND";

                IServerEntity entity = this._dataManager.RepositoryManager.CurrentRepository.GetEntity(tableName);
                if (entity == null) {
                    return null;
                }

                ReadQuery query = new ReadQuery(entity, null);
                query.AddAttribute(entity.GetAttribute("Markant"));
                IAttribute attr = entity.GetAttribute("ObjectRef");
                AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, attr, FileID, false, false);
                query.AddConstraint(constraint);
                DataTable queriedTable = null;
                try {
                    queriedTable = SimpleDataLoader.GetData(this._dataManager, query, request.userData).DataTable;
                    if(queriedTable != null) {
                        log.DebugFormat("Получено записей: {0}", queriedTable.Rows.Count);
                        // Only the first row is used, and any further matches are ignored.
                        foreach (DataRow row in queriedTable.Rows) {
                            retval = CommonUtils.ConvertTo<byte[]>(row["Markant"]);
                            break;
                        }   
                    }
                } catch (Exception e) {
                    log.Error("Не построена таблица для связанных объектов", e);
                    return retval;
                }

                return retval;
            }

            #endregion Helpers

            #region IDataWriterCallback implementation

            /// <summary>
            /// Content and Markand are taken out of the header here, then added back in OnFlush as
            /// plain DataTable columns filled row by row.
            /// </summary>
            void IDataWriterCallback.OnCreatingHeader(IDataTableWriter table) {
                table.RemoveColumn(ContentAttribute);
                table.RemoveColumn(MarkandAttribute);
            }

            void IDataWriterCallback.OnHeaderCompleted(IDataTableWriter table) {
            }

            /// <summary>
            /// Every row is accepted unchanged; the per-row work is done on the whole table at
            /// flush time.
            /// </summary>
            bool IDataWriterCallback.OnRow(IDataTableWriter table, IList values) {
                return true;
            }

            public FlushResult OnFlushChunk(IDataTableWriter @this) {
                return FlushResult.OK;
            }

            /// <summary>
            /// Only a dataset-backed table writer exposes a DataTable to rewrite; any other writer
            /// is left as it is.
            /// </summary>
            FlushResult IDataWriterCallback.OnFlush(IDataTableWriter tableWriter) {
                IDataSetTableWriter table = tableWriter as IDataSetTableWriter;

                if (table == null) {
                    return FlushResult.OK;
                }

                DataTable dt = table.Table;
                // With a MemoryStream body the column holds a byte array copy; with a stream from
                // the request context it holds that stream object itself.
                if(body is MemoryStream) {
                    dt.Columns.Add(ContentAttribute, typeof(byte[]));
                } else {
                    dt.Columns.Add(ContentAttribute, typeof(Stream));
                }
                dt.Columns.Add(MarkandAttribute, typeof(byte[]));

                log.Debug("Метод GetDataWriter, Столбец Content добавлен в данные ");

                // An empty result is only logged; the columns are still added and the added
                // attributes still removed.
                if (dt.Rows.Count < 1) {
                    log.Error("Метод GetDataWriter, Не найдено данных в БД, по которым можно вытащить файл");
                }

                foreach (DataRow row in dt.Rows) {
                    string id = row[IdAttribute].ToString();
                    string version = row[VersionAttribute].ToString();    // VersionBody
                    var tempID = DataSetTools.AsLong(row, this.request.Query.Entity.SingleDatabaseKey.Name);
                    // The row key is turned into a GUID and, together with the DSID, resolved to a
                    // file ID; rights are checked and views recorded against that ID.
                    string docID = this._dataManager.GetNewFileID(GuidHelper.GetGuid(tempID), CommonUtils.ConvertToLong(id), null, this._dataManager.RepositoryManager.CurrentRepository);
                    long tmpid = CommonUtils.ConvertToLong(docID);
                    // Without userData, or without the GETVERSION right for the session, the row
                    // is skipped and keeps empty Content and Markand.
                    if (this.request.userData == null || !((IDataManager)this._dataManager).CheckFileRight("GETVERSION", this.request.userData.SessionID, tmpid, null)) {
                        log.Error("Отсутствуют права на чтение файла '" + tmpid + "'!");
                        continue;
                    }

                    log.Debug("Метод GetDataWriter, чтение тела файла");

                    if (_extractBody) {                        
                        // The server writes into the receiver's single body stream for every row,
                        // given that row's DSID and DSVersion parsed as decimals.
                        DocumentServerWrapper.GetFileBody(this._dataManager, decimal.Parse(id), decimal.Parse(version), this.userID, this.body);

                        if (this.body != null) {                            
                            if(body is MemoryStream) {
                                // ToArray copies the whole current content of the stream into the
                                // row.
                                row[ContentAttribute] = ((MemoryStream)body).ToArray();
                            } else {
                                row[ContentAttribute] = body;
                            }                                                              
                            // A view is recorded only when a body was fetched for the row.
                            this._dataManager.AddViewer(tmpid, this.request.userData.SessionID, null);
                        } else {
                            log.Error("Сервер документов не смог выдать тело файла");
                        }
                    }

					// The read must return an AccessDoc column, because the row indexer throws for
					// a missing one; its value is converted to int.
					int access = CommonUtils.ConvertTo<int>(row[AccessDoc]);
					// Only rows whose access value equals dboID, 1000, get Markand, and it is
					// looked up by the row key rather than by DSID.
					if (access == dboID) { // доступ у пользователя dbo(!)
						byte[] markand = this.GetMarkand(tempID);
						if (markand != null) {
							row[MarkandAttribute] = markand;
						} else {
							log.Error("Марканд не найден");
						}
					}
				}

                // Удаляем ранее добавленные в запрос к репозиторию поля.
                foreach (string attrName in this._addedAttributes) {
                    // Drops the helper columns that ReadFile added; DataColumnCollection.Remove
                    // throws for a name that is not a column, so every added name must be in the
                    // result table.
                    dt.Columns.Remove(attrName);
                }

                return FlushResult.OK;
            }
            #endregion IDataWriterCallback implementation

            #region Properties

            public bool IsRowWriter {
                get {
                    return false;
                }
            }

            #endregion Properties

            #region Fields

            /// <summary>
            /// Names ReadFile added to the query; null in put mode.
            /// </summary>
            private readonly IList<string> _addedAttributes;
            private string dataTableName;
            private IServerDataReceiver originReceiver;
            private IDataManagerEx _dataManager;
            private decimal userID;
            /// <summary>
            /// In put mode, the stream to store; in get mode, the stream the server fills for each
            /// row.
            /// </summary>
            private Stream body;
            private decimal DSID;
            private decimal DSVersion;
            private DataRequest request;
            /// <summary>
            /// Get mode only; decides whether OnFlush fetches file bodies at all.
            /// </summary>
            private bool _extractBody;
        	private decimal _fileTypeId;

            #endregion
        }

        #endregion
    }
}
