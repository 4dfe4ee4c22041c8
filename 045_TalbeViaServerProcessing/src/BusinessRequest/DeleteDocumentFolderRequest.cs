/*
 * Deletes a document folder and its whole tree of subfolders. Execute checks the delete right on
 * the top folder, then takes the lock service's lock and an object lock. It runs a depth-first
 * cascade that removes each folder's children before the folder itself, and releases the object
 * lock in a finally block even when the cascade throws. A folder is removed only if the user holds
 * the request's delete right on it and, when it contains shortcuts, also the
 * REMOVEDOCFROMDOCFOLDER right. Any refusal stops the cascade and makes Execute throw.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.CommonTypes.ObjectPath;
using TalbeVia.CommonTypes.ObjectPath.Nodes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Processing.ObjectPath;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Constraints.Interfaces;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using TalbeVia.CommonConstants;
using TalbeVia.Common.Interfaces.Exceptions;
using System.Reflection;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public class DeleteDocumentFolderRequest : WriteRequest
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly long _folderID;
		private IServerEntity _entity;

		/// <summary>
		/// The base receives the fixed operation type DELDOCFOLDER together with the folder id.
		/// </summary>
		public DeleteDocumentFolderRequest(IObjectContainer container, IUserData user, string operationTypeName, long folderID)
			: base(container, user, "DELDOCFOLDER", folderID)
		{
			_folderID = folderID;
		}

		public override void Execute()
		{
			const string entityName = "DOCUMENTPROJECTFOLDER";
			// _entity is set only here, and DeleteFolder and GetSubFolders read it, so those two
			// methods depend on Execute having run this line first.
			_entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);

			if (!CheckDeleteFolderRight(_folderID))
			{
				throw new AccessDeniedException(log, "Недостаточно прав на удаление {0} ({1})", _entity.Name,
												_folderID);
			}

			ILockServiceClient lockMng = Container.DataManager.LockService;
			using (lockMng.LockIfFirst(_folderID))
			{
				// isLocked is handed to ObjectUnlock so the unlock step knows whether this call
				// actually took the object lock.
				bool isLocked = ObjectLock(Container.DataManager, _folderID, _entity, User);
				try
				{
					bool folderDeleted = DeleteFolderCascade(_folderID);
					if (!folderDeleted)
					{
						throw new OperationDeniedException(log,
														   "Ошибка удаления: папка содержит объекты, которые невозможно удалить ({0})",
														   _folderID);
					}
				}
				finally
				{
					ObjectUnlock(Container.DataManager, isLocked, _folderID, User);
				}
			}
		}

		/// <summary>
		/// Removes the folder's DOCUMENTPROJECTFOLDER row and then the OBJECT row with the same
		/// key. Both deletes use trusted hints and belong to one transaction, which is completed at
		/// the end.
		/// </summary>
		private void DeleteFolder(decimal folderID)
		{
			using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
			{
				var deleteQuery = new DeleteQuery(_entity, null);
				deleteQuery.AddAttribute(_entity.SingleModelKey, folderID);
				deleteQuery.Hints.Trusted();
				SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, User);

				IServerEntity objectEntity = RepositoryManager.GetEntity(Container.DataManager, "OBJECT");
				deleteQuery = new DeleteQuery(objectEntity, null);
				deleteQuery.AddAttribute(objectEntity.SingleModelKey, folderID);
				deleteQuery.Hints.Trusted();
				SimpleDataLoader.DeleteData(Container.DataManager, deleteQuery, User);

				transaction.Complete();
			}
		}

		/// <summary>
		/// Returns false as soon as any folder in the subtree is refused. Example: folder 1 has
		/// subfolders 2 and 3. If 2 passes, DeleteFolder has already run for 2 when 3 is refused,
		/// and then false propagates up and 1 is left in place.
		/// </summary>
		private bool DeleteFolderCascade(long folderID)
		{
			IEnumerable<long> subfolders = GetSubFolders(folderID);
			foreach (var subfolder in subfolders)
			{
				if (!DeleteFolderCascade(subfolder))
				{
					return false;
				}
			}
			// The shortcut right is demanded only when the folder holds shortcuts. The folder
			// right is always demanded.
			bool shortcutInFolderExists = CheckShortcut(folderID);
			if (!CheckDeleteFolderRight(folderID) ||
				(shortcutInFolderExists && !CheckDeleteShortcutRight(folderID)))
			{
				return false;
			}
			DeleteFolder(folderID);
			return true;
		}

		private bool CheckDeleteFolderRight(long folderID)
		{
			return Container.DataManager.CheckFileRight(OperTypeName, User.SessionID, (decimal)folderID, null);
		}

		private bool CheckDeleteShortcutRight(long folderID)
		{
			return Container.DataManager.CheckFileRight("REMOVEDOCFROMDOCFOLDER", User.SessionID, (decimal)folderID, null);
		}

		/// <summary>
		/// Reads DOCUMENTSHORTCUT rows whose ContainerID equals the folder, under the server
		/// account rather than User. It returns true when rows exist and also when the table is
		/// null, so a missing result counts as shortcuts being present.
		/// </summary>
		private bool CheckShortcut(long folderID)
		{
			IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
			IServerEntity entity = repository.GetEntity("DOCUMENTSHORTCUT");
			var query = new ReadQuery(entity, null);
			query.AddAttribute("DocID");
			IAttribute attrParentID = RepositoryManager.GetAttribute(Container.DataManager, "DOCUMENTSHORTCUT", "ContainerID");
			IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, attrParentID, folderID, true, true);
			query.AddConstraint(constraint);
			DataTable result = null;
			try
			{
				result = SimpleDataLoader.GetData(Container.DataManager, query, UserData.ServerAccount).DataTable;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Возникли ошибки при определении ярлыков в папке {0}", folderID);
				// The folder id is logged and the original exception is rethrown unchanged.
				throw;
			}
			return result == null || result.Rows.Count > 0;
		}

		private IEnumerable<long> GetSubFolders(long folderID)
		{
			IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
			var query = new ReadQuery(_entity, null);
			query.AddAttribute("ID");
			IAttribute attrParentID = RepositoryManager.GetAttribute(Container.DataManager, "DOCUMENTPROJECTFOLDER", "ParentID");
			IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, attrParentID, folderID, true, true);
			query.AddConstraint(constraint);
			DataTable result = null;
			try
			{
				result = SimpleDataLoader.GetData(Container.DataManager, query, UserData.ServerAccount).DataTable;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Возникли ошибки при определении подпапок для папки {0}", folderID);
				throw;
			}
			// A null table yields no subfolders. Otherwise each ID is converted with
			// ConvertTo<long>, and the Select runs lazily while DeleteFolderCascade loops over it.
			return result == null
					   ? Enumerable.Empty<long>()
					   : result.AsEnumerable().Select(row => CommonUtils.ConvertTo<long>(row["ID"]));
		}
	}
}
