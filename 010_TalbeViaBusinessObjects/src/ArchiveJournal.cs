/*
 * Journal of archive documents that shares the ARCHIVEDOCUMENTS content list and ArchiveDocument
 * type with the consolidated journal. It adds the FullPathRecreate option to every list request it
 * adjusts. It also resolves the repository entity for a given card type and looks up the JOURNAL
 * business object that has the same ID. The entity name is built from a fixed prefix and the card
 * type number.
 */
using System.Data;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Base.XmlSerialization;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using Talbevia.Client.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;


namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Журнал архивной документации.
	/// </summary>
	[PublicInterface(typeof(IJournal))]
	[EntityName("ARCHIVEJOURNAL")]
	public class ArchiveJournal : AbstractJournal, IMultiKeyObject, IAsyncLoadable, INewArchitecture
	{
		#region конструкторы

		/// <summary>
		/// Конструктор.
		/// </summary>
		public ArchiveJournal(DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор, принимающий строку данных");
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		public ArchiveJournal(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор, принимающий идентификатор");
		}
		#endregion

		/// <summary>
		/// Имя списка-содержимого.
		/// </summary>
		protected override string ListName
		{
			get { return "ARCHIVEDOCUMENTS"; }
		}

		/// <summary>
		/// Тип журнала.
		/// </summary>
		public override DocumentType DocumentType
		{
			get { return DocumentType.ArchiveDocument; }
		}

		#region расширение запросов

		/// <summary>
		/// Заполняет опции запроса для получения списка объектов.
		/// Установка опций ClientLoadOption->FULLEXPATH для формирования записей полного пути из цепочки структуры.
		/// </summary>
		/// <param name="requestBuilder">Классконструктор запроса.</param>
		protected override void AdjustRequestOptions(IRequestBuilder requestBuilder)
		{
			// The bitwise OR keeps any options already set and only adds FullPathRecreate.
			requestBuilder.Options |= RequestOptions.FullPathRecreate;
		}
		#endregion

		
		/// <summary>
		/// The entity name is the prefix, an underscore and the card type; for example, cardType 3
		/// gives REGISTEREDARCHIVEDOCUMENT_3.
		/// </summary>
		public static IEntity GetDocumentEntity(IModifiableList parentList, int cardType)
		{
			string entityName = "REGISTEREDARCHIVEDOCUMENT";
			return SessionContext.CurrentContext.RepositoryManager.GetEntity(entityName + "_" + cardType);
		}

		/// <summary>
		/// Asks ObjectManager for the JOURNAL object with this journal's ID and returns null if the
		/// result is not a Journal. The cast throws InvalidCastException if Instance is not an
		/// ObjectManager.
		/// </summary>
		public Journal GetRegistrationJournal()
		{
			ObjectManager manager = (ObjectManager)ObjectManager.Instance;
			return manager.GetBusinessObject(ID, "JOURNAL") as Journal; ;
		}

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}   
}
