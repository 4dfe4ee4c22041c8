/*
 * Stores a user's markant, a binary body sent as Base64, for the object referenced by the parent
 * action. On the UPDATE sub-action it decodes the user ID and body from the request XML. It then
 * asks IsMarkandExist whether a row for that user and object already exists, and if so overwrites
 * that row's Markant column. When no row exists, or the sub-action is not UPDATE, the request
 * falls through to the base WritingProcessor.Process. The nested Activator, named in the class
 * attribute, is how the framework constructs this processor.
 */
using System;
using System.Data;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Entities;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.Utils;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.Server.Repository.Interfaces;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;



namespace TalbeVia.Server.Processing.Writing
{
	[ProcessorActivator(typeof(Activator))]
	class WriteMarkantProcessor : WritingProcessor
	{
		private const string Markant = "Markant";
		/// <summary>
		/// Entity attribute linking a markant row to the parent action's object. It serves as a key
		/// in the update and is the only column read by the existence check.
		/// </summary>
		private const string MarkantObjectID = "ObjectRef";


		/// <summary>
		/// Создает экземпляр обработчика записи 
		/// </summary>
		/// <param name="parentProcessor">Родительский обработчик</param>
		public WriteMarkantProcessor(IProcessor parentProcessor)
			: base(parentProcessor)
		{
			Log.Debug("Конструктор");
		}

		/// <summary>
		/// Returns true only when an existing markant was overwritten. Missing request data and
		/// data-layer failures return false, and all remaining cases return whatever the base
		/// processor returns.
		/// </summary>
		protected override bool Process(RequestInfo request)
		{
			Log.Debug("Метод Process, обработка запроса : " + Action.Entity.Name + " ID: " + Action.ObjectID);

			if (request == null || request.RequestXml == null)
			{
				Log.Error("Отсутствует информация о запросе!");
				return false;
			}

			if (Action == null || Action.ParentAction == null || Action.ParentAction.ObjectID == Guid.Empty)
			{
				Log.Error("Отсутствует информация о родительском запросе на файл/версию!");
				return false;
			}

			if (Action.SubActionName == "UPDATE")
			{
				// In this request the ID attribute carries the user ID. An empty Guid from
				// GuidHelper is rejected below together with an empty body.
				string strUserID = XmlUtils.GetRequiredAttribute(request.RequestXml, "ID", Log);
				Guid userID = GuidHelper.GetGuid(strUserID);

				
				string strBody = XmlUtils.GetRequiredAttribute(request.RequestXml, Markant, Log);                
				// A malformed Base64 value makes FromBase64String throw FormatException. An empty
				// string decodes to a zero-length array, which the next check rejects.
				byte[] body = Convert.FromBase64String(strBody);

				if (body == null || body.Length == 0 || userID == Guid.Empty)
				{
					Log.Error("В запросе на создание марканда не указан идентификатор пользователя или тело марканта");
					return false;
				}
				
				
				//проверяем, есть ли уже такой 
				if (IsMarkandExist(userID, Action.ParentAction.ObjectID))
				{
					// формируем запрос
					 

					IServerAttribute markantAttributeClass = Action.Entity.GetAttribute(Markant);
					IServerAttribute objectRefAttributeClass = Action.Entity.GetAttribute(MarkantObjectID);
					IServerAttribute entityKey = Action.Entity.GetAttribute("USER");

					// All three attributes come from the action's own entity. USER and ObjectRef
					// together pick out the row that IsMarkandExist just found.
					if (markantAttributeClass == null || objectRefAttributeClass == null || entityKey == null)
					{
						Log.Error("Не найдено описание необхоидмых атрибутов в репозитории!");
						return false;
					}

					IWriteQuery query = new WriteQuery(Action.Entity, null);
					query.AddAttribute(markantAttributeClass, body);
					// Both keys are passed in their GetSQLString form, so only this user's markant
					// for this object is overwritten.
					query.AddConstraint(new AttributeConstraint(ConstraintOperations.Equal, objectRefAttributeClass, Action.ParentAction.ObjectID.GetSQLString(), false, false));
					query.AddConstraint(new AttributeConstraint(ConstraintOperations.Equal, entityKey, userID.GetSQLString(), false, false));

					try
					{
						if (!SimpleDataLoader.UpdateData(Container.DataManager, query, request.User))
						{
							Log.Error("Не удалось выпонить запрос к уровню данных");

							return false;
						}
					}
					catch (Exception e)
					{
						Log.Error("Ошибка при выпонениии запроса к уровню данных: ", e);
						return false;
					}

					Log.Debug("Process, завершен успешно!");
					return true;
				}
			}
			// Reached for non-UPDATE sub-actions, and for UPDATE when no markant exists yet, so
			// handling the first markant for a user and object is left to the base processor.
			return base.Process(request);
		}


		/// <summary>
		/// Проверяет, есть ли уже такой марканд
		/// </summary>     
		/// <param name="userID">Идентификатор пользователя</param>
		/// <param name="objectID">ИД объкта с файлом или версией</param>        
		///<returns>true - уже есть, false - нету</returns>     
		private bool IsMarkandExist(Guid userID, CompoundKey objectID)
		{
			Log.Debug("Метод IsMarkandExist, вход");
			// Reads from the MARKAND entity by name rather than through Action.Entity, looking for
			// any row with this object reference and user.
			IServerEntity markantEntityClass = Action.Entity.Repository.GetEntity("MARKAND");

		   
			ReadQuery q = new ReadQuery(markantEntityClass, new GroupConstraint(ConstraintGroups.And, 
				new AttributeConstraint(ConstraintOperations.Equal, markantEntityClass.GetAttribute(MarkantObjectID), objectID, false, false),
				new AttributeConstraint(ConstraintOperations.Equal, markantEntityClass.GetAttribute("USER"), userID, false, false)));

			q.AddAttribute(markantEntityClass.GetAttribute(MarkantObjectID));
			q.Hints.SkipRightConstraintsCheck = true;
			DataTable result = null;
			
			result = SimpleDataLoader.GetData(Container.DataManager, q).DataTable;

			// Any row counts as existing, and a null table is treated the same as an empty one.
			if (result != null && result.Rows.Count != 0)
			{
				Log.Debug("IsMarkandExist = true, выход");
				return true;
			}
			Log.Debug("IsMarkandExist = false, выход");
			return false;
		}

		
		/// <summary>
		/// One logger per class, named after the declaring type found through reflection.
		/// </summary>
		private static ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Factory named by the ProcessorActivator attribute. It ignores the requested type and
		/// always wraps the given parent in a new WriteMarkantProcessor.
		/// </summary>
		private class Activator : IProcessorActivator
		{
			#region IProcessorActivator Members

			IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
			{
				return new WriteMarkantProcessor(parent);
			}

			#endregion
		}
	}
}
