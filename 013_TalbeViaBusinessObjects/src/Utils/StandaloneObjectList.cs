using System;
using System.Data;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Services;
using TalbeVia.Common.Interfaces.Data.Entities;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Список, построенный по спискам и сущностям, которые не связаны в отношениях IModifiableList <--> IChild
	/// предназначены для использования в случаях, когда раньше использовались связки IModifiableList + IChild
	/// и нужно разрываеть эту связь.
	/// Реализация не поддерживает связь со старой архитектурой.
	/// </summary>
	public class StandaloneObjectList: ModifiableObjectList, INewArchitecture
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly DataTable _content;

		/// <summary>
		/// child must not be null: its Name names both the list and the table, and its Entity gives
		/// the entity name and the table columns.
		/// </summary>
		public StandaloneObjectList(IChild child, IObjectListSupplier supplier, string loadMode)
			: base(supplier, child.Name, loadMode, child.Entity.Name, supplier.Context.RepositoryManager)
		{
			log.Debug("ctor");
			// Built once with a primary key in list-item mode; _Content returns this same table
			// for the object's lifetime.
			_content = DataSetUtils.BuildTable(child.Name, child.Entity,
				BuildDataTableOptions.DefinePrimaryKey | BuildDataTableOptions.ListItemMode);
		}

		/// <summary>
		/// Таблица данных, в которую загружается список
		/// </summary>
		protected override DataTable _Content
		{
			get { return _content; }
		}

		/// <summary>
		/// Выполняет загрузку списка
		/// </summary>
		/// <param name="beginLoadMode"> Режим открытия списка</param>
		public override IAsyncResultEx BeginLoad(string beginLoadMode)
		{
			// Both overloads always throw, so this list can only be filled through the newer
			// loading path.
			throw LoadFailed();

		}
		/// <summary>
		/// Выполняет загрузку списка
		/// </summary>
		/// <param name="beginLoadMode"> Режим открытия списка</param>
		/// <param name="constraint"> Дополнительные условия на элементы списка</param>
		public override IAsyncResultEx BeginLoad(string beginLoadMode, IConstraint constraint)
		{
			throw LoadFailed();
		}

		/// <summary>
		/// Logs the error and returns the exception so that each BeginLoad throws it itself.
		/// </summary>
		private NotSupportedException LoadFailed()
		{
			var message = "Автономный список " + Name + " не поддерживает загрузку по старой архитектуре";
			log.Error(message);
			return new NotSupportedException(message);
		}
	}
}
