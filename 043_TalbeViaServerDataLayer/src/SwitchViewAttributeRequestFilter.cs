/*
 * Rewrites a read query so that switch view attributes are not sent to the database and are
 * instead computed row by row as results are written. Wrap removes every switch from the query's
 * view attributes and adds each handled switch's first dependency when the query lacks it. It
 * wraps the receiver only if at least one switch was handled. The wrapper forwards all receiver
 * calls and registers itself as a row callback on the first GetDataWriter. The writer then drives
 * OnCreatingHeader, OnHeaderCompleted and OnRow in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.DataLayer
{
	// Фильтр глотает SwitchViewAttribute и добавляет атрибуты, от которых он зависит
	// При этом гарантируется, что зависимые атрибуты ушли в СУБД, поэтому SwitchViewAttribute может работать в постпроцессоре
	internal sealed class SwitchViewAttributeRequestFilter : IServerDataReceiver, IDataWriterCallback
	{
		private readonly DataRequest _request;
		private readonly IServerDataReceiver _dataReceiver;

		/// <summary>
		/// Guards against registering the callback twice when GetDataWriter is called more than
		/// once for the same request.
		/// </summary>
		private bool _callbackRegistered;
		private string _dataTableName;

		private List<IServerAttribute> _addedAttr;
		private List<IViewSwitchAttribute> _switches;
		/// <summary>
		/// Built in OnHeaderCompleted and read by OnRow, so rows cannot be handled before the
		/// header has been completed.
		/// </summary>
		private List<SwitchAttributeEntry> _switchTableIndexes;

		public SwitchViewAttributeRequestFilter(
			DataRequest request,
			IServerDataReceiver dataReceiver,
			List<IViewSwitchAttribute> switches,
			List<IServerAttribute> added)
		{
			_request = request;
			_dataReceiver = dataReceiver;
			_dataTableName = request.DataTableName;
			_switches = switches;
			_addedAttr = added;
		}

		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Returns the original receiver untouched when no switch was handled; otherwise it changes
		/// request.Query in place before returning the wrapper.
		/// </summary>
		internal static IServerDataReceiver Wrap(DataRequest request, IServerDataReceiver receiver)
		{
			var       query    = (IReadQuery)request.Query;
			var       entity   = query.Entity;
			var       added    = new List<IServerAttribute>(); // атрибуты, от которых зависят свитчи
			var       switches = new List<IViewSwitchAttribute>(); // SwitchViewAttribute для которых нужно перехватить обратный вызов
			var       svRemove = new List<IAttributeEntry<IServerViewAttribute>>(); // SwitchViewAttribute которые нужно проглотить

			bool changed = false;
			foreach (var entry in query.ViewAttributes)
			{
				// Проверим здесь, что это SwitchView атрибут
				var switchView = entry.Attribute as IViewSwitchAttribute;
				if (switchView != null)
				{
					// The switch is queued for removal before its dependency is checked, so a
					// switch skipped below is still removed whenever another switch in the same
					// query is handled.
					svRemove.Add(entry);

					// Only the first dependency is used; if it is missing or is not an
					// IServerAttribute, the switch is logged and skipped.
					var depAttr = switchView.DependOnAttributes.FirstOrDefault() as IServerAttribute;
					if (depAttr == null)
					{
						log.WarnFormat("Неожиданный зависимый атрибут, пропускаем SWITCH: switch={0}, dependent={1}, entity={2}",
							switchView.Name, switchView.DependOnAttributes.Take(1).OfType<IMember>().Select(x => x.Name).FirstOrDefault(), entity.Name);
						continue;
					}

					log.DebugFormat("Добавляем зависимый атрибут: switch={0}, dependent={1}, entity={2}",
						switchView.Name, depAttr.Name, entity.Name);

					// Помечаем свитч атрибут в очереди на склейку
					switches.Add(switchView);
					changed = true;

					// Добавляем зависимый атрибут (если ранее неявно не был добавлен)
					if(query.Attributes.All(x => x.Attribute != depAttr))
					{
						// Example: a switch S that depends on D, in a query that lacks D, adds D
						// here. If D is already among the query attributes, nothing is added and D
						// is not marked temporary later.
						added.Add(depAttr);
					}
				}
			}

			if (!changed)
			{
				return receiver;
			}

			// Удаление того, что будем склеивать в постпроцессоре
			foreach(var e in svRemove)
			{
				query.RemoveViewAttribute(e.Attribute);
			}

			// Добавление зависимостей SWITCH - атрибутов
			foreach(var e in added)
			{
				query.AddAttribute(e);
			}

			// The switches and added lists go to the wrapper so that the header callbacks can
			// create and mark the matching columns.
			return new SwitchViewAttributeRequestFilter(request, receiver, switches, added);
		}


		#region IServerDataReceiver Members

		public void Canceled(long requestID)
		{
			_dataReceiver.Canceled(requestID);
		}

		public void Completed(long requestID)
		{
			_dataReceiver.Completed(requestID);
		}

		public void RequestAccepted(Guid requestGuid, long requestID)
		{
			_dataReceiver.RequestAccepted(requestGuid, requestID);
		}

		public int TakeCount(long requestID, string dataSetName, string tableName, int count)
		{
			return _dataReceiver.TakeCount(requestID, dataSetName, tableName, count);
		}

		public IDataWriter GetDataWriter(long requestID)
		{
			var writer = _dataReceiver.GetDataWriter(requestID); // Один раз для http провайдера
			if (!_callbackRegistered)
			{
				writer.RegisterCallback(_dataTableName, true, this);
				_callbackRegistered = true;
			}
			return writer;
		}

		public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
		{
			_dataReceiver.TakeDataLight(requestID, data);
		}

		#endregion

		#region IDataWriterCallback Members

		public bool IsRowWriter { get { return true; } }

		/// <summary>
		/// Adds a column for each switch name missing from the table, typed from the switch's own
		/// type, and marks each dependency this filter added with SetTempColumn.
		/// </summary>
		public void OnCreatingHeader(IDataTableWriter table)
		{
			// Можно создать таблицу заранее
			foreach (var sw in _switches)
			{
				var name = ((IMember)sw).Name;
				if (!table.ContainsColumn(name))
				{
					var uiType = DataTypesConverter.ToType(sw.Type);
					table.AddColumn(name, uiType);
				}
			}

			// Колонки, необходимые для свитч - атрибутов
			foreach (var a in _addedAttr)
			{
				var name = ((IMember)a).Name;
				table.SetTempColumn(name);
			}
		}

		/// <summary>
		/// Column indexes are looked up once per header rather than once per row. First matches the
		/// dependency Wrap checked for every switch kept in the list.
		/// </summary>
		public void OnHeaderCompleted(IDataTableWriter table)
		{
			_switchTableIndexes = new List<SwitchAttributeEntry>();
			foreach (var sw in _switches)
			{
				var dependAttr = sw.DependOnAttributes.First();
				int daId = table.GetColumnIndex(((IMember)dependAttr).Name);
				int swid = table.GetColumnIndex(((IMember)sw).Name);
				_switchTableIndexes.Add(new SwitchAttributeEntry
				{
					SwitchAttr = sw,
					SwitchColumnIdx = swid,
					DependentAttrColumnIdx = daId,
					DepedentAttrType = DataTypesConverter.ToType(dependAttr.Type)
				});
			}
		}

		public bool OnRow(IDataTableWriter table, IList values)
		{
			// Заменяем значения атрибута по значениям зависимого атрибута
			
			foreach (var e in _switchTableIndexes)
			{
				// The raw dependency cell is converted to the dependency's type before Translate,
				// and the result overwrites the switch cell in the same values list.
				var value = values[e.DependentAttrColumnIdx].ConvertTo(e.DepedentAttrType);
				values[e.SwitchColumnIdx] = e.SwitchAttr.Translate(value, false);
			}
			return true;
		}

		public FlushResult OnFlushChunk(IDataTableWriter table)
		{
			return FlushResult.OK;
		}

		public FlushResult OnFlush(IDataTableWriter table)
		{
			return FlushResult.OK;
		}

		#endregion

		#region class SwitchAttributeEntry
		private class SwitchAttributeEntry
		{
			public IViewSwitchAttribute SwitchAttr { get; set; }

			public int SwitchColumnIdx { get; set; }

			public int DependentAttrColumnIdx { get; set; }

			public Type DepedentAttrType { get; set; }
		}
		#endregion class SwitchAttributeEntry
	}
}
