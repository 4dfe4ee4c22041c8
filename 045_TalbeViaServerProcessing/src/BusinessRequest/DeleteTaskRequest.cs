/*
 * Deletes a TASK object after confirming its type, its action rights, its state, and that no
 * instruction refers to it. Execute resolves both the TASK entity and the object's actual entity
 * from its id, and refuses unless their names match. It then checks the DELETE action right, but
 * only when the rights provider says this entity needs checking. DeleteTask does the work inside
 * one transaction under the lock service and an object lock. The task must have TASKSTATE 1 and no
 * INSTRUCTION row may point at it through TASK; only then are the TASK row and the OBJECT row
 * deleted and committed.
 */
using System;
using System.Data;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using System.Reflection;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public class DeleteTaskRequest : WriteRequest
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The only TASKSTATE value that IsInProjectState accepts.
		/// </summary>
		private const long ProjectTaskState = 1;
		private readonly long _objectID;

		public DeleteTaskRequest(IObjectContainer container, IUserData user, long objectID)
			  : base(container, user, null, objectID)
		{
			TreatNullAsDbNull = true;
			_objectID = objectID;
		}

	    public override void Execute()
	    {
			IServerRepository repo = Container.DataManager.RepositoryManager.CurrentRepository;
			var task = repo.GetEntity("TASK");

		    if(task == null)
		    {
		        throw new ProcessingException(log, "Не удалось определить репозиторную сущность для объекта типа {0}", "TASK"); 
		    }

			// A null result means the id could not be mapped to any entity, and that is refused in
			// the same way as a mismatched type.
			IServerEntity entity = Request.TryGetObjectEntity(Container.DataManager, _objectID);

			if (entity == null || task.Name != entity.Name)
			{
				const string msg = @"DeleteTaskRequest. Для объекта type={0}, id={1} не удалось подтвердить тип TASK";
				log.WarnFormat(msg, task.Name, _objectID);
				// The message is formatted with TASK's name and the id, logged as a warning, and
				// then thrown.
				throw new Exception(string.Format(msg, task.Name, _objectID));
			}
			
            // When the provider reports no need to check, deletion goes ahead without an action
            // right test.
            if (Container.DataManager.ActionRightsProvider.IsNeedToCheck(task))
            {
                bool hasDeleteRight = Container.DataManager.ActionRightsProvider.HasActionRights(task.Name, "DELETE", User);
                if(!hasDeleteRight)
                {
                    log.DebugFormat("Недостаточно прав на удаление {0}", task.Name);
                    throw new AccessDeniedException("Недостаточно прав", log);
                }
            }

	        DeleteTask(repo);
	    }

        private void DeleteTask(IServerRepository repository)
        {
			var lockMng = Container.DataManager.LockService;
			using (lockMng.LockIfFirst(_objectID))
			{
				using (var trans = Container.DataManager.CreateTransaction())
				{
				    IServerEntity taskEntity = repository.GetEntity("TASK");
					// The object lock is taken within trans, so locking, unlocking and the deletes
					// all share the same transaction.
					bool isLocked = ObjectLock(Container.DataManager, _objectID, taskEntity, User, trans);

					// On each refusal the lock is released and the transaction completed before
					// the throw, because the throw leaves the method before CommitTransaction is
					// reached.
					if (!IsInProjectState(trans, taskEntity))
					{
						ObjectUnlock(Container.DataManager, isLocked, _objectID, User, trans);
						((ITransactional)trans).Complete();

						// The reason name is passed as a string so callers can tell a state
						// refusal apart from the reference refusal below.
						throw new OperationDeniedException(OperationDeniedReason.TaskIsSignedOrReady.ToString(),
														   "Задача находится в некорректном состоянии", log);
					}

					if (AreInstructionConstraintConflicts(repository, trans))
					{
						ObjectUnlock(Container.DataManager, isLocked, _objectID, User, trans);
						((ITransactional)trans).Complete();

						throw new OperationDeniedException(OperationDeniedReason.TaskIsUsedByOtherObject.ToString(),
														   "Существуют сообщения, ссылающиеся на задачу", log);
					}

                        //Delete the task
                        var taskDeleteQuery = new DeleteQuery(taskEntity, null);
                        // должно быть выше оператора .AddAttribute для удаления
                        taskDeleteQuery.Hints.Trusted();
                        taskDeleteQuery.AddAttribute(taskEntity.SingleModelKey, _objectID);
                        SimpleDataLoader.DeleteData(Container.DataManager, taskDeleteQuery, User);
					//Delete references to it
                        IServerEntity entityOBJECT = RepositoryManager.GetEntity(Container.DataManager, "OBJECT");
                        taskDeleteQuery = new DeleteQuery(entityOBJECT, null);
                        taskDeleteQuery.AddAttribute(entityOBJECT.SingleModelKey, _objectID);
                        taskDeleteQuery.Hints.Trusted();
                        SimpleDataLoader.DeleteData(Container.DataManager, taskDeleteQuery, User);

                    // Both deletes are committed together, only after both checks have passed.
                    Container.DataManager.CommitTransaction(trans);
				}
			}
        }

		/// <summary>
		/// Returns true when at least one INSTRUCTION row has TASK equal to this task. The read
		/// runs inside the open transaction.
		/// </summary>
		private bool AreInstructionConstraintConflicts(IServerRepository repository, ITransactionEntry transaction)
		{
			IServerEntity entity = repository.GetEntity("INSTRUCTION");

			IAttribute attr = entity.GetAttribute("TASK");
			AttributeConstraint c = AttributeConstraint.Equal(attr, _objectID);

			IServerAttribute key = entity.SingleModelKey;
			var query = new ReadQuery(entity, c);
			query.AddAttribute(key);
			DataTable table = SimpleDataLoader.GetData(Container.DataManager, query, transaction).DataTable;

			return !table.IsEmpty();
		}

		/// <summary>
		/// A missing task row returns false, so it is refused like a task that is not in the
		/// project state. Example: TASKSTATE 2 gives false.
		/// </summary>
		private bool IsInProjectState(ITransactionEntry transaction, IServerEntity entity)
		{
			AttributeConstraint c = AttributeConstraint.Equal(entity.SingleModelKey, _objectID);
			var query = new ReadQuery(entity, c);
			query.AddAttribute("TASKSTATE");
			DataTable table = SimpleDataLoader.GetData(Container.DataManager, query, transaction).DataTable;
			if (table.IsEmpty())
			{
				return false;
			}

			DataRow row = table.Rows[0];
			long taskState = row.AsLong("TASKSTATE");
			return taskState == ProjectTaskState;
		}
	}
}
