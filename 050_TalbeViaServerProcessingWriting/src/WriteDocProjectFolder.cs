using System;
using System.ComponentModel;
using System.Reflection;

using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Server;
using System.Data;
using TalbeVia.Common.Interfaces.Exceptions;


namespace TalbeVia.Server.Processing.Writing
{
	/// <summary>
	/// Активатор для обработчика записи проектной папки
	/// </summary>
	[ProcessorActivator(typeof(Activator))]
	class WriteDocProjectFolder : WritingProcessor
	{
		static private ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Класс активатор
		/// </summary>
		private class Activator : IProcessorActivator
		{
			#region Члены IProcessorActivator

			/// <summary>
			/// Создание обработчика
			/// </summary>
			/// <param name="processorClass"></param>
			/// <param name="parent"></param>
			/// <returns></returns>
			IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
			{
				return new WriteDocProjectFolder(parent);
			}

			#endregion
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="parentProcessor"></param>
		public WriteDocProjectFolder(IProcessor parentProcessor)
			: base(parentProcessor)
		{
			log.Debug("Конструктор");
		}

		/// <summary>
		/// Обработка 
		/// </summary>
		/// <param name="request">Информация запроса</param>
		/// <returns>True - если необходимо продолжить обработку вложенных действий</returns>
		protected override bool Process(RequestInfo request)
		{
			log.Debug("Метод Process, вход");
			log.DebugFormat("Метод Process, обработка запроса {0} ID: {1}", Action.Entity.Name, Action.ObjectID);

			//Если действия нет, значит это проверенный ранее запрос для сложного оператора - переходим к его вложенным действиям
			string str_Action = request.RequestXml.GetAttribute("action");
			// A request without an action attribute returns true at once, so nested actions run
			// and the save result is left untouched.
			if (str_Action == null)
			{
				log.Debug("Метод Process, выход");
				log.Debug("Обрабатывается запрос " + Action.Entity.Name + ". Переход к вложенным действиям.");
				return true;
			}

			if (!CheckRequest())
			{
				ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
				log.Error("Метод Process, некорректный запрос");
				log.Debug("Метод Process, выход");
				return false;
			}
			else
			{
				ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.InProgress);
			}

			requestData = request;
			// owner stays 0 only on failure paths, and all of them throw, so the GUID conversion
			// after the try always sees a positive value.
			decimal owner = new decimal(0);	//Инициализируем для получения результата процедуры
			try
			{
				////////////////////////////////////////////////////////////////////////////////////
				//				Формируем параметры запроса для процедуры LDF_NELD30DocFolder	  //
				////////////////////////////////////////////////////////////////////////////////////

				decimal serverID = Convert.ToDecimal(GuidHelper.ConvertToBinHex(Action.ObjectID.ToString()));
				decimal sessionID = request.User.SessionID;
				//Для получения ParentID и OwnerID есть две функции - старая и новая, новая на данный момент не реализована,
				//поэтому непрерывно используются функции обсчета по версиям
				string ParentID = BuildParentID(request);
				// -1 is passed when there is no parent, which includes the default GUID case.
				decimal parentID = ((ParentID != string.Empty) ? Convert.ToDecimal(ParentID) : -1);
				string OwnerID = BuildOwnerID(request, ParentID);
				decimal ownerID;
				// Clients at or above GuidVersion send the owner as a GUID string, older ones as a
				// decimal. An owner that resolves to empty becomes -1 either way.
				if (request.User.ClientVersion >= VersionData.GuidVersion)
				{
					ownerID = ((GuidHelper.GetStringValueFromGuid(OwnerID)).ToString() != string.Empty) ? GuidHelper.ConvertToDecimal(GuidHelper.GetGuid(OwnerID)) : -1;
				}
				else
				{
					ownerID = ((OwnerID != string.Empty) ? Convert.ToDecimal(OwnerID) : -1);
				}
				string name, comments;
				decimal filterID = 0, filterType = 0, refreshInterval = 0;
				string storedProcedure = "";

				if (str_Action == "CREATE")
				{
					name = request.RequestXml.GetAttribute("Name");
					comments = request.RequestXml.GetAttribute("Comments");
					string sFilterType = request.RequestXml.GetAttribute("FilterType");
					// CREATE uses defaults when an attribute is missing or empty: FilterType 0,
					// FilterID -1, RefreshInterval -1. ProcName is passed as given, possibly null.
					filterType = (!string.IsNullOrEmpty(sFilterType) ? Convert.ToDecimal(sFilterType) : 0);
					string sFilterID = request.RequestXml.GetAttribute("FilterID");
					filterID = (!string.IsNullOrEmpty(sFilterID) ? Convert.ToDecimal(sFilterID) : -1);
					storedProcedure = request.RequestXml.GetAttribute("ProcName");
					string sRefreshInterval = request.RequestXml.GetAttribute("RefreshInterval");
					refreshInterval = (!string.IsNullOrEmpty(sRefreshInterval) ? Convert.ToDecimal(sRefreshInterval) : -1);
				}
				else if (str_Action == "UPDATE")
				{
					// UPDATE always resets filterType to 0, filterID and refreshInterval to -1 and
					// the procedure name to empty, whatever the request holds. Only Name and
					// Comments carry over.
					GetUpdateAttribute(request, out name, out comments, out filterType, out filterID, out storedProcedure, out refreshInterval);
				}
				else
				{
					// An unknown action is caught below and rethrown wrapped, with the result set
					// to Error.
					throw new ProcessingException(log, "При обработке запроса : {0} встретилось неизвестное действие {1}", Action.Entity.Name, str_Action);
				}

				//Запись в БД процедура сама определит, создавать или изменять папку
				owner = Container.DataManager.CreateUpdateDocFolder(serverID, sessionID, ownerID, parentID, comments, name, filterType, filterID, storedProcedure, refreshInterval, null);

				// Only a positive result counts as success; it becomes the folder ID returned
				// through SetID.
				if (owner <= 0)
				{
					throw new ProcessingException(log, "Результат выполнения хранимой процедуры LDF_NELD30DocFolde равен '{0}'", owner);
				}
			}
			catch (Exception ex)
			{
				log.Error("Ошибка при выполнении запроса: ", ex);
				ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
				log.Debug("Метод Process, выход");
				throw new ProcessingException("Ошибка при выполнении запроса", ex, log);
			}
			Guid id = GuidHelper.GetGuid(owner);
			//Если ошибок нет, то возвращаем идентификатор вновь созданного (или изменённого) документа
			ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);
			ProcessSaveObjectResult.SetID(id);
			log.Debug("Метод Process, выход");
			return true;
		}

		/// <summary>
		/// Функция чтения аттрибутов будет выполнена именно здесь, так как через ядро читать и писать в одну сущность - не правильно
		/// </summary>
		/// <param name="request">Запрос</param>
		/// <param name="name">Переменная для заполнения нового значения поля name</param>
		/// <param name="comments">Переменная для заполнения нового значения поля comments</param>
		/// <param name="filterType">Переменная для заполнения нового значения поля filterType возможно не нужна</param>
		/// <param name="filterID">Переменная для заполнения нового значения поля filterID возможно не нужна</param>
		/// <param name="storedProcedure">Переменная для заполнения нового значения поля storedProcedure</param>
		/// <param name="refreshInterval">Переменная для заполнения нового значения поля refreshInterval возможно не нужна</param>
		private void GetUpdateAttribute(RequestInfo request, out string name, out string comments, out decimal filterType, out decimal filterID, out string storedProcedure, out decimal refreshInterval)
		{
			decimal serverID = Convert.ToDecimal(GuidHelper.ConvertToBinHex(Action.ObjectID.ToString()));
			string Name = request.RequestXml.GetAttribute("Name");
			string Comments = request.RequestXml.GetAttribute("Comments");

			//Формируем запрос на чтение
			string entityName = "DOCUMENTPROJECTFOLDER";
			var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
			var query = new ReadQuery(entity, null);
			var AttributeName = entity.GetAttribute("Name");
			var AttributeComments = entity.GetAttribute("Comments");
			query.AddAttribute(AttributeName, TalbeVia.Repository.SortModes.None, true);
			query.AddAttribute(AttributeComments, TalbeVia.Repository.SortModes.None, true);
			var attributeID = entity.GetAttribute("ID");
            var condition = new TalbeVia.Server.Repository.Constraints.AttributeConstraint(
				TalbeVia.Repository.ConstraintOperations.Equal,
				attributeID, serverID, false, false);

			query.AddConstraint(condition);
			DataTable data = null;

			try
			{
				data = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;

				DataRow row = data.Rows[0];
				string NameNew = row["Name"].ToString();
				string CommentsNew = row["Comments"].ToString();

				// A Name or Comments absent from the request keeps the stored value; one that is
				// present, even empty, replaces it.
				name = (Name == null) ? NameNew : Name;
				comments = (Comments == null) ? CommentsNew : Comments;

				filterID = -1;
				filterType = 0;

				storedProcedure = string.Empty;
				refreshInterval = -1;
			}
			catch
			{
				// Any read failure, including a missing folder row, is reported with the folder
				// ID; the original exception is not kept.
				throw new ServerException(log, "Возникли ошибки при чтении папки: {0}",serverID);			
			}			
		}

		/// <summary>
		/// Получить ID собственника
		/// </summary>
		/// <param name="request"></param>
		/// <param name="ParentID"></param>
		/// <returns></returns>
		private string BuildOwnerID(RequestInfo request, string ParentID)
		{
			//Значение OwnerID(5.3) != значению OWNER(5.2)
			string OwnerID = request.RequestXml.GetAttribute("OwnerID");
			string Owner = request.RequestXml.GetAttribute("OWNER");

			if (OwnerID == null)
			{
				OwnerID = string.Empty;
			}
			if (Owner == null)
			{
				Owner = string.Empty;
			}

			//в запросе есть и 5.2 и 5.3 и они не равны, поэтому ругаемся
			if (Owner != string.Empty && OwnerID != string.Empty && Owner != OwnerID)
			{
				// This is reached when both owner attributes are set and differ, e.g. OWNER "5"
				// with OwnerID "7"; equal values pass.
				throw new ProcessingException("Не верно указан собственник папки",log);
			}

			//если OwnerID указан, будет использован, иначе OWNER
			Owner = (Owner == string.Empty) ? (OwnerID == string.Empty ? string.Empty : OwnerID) : Owner;

			// With a parent, the owner is always taken from the parent folder's row, replacing
			// whatever the request gave. A missing row makes Rows[0] throw, which is reported as
			// ServerException.
			if (ParentID != null && ParentID != string.Empty)
			{
				//Формируем запрос на чтения на родительскую карточку
				string entityName = "DOCUMENTPROJECTFOLDER";
				var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
				var query = new ReadQuery(entity, null);
				var attributeOWNER = entity.GetAttribute("OWNER");
				query.AddAttribute(attributeOWNER, TalbeVia.Repository.SortModes.None, true);
				var attributeID = entity.GetAttribute("ID");
                var condition = new TalbeVia.Server.Repository.Constraints.AttributeConstraint(
					TalbeVia.Repository.ConstraintOperations.Equal,
					attributeID, ParentID, false, false);

				query.AddConstraint(condition);
				DataTable data = null;
				try
				{
					data = SimpleDataLoader.GetData(Container.DataManager, query).DataTable;
					
					DataRow row=data.Rows[0];

					//Берём у родительской карточки ID собственника в независмости от того, как указан собственник 5.2 или 5.3
					Owner = row["OwnerID"].ToString();
				}
				catch
				{
					throw new ServerException(log, "Возникли ошибки при чтении собственника папки: {0}",ParentID);					
				}
			}

			return Owner;
		}

		/// <summary>
		/// Получить ID родительской папки
		/// </summary>
		/// <param name="request">Запрос</param>
		/// <returns></returns>
		private string BuildParentID(RequestInfo request)
		{
			// The returned ID is always the BinHex form of the parent processor's saved ID, or
			// empty when that ID is the fixed default GUID. A ParentID in the request is only
			// checked against it, never used.
			string parentID = request.RequestXml.GetAttribute("ParentID");
			parentID = (parentID == null) ? string.Empty : parentID;

			//Формируем гуид объекта по умолчанию
			string defGuidServer = GuidHelper.ConvertToBinHex(new Guid("{9148A97E-0000-0000-0000-000000000000}").ToString());
			//Получаем гуид родительской папки проекта
			object gu = ((IWritingProcessor)ParentProcessor).ProcessSaveObjectResult.ID;
			string guidServer = gu.ToString();
			//Конвертируем гуид в беинари гекс
			string guidParentServer = GuidHelper.ConvertToBinHex(guidServer);
			//Если это гуид объекта по умолчанию, то конвертируем его в пустую строку
			guidParentServer = (guidParentServer == defGuidServer) ? string.Empty : guidParentServer;

			//Теоретически в запросе может быть указан и ParentID, в этом случае он долен совпадать с ParentID из запроса
			if (parentID != string.Empty)
			{
				// Clients at or above GuidVersion send the parent as a plain GUID string, which is
				// compared with gu.ToString(). Older clients send the BinHex form. A mismatch
				// throws.
				if (request.User.ClientVersion >= VersionData.GuidVersion)
				{
					if (guidServer != parentID)
					{
						throw new ProcessingException("Некорректно указана родительская папка", log);
					}
				}
				else
				{
					if (guidParentServer != parentID)
					{
						throw new ProcessingException("Некорректно указана родительская папка", log);
					}
				}
			}

			//На сервер надо передавать гуид объекта из запроса
			parentID = guidParentServer;
			return parentID;
		}

		/// <summary>
		/// Проверить запрос
		/// </summary>
		/// <returns></returns>
		private bool CheckRequest()
		{
			return true;
		}
	}
}
