/*
 * Writes a document under a parent processor, usually a journal, inside one data transaction, and
 * reports the outcome through ProcessSaveObjectResult. Process first checks the document type
 * against the journal card and then builds a WriteRequest. On the create path the registration
 * number is always built from the parent's saved ID; on update it is built only when the request
 * sends one. The write then runs in a transaction: lock if needed, execute, add CREATE or UPDATE
 * side records, unlock, commit. Any failure rolls back, releases a lock taken here and rethrows as
 * ProcessingException. The nested Activator creates instances for the processor framework.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Server.DataLayer;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.Server;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.Server.Processing.Writing
{
	/// <summary>
	/// Активатор для обработчика записи документа
	/// </summary>
	[ProcessorActivator(typeof(Activator))]
	internal sealed class WriteDocProcessor : WritingProcessor
	{
		/// <summary>
		/// ctor
		/// </summary>
		/// <param name="parentProcessor"></param>
		public WriteDocProcessor(IProcessor parentProcessor)
			: base(parentProcessor)
		{
			log.Debug("Конструктор");
		}

		/// <summary>
		/// Обработка 
		/// </summary>
		/// <param name="request">TalbeVia Request</param>
		/// <returns>True - если необходимо продолжить обработку вложенных действий</returns>
		protected override bool Process(TalbeVia.Server.RequestInfo request)
		{
			log.Debug("Метод Process, вход");

			// The object ID is logged in bin-hex form, and this runs before any check, so
			// Action.Entity and Action.ObjectID must already be set.
			log.Debug("Метод Process, обработка запроса : " + Action.Entity.Name + " ID: " + GuidHelper.ConvertToBinHex(Action.ObjectID.ToString()));

			// A failed journal-type check sets UnknownFailure and returns false before any
			// transaction opens, so nested actions are not processed; otherwise the result stays
			// InProgress until the write finishes.
			if (!CheckRequest(request.User.SessionID))
			{
				ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
				log.Error("Метод Process, некорректный запрос");
				return false;
			}
			else
			{
				ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.InProgress);
			}

			requestData = request;

			HashSet<string> setNames = null;
			WriteRequest wqRequest = null;

			// NoUpdate selects the create path: here a registration number is always computed and
			// passed to WriteRequest, even when the request carries no RegistrationNumber
			// attribute.
			if (this.NoUpdate(this))
			{
				try
				{
					Dictionary<string, object> updates = new Dictionary<string, object>();
					string tmpRegNumber = request.RequestXml.GetAttribute("RegistrationNumber");
					// The parent processor has already saved the journal, so its result ID is the
					// journal the number is built for; a parent that is not an IWritingProcessor
					// makes the cast throw, which the catch below wraps.
					long journalID = (long)((IWritingProcessor)this.ParentProcessor).ProcessSaveObjectResult.ID;
					string regNumber = RegNumberBuilder.Build(
						Container.DataManager, journalID, tmpRegNumber);

					setNames = new HashSet<string> { "RegistrationNumber" };
					updates.Add("RegistrationNumber", regNumber);

					wqRequest = new WriteRequest(Container, request.RequestXml,
						this, updates, setNames);
				}
				catch (Exception ex)
				{
					// Failures while building the request, including in RegNumberBuilder, are
					// logged, marked UnknownFailure and rethrown wrapped, before any transaction
					// exists.
					log.Error("Ошибка при трансляции запроса: ", ex);
					this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
					log.Debug("Метод Process, выход");
					throw new ProcessingException("Ошибка при трансляции запроса", ex, log);
				}
			}
			else // update
			{
				try
				{
					Dictionary<string, object> updates = null;
					string tmpRegNumber = request.RequestXml.GetAttribute("RegistrationNumber");
					// When the request sends no RegistrationNumber, both updates and setNames are
					// passed to WriteRequest as null.
					if (tmpRegNumber != null) // пока модно не пользоваться из скрипта
					{
						long journalID = (long)((IWritingProcessor)this.ParentProcessor).ProcessSaveObjectResult.ID;
						string regNumber = RegNumberBuilder.Build(
							Container.DataManager, journalID, tmpRegNumber);

						updates = new Dictionary<string, object>
						{
							{ "RegistrationNumber", regNumber }
						};
						setNames = new HashSet<string> { "RegistrationNumber" };
					}

					wqRequest = new WriteRequest(Container, request.RequestXml,
						this, updates, setNames);
				}
				catch (Exception ex)
				{
					log.Error("Ошибка при трансляции запроса: ", ex);
					this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
					log.Debug("Метод Process, выход");
					throw new ProcessingException("Ошибка при трансляции запроса", ex, log);
				}
			}

			// This ID is replaced by the value Execute returns, so the document copy, member row,
			// unlock and final result all use the written object's ID.
			Guid id = (Guid)Action.ObjectID;
			using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
			{
				// Stored on the processor before any call; the Lock call below receives this same
				// Transaction.
				Transaction = transaction;

				bool isLocked = false;
				try
				{
					// если объект уже заблокирован, записываем без блокировки, нужно 
					// чтобы мержи при трансляции документа в дело работали, то есть 
					// необходимо, чтобы по API действия заблокированного документа 
					// производились без блокировки
					bool isMyLock = TalbeVia.Server.Processing.Locking.LockingProcessor.
						IsMyLock(Container.DataManager, id, request.User, wqRequest.Entity, null);

					// A lock is required only when the entity supports locking, the write changes
					// something and the sub-action is exactly UPDATE; CREATE writes without
					// locking.
					bool isLockable = wqRequest.Entity.IsLockable &&
						wqRequest.IsChanged &&
						(Action.SubActionName != null &&
						Action.SubActionName == "UPDATE");

					if (isLockable)
					{
						// A lock this user already holds counts as acquired, so with
						// isKeepLockEnable false the unlock step further down also releases that
						// lock.
						if (isMyLock)
							isLocked = true;
						else
						{
							isLocked = TalbeVia.Server.Processing.Locking.LockingProcessor.
								Lock(Container.DataManager,
								id,
								wqRequest.Entity,
								request.User,
								isKeepLockEnable ? null : request, // не устанавливать lockOwner если ключ залокировали
								Container.ProcessorManager.RightChecker,
								Transaction);
						}

						if (!isLocked)
						{
							throw new ProcessingException(log, "Не удалось заблокировать сущность {0} id={1}",
								wqRequest.Entity.Name, CommonUtils.ConvertToLong(id));
						}
					}

					// When locking is required, reaching here means isLocked is true, because a
					// failed Lock throws above; so the write runs on every path that gets this
					// far.
					if (isLocked || !isLockable)
					{
						// transaction сохраняется в параметрах
						id = (Guid)wqRequest.Execute(request);

						// копия ID папок для полнотекстового поиска в деле
						if (Action.SubActionName == "CREATE")
						{
							// Only on CREATE: the document copy is written first, then the owner
							// row for the creating user, both with the ID returned by Execute.
							WriteLDDocCopy(id, request.User);
							WriteMember(id, request.User.ID);
						}

						// Called for every sub-action, but it only acts on UPDATE.
						CreateDocumentOperation(Action, request.User);
					}

					// если объект записывается без блокировки (IsLockable == false),
					// и он был залокирован (невидимая блокировка через Action.LockKey), снимаем блокировку
					if (isLocked && !isKeepLockEnable)
					{
						// блокировка другим пользователем проверятся не будет, по причине - это невидимая блокировка, которую наши записыватели не учитывают
						isLocked = !TalbeVia.Server.Processing.Locking.LockingProcessor.
							Unlock(Container.DataManager,
							id,
							wqRequest.Entity,
							GuidHelper.GetGuid(request.User.ID),
							request,
							null
							);

						// не смогли снять блокировку, ошибка
						if (isLocked)
						{
							throw new ProcessingException(log, "Невозможно снять блокировку: {0} id={1}", wqRequest.Entity.Name, CommonUtils.ConvertToLong(id));
						}
					}
				}
				catch (Exception ex)
				{
					// Rollback runs before the unlock attempt; isLocked is true here only if the
					// normal unlock did not already succeed, so a lock is not released twice, and
					// the unlock result is ignored because the original exception is rethrown.
					Container.DataManager.RollbackTransaction(transaction);
					log.Error("Ошибка при обработке запроса: ", ex);
					this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

					// снимаем блокировку, если объект записывается без блокировки и он был залокирован
					if (isLocked && !isKeepLockEnable)
					{
						TalbeVia.Server.Processing.Locking.LockingProcessor.Unlock(
							Container.DataManager,
							id,
							wqRequest.Entity,
							GuidHelper.GetGuid(request.User.ID),
							request,
							null
							);
					}

					log.Debug("Метод Process, выход");
					throw new ProcessingException("Ошибка при обработке запроса на запись", ex, log);
				}

				// если ошибок нет, то возвращаем идентификатор вновь созданного документа
				this.ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);
				// Reached only when nothing threw; the result and ID are set, then the commit runs
				// inside the using block that disposes the transaction.
				this.ProcessSaveObjectResult.SetID(id);
				Container.DataManager.CommitTransaction(transaction);

				log.Debug("Метод Process, выход");
				return true;
			}
		}

		/// <summary>
		/// Сосздаём запись для каждого собственника в LDMemberObject
		/// </summary>
		/// <param name="ServerID"></param>
		/// <param name="UserID"></param>
		private void WriteMember(Guid ServerID, decimal UserID)
		{
			log.Debug("Метод WriteMember, вход");

			// Creates one USERFORCODING row that links the document, in bin-hex form, to the given
			// user, with OwnerFlag taken from the attribute's creation expression.
			string entityName = "USERFORCODING";
			var entity = Action.Entity.Repository.GetEntity(entityName);
			var query = new WriteQuery(entity, null);
			var attrDocumentID = entity.GetAttribute("DocumentID");
			query.AddAttribute(attrDocumentID, SortModes.None, true, GuidHelper.ConvertToBinHex(ServerID.ToString()));

			var attributeUserID = entity.GetAttribute("UserID");
			query.AddAttribute(attributeUserID, SortModes.None, true, UserID);

			var attributeOwner = entity.GetAttribute("OwnerFlag");
			query.AddTrustedAttribute(attributeOwner, SortModes.None, true, attributeOwner.ExprForCreation);

			query.Hints.Trusted();

			bool result = SimpleDataLoader.CreateData(Container.DataManager, query);

			// A failed insert only logs a warning; the enclosing write and transaction continue.
			if (!result)
			{
				log.Debug("Метод WriteMember, выход");
				log.Warn("не удалось прописать документ в таблицу LDMemberObject");
			}

			log.Debug("Метод WriteMember, выход");
		}

		/// <summary>
		/// Returns true without checking when there is no parent or the parent is not a JOURNAL;
		/// otherwise it reads the journal's CardID, and a missing entity, an empty read or a
		/// missing journal row returns false, which Process turns into UnknownFailure.
		/// </summary>
		private bool CheckRequest(decimal sessionID)
		{
			// проверяем тип документа с типом карточки в журнале
			// записывать можно только документ типа, указанного в карточке этого журнала

			//1. получаем журнал родителя
			if (ParentProcessor == null || (ParentProcessor.Action.Entity.Name != "JOURNAL"))
			{
				return true;
			}

			// The parent journal is already saved; its ID, converted to bin-hex, is the value
			// compared with the journal's ID attribute.
			Guid journalServerID = (Guid)((IWritingProcessor)ParentProcessor).ProcessSaveObjectResult.ID;
			string journalID = GuidHelper.ConvertToBinHex(journalServerID.ToString());

			string actionEntityName = Action.Entity.Name;
			var actionEntity = Action.Entity.Repository.GetEntity(actionEntityName);
			if (actionEntity == null)
			{
				log.Error("Метод CheckType, не найден тип документа " + actionEntityName);
				return false;
			}

			string journalEntityName = "JOURNAL";
			var journalEntity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(journalEntityName);
			var query = new ReadQuery(journalEntity, null);
			var attributeCardID = journalEntity.GetAttribute("CardID");
			query.AddAttribute(attributeCardID, SortModes.None, true);

			var attributeID = journalEntity.GetAttribute("ID");
			var condition = new Repository.Constraints.AttributeConstraint(
				TalbeVia.Repository.ConstraintOperations.Equal,
				attributeID, journalID, false, false);

			query.AddConstraint(condition);

			var data = SimpleDataLoader.GetData(Container.DataManager, query);
			if (data == null || data.DataTable == null)
			{
				log.Error("Метод CheckType, не удалось прочитать данные журнала " + journalID);
				return false;
			}

			var table = data.DataTable;
			if (table.Rows.Count == 0)
			{
				log.Error("Метод CheckType, не удалось прочитать данные журнала " + journalID);
				return false;
			}

			// Ищем окончание типа на указанное. Вообще то вместо ENDSWITH нужно написать IS contr. Сделано так временно, пока не будут добавлены дополнительные атрибуты
			string idFromCard = table.Rows[0][0].ToString();
			if (actionEntity.Name.EndsWith(idFromCard))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Запись копии LDDoc (для полнотекстового поиска в деле)
		/// </summary>
		/// <param name="documentID"></param>
		/// <param name="user"></param>
		private void WriteLDDocCopy(Guid documentID, IUserData user)
		{
			// When the NotCreateExemplar option holds exactly "+" no copy is made; any other value
			// creates a DOCUMENTCOPY whose DocumentID is the new document's ID as a long.
			string notCreateExemplar = this.GetOption("NotCreateExemplar");
			if (notCreateExemplar.CompareTo("+") == 0)
			{
				log.Info("Параметр NotCreateExemplar = '+', экземпляр не создаём автоматически");
				return;
			}

			Dictionary<string, object> dict = new Dictionary<string, object>
			{
			{ "DocumentID", CommonUtils.ConvertToLong(documentID) }
			};
			CreateObjectRequest request = new CreateObjectRequest(
				"DOCUMENTCOPY", this.Container, user, dict);

			// доверенные атрибуты
			request.Hints.Trusted();

			request.Execute(this);
		}

		private void CreateDocumentOperation(ActionInfo action, Server.DataLayer.IUserData user)
		{
			IDataManagerEx dataManager = this.Container.DataManager;
			// Only UPDATE is logged, as EDITDOCUMENT with the succeeded state text; other
			// sub-actions do nothing here.
			if (action.SubActionName == "UPDATE")
			{
				long documentID = (long)action.ObjectID;
				dataManager.SaveOperToLog(
					user.SessionID,
					null,
					2,
					"EDITDOCUMENT",
					documentID,
					null,
					dataManager.OperationTypes.GetOperationStateText(OperationStateTypes.Succeeded),
					null
					);

				// The change-time update is queued in AdditionalActions instead of running now,
				// and DateTime.Now is read when the action runs, not when it is queued.
				AdditionalActions.Add(() =>
				{
					dataManager.UpdateObjectChangeTime(new Dictionary<long, DateTime>
                    {
						{ documentID, DateTime.Now }
					});
				});
			}
		}

		/// <summary>
		/// Получение параметра из таблицы Option
		/// </summary>
		private string GetOption(string name)
		{
			string entityName = "OPTION";
			// Reads the Value of the OPTION row whose Name equals name; the first row is used, so
			// that row must exist, and the value is converted to string.
			var entity = this.Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
			var query = new ReadQuery(entity, Repository.Constraints.AttributeConstraint.Equal(
				entity.GetAttribute("Name"), name));

			var attributeValue = entity.GetAttribute("Value");
			query.AddAttribute(attributeValue);

			var data = SimpleDataLoader.GetData(this.Container.DataManager, query).DataTable;
			object result = data.Rows[0][attributeValue.Name];
			log.DebugFormat("GetOption(`{0}`): `{1}`",name, result);
			return result.ConvertTo<string>();
		}

		// получаем логгер
		static private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Класс активатор
		/// </summary>
		private class Activator : IProcessorActivator
		{
			/// <summary>
			///  Реализация интерфейса создания обработчика 
			/// </summary>
			/// <param name="processorClass">Класс обработчика</param>
			/// <param name="parent">Родительский обработчик</param>
			/// <returns>Обработчик</returns>
			IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
			{
				// Each activation builds a new processor for the given parent; processorClass is
				// not used.
				return new WriteDocProcessor(parent);
			}
		}
	}
}
