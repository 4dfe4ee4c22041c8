/*
 * Consolidated journal of archived documents, with ARCHIVEDOCUMENTS as its content list and
 * ArchiveDocument as its type. When it fills the node sent to the server for loading, it adds the
 * FILTER attribute value and a FILTER reference node loaded with all attributes. The virtual
 * CreateFilterRelation, FillFilterRelation and GetFilterLoadMode let subclasses change how the
 * filter is sent. An empty load mode from GetFilterLoadMode leaves the reference out.
 */
using System.Data;
using TalbeVia.BusinessObjects.Base.XmlSerialization;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using log4net;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.CommonTypes;
using Talbevia.Client.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Сводный журнал архивных документов.</summary>
	[EntityName("ARCHIVECONSOLIDATEDJOURNAL")]
	[PublicInterface(typeof(IJournal))]
	public class ArchiveConsolidatedJournal : AbstractJournal
	{
		/// <summary>Конструктор.</summary>
		public ArchiveConsolidatedJournal(DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор, принимающий строку данных");
		}

		/// <summary>Конструктор.</summary>
		public ArchiveConsolidatedJournal(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор, принимающий идентификатор");
		}

		/// <summary>Возвращает имя списка-содержимого.</summary>
		protected override string ListName
		{
			get { return "ARCHIVEDOCUMENTS"; }
		}

		
		/// <summary>Тип журнала.</summary>
		public override DocumentType DocumentType
		{
			get { return DocumentType.ArchiveDocument; }
		}

		/// <summary>Заполняет узел объекта передаваемый на сервер для загрузки.</summary>
		protected override void FillReadObjectNode(IObjectBuilder objectNode, string loadMode)
		{
			// The base part of the node is filled first; the filter value and reference are then
			// added to it.
			base.FillReadObjectNode(objectNode, loadMode);
            objectNode["FILTER"] = Attributes.GetGuid("FILTER");
			
			// In this class GetFilterLoadMode ignores loadMode and returns "AllAttributes", so the
			// filter reference is always created unless an override returns null or empty.
			string filterLoadMode = GetFilterLoadMode(loadMode);
			if (!string.IsNullOrEmpty(filterLoadMode))
			{
				IObjectBuilder filterRelation = CreateFilterRelation(objectNode);
				FillFilterRelation(filterRelation, filterLoadMode);
			}
		}

		
		/// <summary>Создает узел для передачи фильтра.</summary>
		protected virtual IObjectBuilder CreateFilterRelation(IObjectBuilder objectSource)
		{
			log.Debug("Метод CreateFilterRelation");
			// Adds a child reference named FILTER under the object node and returns it for
			// FillFilterRelation to fill.
			return objectSource.CreateReference("FILTER");
		}
		
		/// <summary>Заполняет узел для передачи фильтра.</summary>
		protected virtual void FillFilterRelation(IObjectBuilder filterNode, string loadMode)
		{
			log.Debug("Метод FillFilterRelation, вход");
			filterNode.TableName = "FILTER";
			filterNode.LoadMode = loadMode;
			log.Debug("Метод FillFilterRelation, выход");
		}

		/// <summary>Возвращает режим загрузки фильтра.</summary>
		protected virtual string GetFilterLoadMode(string loadMode)
		{
			log.Debug("Метод GetFilterLoadMode");
			return "AllAttributes";
		}

		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
