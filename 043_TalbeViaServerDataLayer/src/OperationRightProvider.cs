/*
 * Answers whether an operation type is enabled by reading the OPERTYPERIGHT entity through the
 * data manager's cache. Init must run first: it stores the manager and registers LoadOperType as
 * the cache loader for that key. GetOperationRightEnabled asks the cache, which calls the loader
 * on a miss, and Invalidate drops one entry so the next lookup reloads it.
 */
using System.Collections.Generic;
using System.Data;
using log4net;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
	public sealed class OperationRightProvider : IOperationRightProvider, IInitializableDataService
	{
		private IDataManagerEx _dataManager;

		public void Init(IDataManagerEx dataManager)
		{
			_dataManager = dataManager;

			_dataManager.Cache.RegisterCacheService<OperTypeInfo, string>(LoadOperType, true, "OPERTYPERIGHT");
		}

		/// <summary>
		/// Queries rows whose OperTypeName equals the argument, reading the keys and Enabled, and
		/// uses only the first row; no row yields a null value. The second part of the pair is true
		/// on both paths.
		/// </summary>
		private KeyValuePair<OperTypeInfo, bool> LoadOperType(string operTypeName)
		{
			var entity = _dataManager.RepositoryManager.CurrentRepository.GetEntity("OPERTYPERIGHT");
			var nameAttribute = entity.GetAttribute("OperTypeName");

			var query = new ReadQuery(entity, Server.Repository.Constraints.AttributeConstraint.Equal(nameAttribute, operTypeName));

			query.AddAttribute(entity.SingleModelKey);
			query.AddAttribute(entity.SingleDatabaseKey);
			query.AddAttribute("Enabled");

			var data = SimpleDataLoader.GetData(_dataManager, query).DataTable;

			if (data == null || data.Rows.Count == 0)
			{
				return new KeyValuePair<OperTypeInfo, bool>(null, true);
			}

			var row = data.Rows[0];

			return new KeyValuePair<OperTypeInfo, bool>(
				new OperTypeInfo
				{
					Name = operTypeName,
					IsEnabled = row.AsString("Enabled") == "+"
				},
				true);
		}

		public bool GetOperationRightEnabled(string operTypeName)
		{
			OperTypeInfo operation;
			_dataManager.Cache.GetItem<OperTypeInfo, string>(operTypeName, out operation);

			// A null entry, as produced when no row matched, is reported as an error naming the
			// operation type.
			if (operation == null)
			{
				throw new ProcessingException(log, "Невозможно определить действие операции - операция не найдена. OperTypeName='{0}'", operTypeName);
			}

			return operation.IsEnabled;
		}

		public void Invalidate(string operTypeName)
		{
			_dataManager.Cache.RemoveItem<OperTypeInfo, string>(operTypeName);
		}

		/// <summary>
		/// Cached result for one operation type; only IsEnabled is read back.
		/// </summary>
		private class OperTypeInfo
		{
			public string Name
			{
				get;
				set;
			}
			public bool IsEnabled
			{
				get;
				set;
			}
		}

		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	}
}
