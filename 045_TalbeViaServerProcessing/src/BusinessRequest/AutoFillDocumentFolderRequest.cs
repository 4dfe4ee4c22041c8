/*
 * Brings one document folder's contents up to date according to how that folder is configured.
 * Execute first reads the folder's DOCUMENTPROJECTFOLDER row, which also stores the filter ID or
 * procedure name in instance fields. It then runs one of two branches. The filter branch compares
 * the documents the filter returns with the folder's existing DOCUMENTSHORTCUT rows, then deletes
 * and creates shortcuts in one transaction. The procedure branch passes the folder ID to a named
 * database function. Folders of type None are left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using System.Reflection;
using FilterConstraint = TalbeVia.Server.Repository.Constraints.FilterConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	public class AutoFillDocumentFolderRequest : WriteRequest
	{
		/// <summary>
		/// The numeric values match the integers stored in the folder's FilterType column, so the
		/// column can be cast straight to this enum.
		/// </summary>
		private enum AutoFillFolderType
		{
			None = 0,
			Filter = 1,
			StoredProcedure = 2
		}

		private readonly long _folderID;
		/// <summary>
		/// These two fields are not readonly because GetAutoFillFolderType fills them during
		/// Execute. Only the one matching the folder type is set.
		/// </summary>
		private long _filterID;
		private string _storedProcedureName;

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public AutoFillDocumentFolderRequest(IObjectContainer container, IUserData user, long folderID)
			: base(container, user)
		{
			_folderID = folderID;
		}

		public override void Execute()
		{
			log.DebugFormat("Execute, вход, _folderID={0}", _folderID);

			// This call must run before either branch, since it sets _filterID or
			// _storedProcedureName, which those branches read.
			var folderType = GetAutoFillFolderType(_folderID);
			log.DebugFormat("Execute, получен тип фильтра, filterType={0}", folderType);

			switch (folderType)
			{
			case AutoFillFolderType.Filter:
				ProcessFiterAutoFill();
				break;
			case AutoFillFolderType.StoredProcedure:
				ProcessStoredProcedureAutoFill();
				break;
			case AutoFillFolderType.None:
				break;
			// The cast in GetAutoFillFolderType accepts any integer from the column, so a stored
			// value such as 5 reaches this branch and throws.
			default:
				throw new ArgumentOutOfRangeException();
			}

			log.DebugFormat("Execute, выход, _folderID={0}", _folderID);
		}

		private void ProcessFiterAutoFill()
		{
			var docEntity = Container.DataManager.RepositoryManager.GetEntity("DOCUMENT");
			var idAttribute = docEntity.GetAttribute("ID");

			// Limits the DOCUMENT read to the IDs matched by the filter, so filterData holds the
			// filter's result set as a single ID column.
			var fc = new FilterConstraint(idAttribute, _filterID, true);

			var filter = Container.DataManager.FilterManager.FindFilter(_filterID, true);
			if (filter == null)
			{
				log.WarnFormat("ProcessFiterAutoFill, не найден фильтр {0}", _filterID);
				return;
			}

			// A parametrized filter is not applied, and the folder is left as it is.
			if (filter.IsParametrized)
			{
				log.InfoFormat("ProcessFiterAutoFill, фильтр {0} является параметризованным", _filterID);
				return;
			}

			var attrEntries = new IAttributeEntry<IServerAttribute>[]
			{
				new AttributeEntry<IServerAttribute>(idAttribute)
			};
			var readQuery = new ReadQuery(docEntity, attrEntries, fc);
			var filterData = SimpleDataLoader.GetData(Container.DataManager, readQuery);

			var shortcutEntity = Container.DataManager.RepositoryManager.GetEntity("DOCUMENTSHORTCUT");
			var folderIdAttribute = shortcutEntity.GetAttribute("ContainerID");
			var docidAttribute = shortcutEntity.GetAttribute("DocID");

			var actualAttrEntries = new IAttributeEntry<IServerAttribute>[]
			{
				new AttributeEntry<IServerAttribute>(docidAttribute)
			};
			// Reads the DocID of every shortcut already in this folder, giving the folder's
			// current contents to compare against.
			var constraint = new AttributeConstraint(ConstraintOperations.Equal, folderIdAttribute, _folderID);

			var actualReadQuery = new ReadQuery(shortcutEntity, actualAttrEntries, constraint);
			var actualData = SimpleDataLoader.GetData(Container.DataManager, actualReadQuery);

			ICollection<long> toAdd, toDelete;
			ComputeDocumentDifference(actualData.DataTable, filterData.DataTable, out toAdd, out toDelete);
			log.DebugFormat("ComputeDocumentDifference, в папке {0} {1} ярлыков, фильтр вернул {2} ярлыков, удалить {3} ярлыков, добавить {4}", _folderID,
				actualData.DataTable.Rows.Count, filterData.DataTable.Rows.Count, toDelete.Count, toAdd.Count);

			using (var transaction = Container.DataManager.CreateTransaction())
			{
				try
				{
					// Deletes only shortcuts in this folder whose DocID is in toDelete. Shortcuts
					// to the same documents in other folders are untouched.
					var delQ = new DeleteQuery(shortcutEntity,
						new GroupConstraint(
							ConstraintGroups.And,
							new AttributeConstraint(
								ConstraintOperations.Equal,
								folderIdAttribute,
								_folderID),
							new AttributeConstraint(
								ConstraintOperations.Contains,
								docidAttribute,
								toDelete)));

					SimpleDataLoader.DeleteData(Container.DataManager,
						delQ,
						transaction,
						User);

					// Inserts one shortcut row per document in toAdd, inside the same transaction
					// as the delete.
					foreach (long docid in toAdd)
					{
						var wqAdd = new WriteQuery(shortcutEntity, null);
						wqAdd.AddAttribute(folderIdAttribute, _folderID);
						wqAdd.AddAttribute(docidAttribute, docid);
						SimpleDataLoader.CreateData(Container.DataManager, wqAdd, transaction);
					}

					// Complete is reached only when the delete and every insert succeed. Any
					// exception skips it and is logged, then rethrown as a ServerException.
					transaction.Complete();
				}
				catch (Exception ex)
				{
					log.Error(String.Format(
							"ProcessStoredProcedureAutoFill: Возникла ошибка при авозаполнении папки {0} с использованием фильтра {1}",
							_folderID, _filterID),
						ex);

					throw new ServerException(
						"Возникли ошибки при выполнении автозаполнения папки, запрос AutoFillDocumentFolderRequest", ex,
						log);
				}
			}
		}

		/// <summary>
		/// toAdd = filter - folder
		/// toDelete = folder - filter
		/// </summary>
		public static void ComputeDocumentDifference(
				DataTable actual, DataTable expected, out ICollection<long> toAdd, out ICollection<long> toDelete)
		{
			var converted = new List<long>();
			var current = new List<long>();
			toAdd = new List<long>();
			toDelete = new List<long>();
			foreach (DataRow row in expected.Rows)
			{
				// The filter table is keyed by the DOCUMENT column ID, while the folder table uses
				// the DOCUMENTSHORTCUT column DocID.
				converted.Add(row.AsLong("ID"));
			}

			foreach (DataRow row in actual.Rows)
			{
				current.Add(row.AsLong("DocID"));
			}

			toAdd = converted.Except(current).ToList();
			toDelete = current.Except(converted).ToList();
		}

		private void ProcessStoredProcedureAutoFill()
		{
			try
			{
				// The named function receives only the folder ID. Filling the folder is left
				// entirely to that database function.
				Container.DataManager.SqlRunFunction(_storedProcedureName, _folderID);
			}
			catch (Exception ex)
			{
				log.Error(String.Format(
							"ProcessStoredProcedureAutoFill: Возникла ошибка при выполнении хранимой процедуры {1} для папки {0}", _folderID, _storedProcedureName),
							ex);

				throw new ServerException(
						log, ex, "Возникли ошибки при выполнении автозаполнения папки, запрос AutoFillDocumentFolderRequest");
			}
		}

		/// <summary>
		/// Returns the folder's auto-fill type and, as a side effect, stores the filter ID or
		/// procedure name that the chosen branch needs.
		/// </summary>
		private AutoFillFolderType GetAutoFillFolderType(long folderID)
		{
			var docsFolderEntity = Container.DataManager.RepositoryManager.GetEntity("DOCUMENTPROJECTFOLDER");
			var idAttribute = docsFolderEntity.GetAttribute("ID");
			var filterTypeAttribute = docsFolderEntity.GetAttribute("FilterType");
			var filterIdAttribute = docsFolderEntity.GetAttribute("FilterID");
			var procNameAttribute = docsFolderEntity.GetAttribute("ProcName");
			var fc = new AttributeConstraint(ConstraintOperations.Equal, idAttribute, folderID);

			var attrEntries = new IAttributeEntry<IServerAttribute>[]
			{
					new AttributeEntry<IServerAttribute>(filterTypeAttribute),
					new AttributeEntry<IServerAttribute>(filterIdAttribute),
					new AttributeEntry<IServerAttribute>(procNameAttribute)

		};
			var readQuery = new ReadQuery(docsFolderEntity, attrEntries, fc);
			var dataContainer = SimpleDataLoader.GetData(Container.DataManager, readQuery);
			// Assumes the folder row exists. Only the first row of the result is read.
			var filterType = (AutoFillFolderType)dataContainer.DataTable.Rows[0].AsInt("FilterType");
			if (filterType == AutoFillFolderType.Filter)
			{
				_filterID = dataContainer.DataTable.Rows[0].AsLong("FilterID");
			}
			else if (filterType == AutoFillFolderType.StoredProcedure)
			{
				_storedProcedureName = dataContainer.DataTable.Rows[0].AsString("ProcName");
			}

			log.InfoFormat("folder {0}, filter {1}, proc {2}", folderID, _filterID, _storedProcedureName);
			return filterType;
		}
	}
}
