/*
 * Rewrites the client repository's card metadata in one fixed pass through Patch. It first issues
 * 75 RemoveEntity calls on the FlexCards module. Then, for a set of document entities, it replaces
 * old uppercase references and suffix-0 attributes with ID-named references, each paired with a
 * linked attribute that shows a field of the referenced entity. It also creates link entities
 * (GRK_Medias, GRK_Modules, GRK_Partners, GRK_Contacts, GRK_ORGPARTNERUSERS) and the
 * GRK_CONTRACTSTAGE and GRK_COMMENT entities, and wires many-to-many and one-to-many children to
 * them. The steps are ordered so that each child link is declared after its target entity and key
 * column exist; the module is then handed back to the repository and UpdateData runs.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.MetaData.CardConverter.BusinessLogic;
using TalbeVia.Repository;
using TalbeVia.Server.Repository;
using RepositoryClass = TalbeVia.Server.Repository.RepositoryClass;
using RepositoryModule = TalbeVia.Server.Repository.RepositoryModule;
using ReferenceAttribute = TalbeVia.Server.Repository.ReferenceAttribute;
using Entity = TalbeVia.Server.Repository.Entity;
using LinkedAttribute = TalbeVia.Server.Repository.LinkedAttribute;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Extensions.GARRETRA
{
	/// <summary>
	/// Patcher for client repository.
	/// </summary>
	public class RepositoryPatcher : IRepositoryPatcher
	{
		/// <summary>
		/// Visible index of an attribute.
		/// </summary>
		private const string VisibleIndex = "-1";

		/// <summary>
		/// Field width in db (not used in repository).
		/// </summary>
		private const string ValueLength = "0";

		/// <summary>
		/// Key number in entries group.
		/// </summary>
		private const int KeyNumber = 0;

		/// <summary>
		/// AutoSearchIndex.
		/// Attribute doesn't take part in autosearch.
		/// </summary>
		private const string AutoSearchIndex = "-1";

		/// <summary>
		/// CommonFields.
		/// </summary>
		private const string CommonFields = "DOCUMENT_325";

		/// <summary>
		/// Заявка.
		/// </summary>
		private const string Demand = "DOCUMENT_330";

		/// <summary>
		/// Дефект.
		/// </summary>
		private const string Defect = "DOCUMENT_331";

		/// <summary>
		/// План исправления.
		/// </summary>
		private const string Revision = "DOCUMENT_332";

		/// <summary>
		/// Извещение.
		/// </summary>
		private const string Advice = "DOCUMENT_333";

		/// <summary>
		/// Отправка.
		/// </summary>
		private const string Sending = "DOCUMENT_334";

		/// <summary>
		/// Договор.
		/// </summary>
		private const string Contract = "DOCUMENT_335";

		/// <summary>
		/// Состав поставки.
		/// </summary>
		private const string Config = "DOCUMENT_336";

		/// <summary>
		/// Контактное лицо.
		/// </summary>
		private const string Contact = "DOCUMENT_337";

		/// <summary>
		/// Запрос ЦДУ.
		/// </summary>
		private const string RequestDRASAFEN = "DOCUMENT_339";

		/// <summary>
		/// Накладная.
		/// </summary>
		private const string Draft = "DOCUMENT_348";

		/// <summary>
		/// DocumentsID.
		/// </summary>
		private const string Document = "DOCUMENT";

		/// <summary>
		/// Patch for repository.
		/// </summary>
		/// <param name="repository">Repository.</param>
		public void Patch(RepositoryClass repository)
		{
			// The three locals are reused block after block. Each LinkedAttribute below is built
			// from whatever reference currently holds, so a new AddReference must come right
			// before the linked attributes meant for it; moving a LinkedAttribute line past the
			// next AddReference would tie it to the wrong column.
			Entity entity;
			ReferenceAttribute reference;
			LinkedAttribute linked;
			// The module is looked up by name and cast directly. A module of another type throws
			// InvalidCastException here, while a null result only fails at the first RemoveEntity
			// call. This same flexCards object receives every AddEntity below and is handed back
			// to the repository twice.
			var flexCards = (RepositoryModule)repository.GetModule("FlexCards");
			// Comma-separated numeric suffixes with no spaces. Split keeps each token exactly, so
			// a space typed after a comma would become part of the entity name, e.g. "DOCUMENT_
			// 103", and that entity would not be matched.
			var entityIds = "101,102,103,105,107,108,112,115,116,117,118,121,122,123,124,125,126,128,129,130,142,207,208,209,211";
			// 25 suffixes times three prefixes gives 75 RemoveEntity calls in total.
			foreach (var entityId in entityIds.Split(','))
			{
				// For suffix 101 the three calls name DOCUMENT_101, DOCUMENTPROJECT_101 and
				// REGISTEREDDOCUMENT_101.
				flexCards.RemoveEntity("DOCUMENT_" + entityId);
				flexCards.RemoveEntity("DOCUMENTPROJECT_" + entityId);
				flexCards.RemoveEntity("REGISTEREDDOCUMENT_" + entityId);
			}

			// DOCUMENT_325: ОбщиеРеквизиты
			entity = CommonTools.Cast<Entity>(flexCards.GetEntity(CommonFields));

			// The old uppercase references are removed before new ones are added under ID-suffixed
			// names (RegistratorID, OrgPartnerID, ClientID) that target USER and VOC_ORGPARTNER.
			entity.RemoveReference("CLIENT");
			entity.RemoveReference("ORGPARTNER");
			entity.RemoveReference("REGISTRATOR");
			// Each reference column is paired with a linked attribute that reads the referenced
			// entity's Name field, so a registrator is held as RegistratorID and shown as
			// RegistratorName.
			reference = entity.AddReference("RegistratorID", "LinkedFields", "RegistratorID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			// In this block the linked attributes pass ValueLength ("0") in the slot where every
			// other document block passes VisibleIndex ("-1").
			linked = new LinkedAttribute(reference, "RegistratorName", "DefaultAttributes", "Name", "Регистратор", null, 0, null, null, null, "Unused", "Unused", ValueLength, AutoSearchIndex);
			entity.AddAttribute(linked);
			// OrgPartnerID and ClientID both target VOC_ORGPARTNER; they differ only in column
			// name and caption.
			reference = entity.AddReference("OrgPartnerID", "LinkedFields", "OrgPartnerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "VOC_ORGPARTNER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "OrgPartnerName", "DefaultAttributes", "Name", "Партнер", null, 0, null, null, null, "Unused", "Unused", ValueLength, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("ClientID", "LinkedFields", "ClientID", null, false, false, false, false, null, null, null, "Optional", "Optional", "VOC_ORGPARTNER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ClientName", "DefaultAttributes", "Name", "Клиент", null, 0, null, null, null, "Unused", "Unused", ValueLength, AutoSearchIndex);
			entity.AddAttribute(linked);

			// Hands the edited module back to the repository before the later lookups, which fetch
			// entities through repository.GetEntity rather than through flexCards. The same module
			// is replaced again at the end, after new entities have been added to it.
			repository.ReplaceModule(flexCards);

			// GRK_Medias: Связка "Документы <-> Носители".
			entity = flexCards.AddEntity("GRK_Medias", false, "GRK_Medias", string.Empty, null, string.Empty, string.Empty, "Связка \"Документы <-> Носители\"", string.Empty, false);
			// Every entity created with flexCards.AddEntity in this method is passed to
			// FixedError.ResetRightConstraint immediately after creation; keep that pairing when
			// adding a new entity.
			FixedError.ResetRightConstraint(entity);
			// Link-entity rows hold two references, here DocID to the generic DOCUMENT entity and
			// MediaID to MEDIA. The fourth boolean flag is true only on link-table references like
			// these and on GRK_ORGPARTNERUSERS; all other references in this method pass false.
			entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null, "Optional", "Optional", Document, AutoSearchIndex, ValueLength, KeyNumber);
			// MediaID targets MEDIA, whose DOCUMENTS child reads this table next.
			entity.AddReference("MediaID", "ListItem", "MediaID", null, false, false, false, true, null, null, null, "Optional", "Optional", "MEDIA", AutoSearchIndex, ValueLength, KeyNumber);

			// MEDIA: Носитель.
			entity = (Entity)repository.GetEntity("MEDIA");
			// A many-to-many child names the link entity and then two columns: first the column
			// that points back at the owning entity, then the one that points at the target. From
			// MEDIA the order is MediaID, DocID.
			entity.AddMany2ManyChild("DOCUMENTS", "AllAttributes", Document, string.Empty, "GRK_Medias", "MediaID", "DocID");

			// DOCUMENT_336: Состав поставки.
			entity = (Entity)repository.GetEntity(Config);
			// From the document side the same link table is read with the columns swapped, DocID
			// then MediaID, so the two declarations mirror each other over one table.
			entity.AddMany2ManyChild("Medias", "AllAttributes", "MEDIA", string.Empty, "GRK_Medias", "DocID", "MediaID");

			// GRK_Modules: Связка "Документы <-> Модули".
			entity = flexCards.AddEntity("GRK_Modules", false, "GRK_Modules", string.Empty, null, string.Empty, string.Empty, "Связка \"Документы <-> Модули\"", string.Empty, false);
			// Same creation call and ResetRightConstraint pairing as GRK_Medias, with a caption
			// naming modules.
			FixedError.ResetRightConstraint(entity);
			entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null, "Optional", "Optional", Document, AutoSearchIndex, ValueLength, KeyNumber);
			entity.AddReference("ModuleID", "ListItem", "ModuleID", null, false, false, false, true, null, null, null, "Optional", "Optional", "MODULE", AutoSearchIndex, ValueLength, KeyNumber);
			// Unlike the other link tables, each document–module row also carries an integer
			// LicenseCount in the ListItem group, so a license count is attached to one pairing of
			// a document and a module.
			entity.AddAttribute("LicenseCount", DataTypes.Integer, "ListItem", "LicenseCount", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Количество лицензий", string.Empty, 0, string.Empty, AutoSearchIndex, ValueLength, 0, DataTypes.Unknown, AutoSearchIndex);

			// MODULE: Модуль.
			entity = (Entity)repository.GetEntity("MODULE");
			// MODULE sees linked documents through the generic DOCUMENT entity, while only Defect,
			// Revision and Config receive the reverse Modules child below.
			entity.AddMany2ManyChild("DOCUMENTS", "AllAttributes", Document, string.Empty, "GRK_Modules", "ModuleID", "DocID");

			// DOCUMENT_331: Дефект.
			entity = (Entity)repository.GetEntity(Defect);
			// Defect and Revision read GRK_Modules with DocID first, mirroring MODULE's
			// ModuleID-first order.
			entity.AddMany2ManyChild("Modules", "AllAttributes", "MODULE", string.Empty, "GRK_Modules", "DocID", "ModuleID");

			// DOCUMENT_332: План исправления.
			entity = (Entity)repository.GetEntity(Revision);
			entity.AddMany2ManyChild("Modules", "AllAttributes", "MODULE", string.Empty, "GRK_Modules", "DocID", "ModuleID");

			// DOCUMENT_336: Состав поставки.
			entity = (Entity)repository.GetEntity(Config);
			// Config already received a Medias child above; this adds a second many-to-many child
			// over a different link table.
			entity.AddMany2ManyChild("Modules", "AllAttributes", "MODULE", string.Empty, "GRK_Modules", "DocID", "ModuleID");

			// GRK_Partners: Связка "Документы <-> Контактные лица".
			entity = flexCards.AddEntity("GRK_Partners", false, "GRK_Partners", string.Empty, null, string.Empty, string.Empty, "Связка \"Документы <-> Контактные лица\"", string.Empty, false);
			FixedError.ResetRightConstraint(entity);
			entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null, "Optional", "Optional", Document, AutoSearchIndex, ValueLength, KeyNumber);
			// PartnerID in this link table targets CITIZEN, the entity whose reverse child is
			// declared next.
			entity.AddReference("PartnerID", "ListItem", "PartnerID", null, false, false, false, true, null, null, null, "Optional", "Optional", "CITIZEN", AutoSearchIndex, ValueLength, KeyNumber);

			// CITIZEN: Контактное лицо.
			entity = (Entity)repository.GetEntity("CITIZEN");
			// CITIZEN lists its documents through GRK_Partners with PartnerID first.
			entity.AddMany2ManyChild("DOCUMENTS", "AllAttributes", Document, string.Empty, "GRK_Partners", "PartnerID", "DocID");

			// DOCUMENT_330: Заявка.
			entity = (Entity)repository.GetEntity(Demand);
			// Partners children are added to Demand, Defect, Revision and Sending; each reads
			// GRK_Partners as DocID then PartnerID.
			entity.AddMany2ManyChild("Partners", "AllAttributes", "CITIZEN", string.Empty, "GRK_Partners", "DocID", "PartnerID");

			// DOCUMENT_331: Дефект.
			entity = (Entity)repository.GetEntity(Defect);
			entity.AddMany2ManyChild("Partners", "AllAttributes", "CITIZEN", string.Empty, "GRK_Partners", "DocID", "PartnerID");

			// DOCUMENT_332: План исправления.
			entity = (Entity)repository.GetEntity(Revision);
			entity.AddMany2ManyChild("Partners", "AllAttributes", "CITIZEN", string.Empty, "GRK_Partners", "DocID", "PartnerID");

			// DOCUMENT_334: Отправка.
			entity = (Entity)repository.GetEntity(Sending);
			entity.AddMany2ManyChild("Partners", "AllAttributes", "CITIZEN", string.Empty, "GRK_Partners", "DocID", "PartnerID");

			// GRK_Contacts: Связка "Документы <-> Контакты".
			entity = flexCards.AddEntity("GRK_Contacts", false, "GRK_Contacts", string.Empty, null, string.Empty, string.Empty, "Связка \"Документы <-> Контакты\"", string.Empty, false);
			FixedError.ResetRightConstraint(entity);
			// DocID again targets the generic DOCUMENT entity, as in every document link table
			// here.
			entity.AddReference("DocID", "ListItem", "DocID", null, false, false, false, true, null, null, null, "Optional", "Optional", Document, AutoSearchIndex, ValueLength, KeyNumber);
			// ContactID targets DOCUMENT_337 itself, so this link table joins documents to another
			// document entity rather than to a separate catalogue.
			entity.AddReference("ContactID", "ListItem", "ContactID", null, false, false, false, true, null, null, null, "Optional", "Optional", Contact, AutoSearchIndex, ValueLength, KeyNumber);

			// DOCUMENT_337: Контактное лицо.
			entity = (Entity)repository.GetEntity(Contact);
			// The contact document lists the documents linked to it with ContactID first, the
			// reverse of the Contacts child added to DOCUMENT_325 next.
			entity.AddMany2ManyChild("DOCUMENTS", "AllAttributes", Document, string.Empty, "GRK_Contacts", "ContactID", "DocID");

			// DOCUMENT_325: ОбщиеРеквизиты.
			entity = (Entity)repository.GetEntity(CommonFields);
			// The Contacts child is placed on DOCUMENT_325 rather than on each document type.
			entity.AddMany2ManyChild("Contacts", "AllAttributes", Contact, string.Empty, "GRK_Contacts", "DocID", "ContactID");

			// DOCUMENT_330: Заявка.
			entity = (Entity)repository.GetEntity(Demand);
			// The shape used for each document below: remove the old uppercase references and the
			// attributes whose names end in 0, remove joins "a" and "c", then add ID references,
			// each paired with a Name-based linked attribute.
			entity.RemoveReference("PRIORITY");
			entity.RemoveReference("WORKER");
			entity.RemoveAttribute("CustomerDocN0");
			entity.RemoveAttribute("Deadline0");
			// Joins are removed by alias; these two aliases recur on most document entities in
			// this method, while Draft removes its own set.
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			// PriorityID targets CORRECTIONPRIORITY, the same entity that Defect, Revision, Advice
			// and Sending use for their priority columns.
			reference = entity.AddReference("PriorityID", "LinkedFields", "PriorityID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CORRECTIONPRIORITY", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PriorityName", "DefaultAttributes", "Name", "Приоритет", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// WorkerID targets USER and is captioned "Назначено"; the same column and caption are
			// added to Defect, Revision, Advice and Sending.
			reference = entity.AddReference("WorkerID", "LinkedFields", "WorkerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "WorkerName", "DefaultAttributes", "Name", "Назначено", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_331: Дефект.
			entity = (Entity)repository.GetEntity(Defect);
			// Defect is the only entity whose parents are set in this method; it is given
			// DOCUMENT_325 and receives the repository as the second argument.
			entity.SetParents(CommonFields, repository);
			// Eleven references and four attributes are removed before eleven replacement
			// references are added, each followed by exactly one linked attribute.
			entity.RemoveAttribute("Deadline0");
			entity.RemoveAttribute("FactDate0");
			entity.RemoveAttribute("MercuryDocN0");
			entity.RemoveAttribute("PlanDate0");
			entity.RemoveReference("CLIENTOS");
			entity.RemoveReference("CLOSEDVERSION");
			entity.RemoveReference("CORRECTIONPRIORITY");
			entity.RemoveReference("DATABASETYPE");
			entity.RemoveReference("DEFECTTYPE");
			entity.RemoveReference("ERRORSERIOUSNESS");
			entity.RemoveReference("FACTVERSION");
			entity.RemoveReference("FOUNDVERSION");
			entity.RemoveReference("PLANVERSION");
			entity.RemoveReference("SERVEROS");
			entity.RemoveReference("WORKER");
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			// Both ClientOSID and ServerOSID target the OS entity, so the removed CLIENTOS and
			// SERVEROS references become two columns on one catalogue.
			reference = entity.AddReference("ClientOSID", "LinkedFields", "ClientOSID", null, false, false, false, false, null, null, null, "Optional", "Optional", "OS", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ClientOSName", "DefaultAttributes", "Name", "Клиентская ОС", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// Four columns here (ClosedVersionID, FactVersionID, FoundVersionID, PlanVersionID)
			// all target RELEASEVERSION and are told apart only by column name and caption.
			reference = entity.AddReference("ClosedVersionID", "LinkedFields", "ClosedVersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ClosedVersionName", "DefaultAttributes", "Name", "Закрыто в версии", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("CorrectionPriorityID", "LinkedFields", "CorrectionPriorityID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CORRECTIONPRIORITY", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "CorrectionPriorityName", "DefaultAttributes", "Name", "Приоритет исправления", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// DatabaseTypeID targets DATABASETYPE, the same name as the reference removed above.
			reference = entity.AddReference("DatabaseTypeID", "LinkedFields", "DatabaseTypeID", null, false, false, false, false, null, null, null, "Optional", "Optional", "DATABASETYPE", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "DatabaseTypeName", "DefaultAttributes", "Name", "Тип СУБД", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("ErrorSeriousnessID", "LinkedFields", "ErrorSeriousnessID", null, false, false, false, false, null, null, null, "Optional", "Optional", "ERRORSERIOUSNESS", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ErrorSeriousnessName", "DefaultAttributes", "Name", "Серьезность ошибки", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("DefectTypeID", "LinkedFields", "DefectTypeID", null, false, false, false, false, null, null, null, "Optional", "Optional", "DEFECTTYPE", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "DefectTypeName", "DefaultAttributes", "Name", "Тип дефекта", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("FactVersionID", "LinkedFields", "FactVersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "FactVersionName", "DefaultAttributes", "Name", "Версия TalbeVia, в которую вошли доработки", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("FoundVersionID", "LinkedFields", "FoundVersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "FoundVersionName", "DefaultAttributes", "Name", "Обнаружено в версии", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("PlanVersionID", "LinkedFields", "PlanVersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PlanVersionName", "DefaultAttributes", "Name", "Планируемая версия", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("ServerOSID", "LinkedFields", "ServerOSID", null, false, false, false, false, null, null, null, "Optional", "Optional", "OS", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ServerOSName", "DefaultAttributes", "Name", "Серверная ОС", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("WorkerID", "LinkedFields", "WorkerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "WorkerName", "DefaultAttributes", "Name", "Назначено", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_332: План исправления.
			entity = (Entity)repository.GetEntity(Revision);
			// Revision drops sixteen suffix-0 attributes and twelve references; twelve new
			// references follow, each with one linked attribute.
			entity.RemoveAttribute("Deadline0");
			entity.RemoveAttribute("Analytics0");
			entity.RemoveAttribute("Developing0");
			entity.RemoveAttribute("Documentation0");
			entity.RemoveAttribute("FactDate0");
			entity.RemoveAttribute("FinalDescr0");
			entity.RemoveAttribute("Initiation0");
			entity.RemoveAttribute("LaboriousnessFact0");
			entity.RemoveAttribute("LaboriousnessPlan0");
			entity.RemoveAttribute("NeedPayConfirm0");
			entity.RemoveAttribute("OutOfRelease0");
			entity.RemoveAttribute("PlanDate0");
			entity.RemoveAttribute("PriceFact0");
			entity.RemoveAttribute("PricePlan0");
			entity.RemoveAttribute("SetupRevision0");
			entity.RemoveAttribute("Testing0");
			entity.RemoveReference("ANALYTICSCHEF");
			entity.RemoveReference("DEMANDSCOORDINATIONTYPE");
			entity.RemoveReference("DEVELOPINGCHEF");
			entity.RemoveReference("DOCUMENTATIONCHEF");
			entity.RemoveReference("FACTVERSION");
			entity.RemoveReference("PLANVERSION");
			entity.RemoveReference("PRIORITY");
			entity.RemoveReference("RESPONSIBLE");
			entity.RemoveReference("SETUPREVISIONCHEF");
			entity.RemoveReference("TESTINGCHEF");
			entity.RemoveReference("VERSION");
			entity.RemoveReference("WORKER");
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			// Seven of the new references target USER: the five ...ChefID columns, ResponsibleID
			// and WorkerID.
			reference = entity.AddReference("AnalyticsChefID", "LinkedFields", "AnalyticsChefID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "AnalyticsChefName", "DefaultAttributes", "Name", "Аналитика", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("DevelopingChefID", "LinkedFields", "DevelopingChefID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "DevelopingChefName", "DefaultAttributes", "Name", "Разработка ПО", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("DocumentationChefID", "LinkedFields", "DocumentationChefID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "DocumentationChefName", "DefaultAttributes", "Name", "Документирование", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("FactVersionID", "LinkedFields", "FactVersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "FactVersionName", "DefaultAttributes", "Name", "Версия TalbeVia, в которую вошли доработки", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("PlanVersionID", "LinkedFields", "PlanVersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PlanVersionName", "DefaultAttributes", "Name", "Планируемая версия", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("ResponsibleID", "LinkedFields", "ResponsibleID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ResponsibleName", "DefaultAttributes", "Name", "Ответственный", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("SetupRevisionChefID", "LinkedFields", "SetupRevisionChefID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "SetupRevisionChefName", "DefaultAttributes", "Name", "Доработка инсталлятора", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("TestingChefID", "LinkedFields", "TestingChefID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "TestingChefName", "DefaultAttributes", "Name", "Тестирование", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// VersionID targets RELEASEVERSION alongside FactVersionID and PlanVersionID; the
			// three differ only in name and caption.
			reference = entity.AddReference("VersionID", "LinkedFields", "VersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "VersionName", "DefaultAttributes", "Name", "Версия, для которой сделана заявка", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("PriorityID", "LinkedFields", "PriorityID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CORRECTIONPRIORITY", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PriorityName", "DefaultAttributes", "Name", "Приоритет", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("WorkerID", "LinkedFields", "WorkerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "WorkerName", "DefaultAttributes", "Name", "Назначено", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// DemandsCoordinationTypeID targets DEMANDSCOORDINATIONTYPE, matching the name of the
			// removed reference.
			reference = entity.AddReference("DemandsCoordinationTypeID", "LinkedFields", "DemandsCoordinationTypeID", null, false, false, false, false, null, null, null, "Optional", "Optional", "DEMANDSCOORDINATIONTYPE", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "DemandsCoordinationTypeName", "DefaultAttributes", "Name", "Согласование требований", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_333: Извещение.
			entity = (Entity)repository.GetEntity(Advice);
			// Advice follows the common shape: two attributes and three references out, PartnerID,
			// PriorityID and WorkerID in.
			entity.RemoveAttribute("Answer0");
			entity.RemoveAttribute("Deadline0");
			entity.RemoveReference("PARTNER");
			entity.RemoveReference("PRIORITY");
			entity.RemoveReference("WORKER");
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			// PartnerID here targets CITIZEN, unlike OrgPartnerID on DOCUMENT_325, which targets
			// VOC_ORGPARTNER.
			reference = entity.AddReference("PartnerID", "LinkedFields", "PartnerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CITIZEN", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PartnerName", "DefaultAttributes", "Name", "Контактное лицо", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("PriorityID", "LinkedFields", "PriorityID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CORRECTIONPRIORITY", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PriorityName", "DefaultAttributes", "Name", "Приоритет", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("WorkerID", "LinkedFields", "WorkerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "WorkerName", "DefaultAttributes", "Name", "Назначено", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_334: Отправка.
			entity = (Entity)repository.GetEntity(Sending);
			// Sending replaces five references; its VersionID targets RELEASEVERSION and is
			// captioned as the release number.
			entity.RemoveAttribute("Deadline0");
			entity.RemoveAttribute("Links0");
			entity.RemoveReference("PARTNER");
			entity.RemoveReference("PRIORITY");
			entity.RemoveReference("SENDINGTYPE");
			entity.RemoveReference("VERSION");
			entity.RemoveReference("WORKER");
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			reference = entity.AddReference("PartnerID", "LinkedFields", "PartnerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CITIZEN", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PartnerName", "DefaultAttributes", "Name", "Контактное лицо", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("SendingTypeID", "LinkedFields", "SendingTypeID", null, false, false, false, false, null, null, null, "Optional", "Optional", "SENDINGTYPE", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "SendingTypeName", "DefaultAttributes", "Name", "Тип отправки", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("VersionID", "LinkedFields", "VersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "VersionName", "DefaultAttributes", "Name", "Номер релиза", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("PriorityID", "LinkedFields", "PriorityID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CORRECTIONPRIORITY", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PriorityName", "DefaultAttributes", "Name", "Приоритет", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("WorkerID", "LinkedFields", "WorkerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "WorkerName", "DefaultAttributes", "Name", "Назначено", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// GRK_CONTRACTSTAGE: Этап договора
			entity = flexCards.AddEntity("GRK_CONTRACTSTAGE", false, "GRK_ContractStage", "cs", null, "OBJECT", string.Empty, "Этап договора", "GRK_CONTRACTSTAGE", false);
			// Unlike the link tables, this entity is created with alias "cs", "OBJECT" in the
			// sixth argument and its own name as the last string, the same shape GRK_COMMENT uses
			// below.
			FixedError.ResetRightConstraint(entity);
			// Here VisibleIndex fills the slot where link-table attributes pass AutoSearchIndex,
			// and KeyNumber the slot where LicenseCount passes 0. Both pairs are equal now ("-1"
			// and 0), but changing one constant would split them.
			entity.AddAttribute("Number", DataTypes.Integer, "DefaultAttributes", "Number", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Номер этапа", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			// StartDate and EndDate are DateTime; Amount and PrepayPercent below are Numeric.
			entity.AddAttribute("StartDate", DataTypes.DateTime, "DefaultAttributes", "StartDate", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Дата начала", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			entity.AddAttribute("EndDate", DataTypes.DateTime, "DefaultAttributes", "EndDate", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Дата окончания", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			entity.AddAttribute("Amount", DataTypes.Numeric, "DefaultAttributes", "Amount", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Сумма этапа", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			entity.AddAttribute("PrepayPercent", DataTypes.Numeric, "DefaultAttributes", "PrepayPercent", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "% аванса", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			// ContractID is the column the Stages child on DOCUMENT_335 names as its key, so a
			// stage row is tied to the contract whose ID it holds. It has no linked attribute of
			// its own.
			entity.AddReference("ContractID", "DefaultAttributes", "ContractID", null, false, false, false, false, null, null, null, "Optional", "Optional", Contract, VisibleIndex, ValueLength, KeyNumber);
			// StageTypeID and StageStateID are placed in the DefaultAttributes group, not
			// LinkedFields as the document references are.
			reference = entity.AddReference("StageTypeID", "DefaultAttributes", "StageTypeID", null, false, false, false, false, null, null, null, "Optional", "Optional", "STAGETYPE", VisibleIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "StageTypeName", "DefaultAttributes", "Name", "Тип этапа", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// StageStateID targets STAGESTATE and, like StageTypeID, exposes the target's Name
			// through a linked attribute.
			reference = entity.AddReference("StageStateID", "DefaultAttributes", "StageStateID", null, false, false, false, false, null, null, null, "Optional", "Optional", "STAGESTATE", VisibleIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "StageStateName", "DefaultAttributes", "Name", "Тип этапа", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_335: Договор.
			entity = (Entity)repository.GetEntity(Contract);
			// Declared after GRK_CONTRACTSTAGE and its ContractID reference exist. The last
			// argument is false here and for the other keyed children, while the VOCABULARIESLIST
			// children pass true with an empty key.
			entity.AddOne2ManyChild("Stages", "ListItem", "GRK_CONTRACTSTAGE", string.Empty, "ContractID", false);

			// DOCUMENT_335: Договор
			entity = (Entity)repository.GetEntity(Contract);
			// The same Contract entity is fetched again for its column rewrite; the removals below
			// name members other than Stages.
			entity.RemoveAttribute("Amount0");
			entity.RemoveAttribute("ContractDate0");
			entity.RemoveAttribute("ContractNumber0");
			entity.RemoveAttribute("EndDate0");
			entity.RemoveAttribute("StartDate0");
			entity.RemoveAttribute("TermsOfPayment0");
			entity.RemoveReference("CONTRACTTYPE");
			entity.RemoveReference("CURRENCY");
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			// Contract's new references are placed in LinkedFields, with AutoSearchIndex in the
			// slot where GRK_CONTRACTSTAGE passes VisibleIndex.
			reference = entity.AddReference("ContractTypeID", "LinkedFields", "ContractTypeID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CONTRACTTYPE", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ContractTypeName", "DefaultAttributes", "Name", "Тип договора", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("CurrencyID", "LinkedFields", "CurrencyID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CURRENCY", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "CurrencyName", "DefaultAttributes", "Name", "Валюта", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// CurrencyID gets two linked attributes from one reference: CurrencyName reads Name
			// and CurrencySymbol reads Symbol, which is why reference is not reassigned between
			// them.
			linked = new LinkedAttribute(reference, "CurrencySymbol", "DefaultAttributes", "Symbol", "Валюта (аббревиатура)", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_336: Состав поставки.
			entity = (Entity)repository.GetEntity(Config);
			// Config replaces six references; its removed CLIENTOS and SERVEROS become ClientOSID
			// and ServerOSID on OS, as on Defect.
			entity.RemoveAttribute("CertifyingCenter0");
			entity.RemoveReference("CLIENTOS");
			entity.RemoveReference("CRYPTOPROVIDER");
			entity.RemoveReference("DATABASETYPE");
			entity.RemoveReference("MAILSERVER");
			entity.RemoveReference("RELEASEVERSION");
			entity.RemoveReference("SERVEROS");
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			reference = entity.AddReference("ClientOSID", "LinkedFields", "ClientOSID", null, false, false, false, false, null, null, null, "Optional", "Optional", "OS", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ClientOSName", "DefaultAttributes", "Name", "Клиентская ОС", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("CryptoproviderID", "LinkedFields", "CryptoproviderID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CRYPTOPROVIDER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "CryptoproviderName", "DefaultAttributes", "Name", "Криптопровайдер", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("DatabaseTypeID", "LinkedFields", "DatabaseTypeID", null, false, false, false, false, null, null, null, "Optional", "Optional", "DATABASETYPE", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "DatabaseTypeName", "DefaultAttributes", "Name", "Тип СУБД", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("MailServerID", "LinkedFields", "MailServerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "MAILSERVER", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "MailServerName", "DefaultAttributes", "Name", "Почтовый сервер", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// ReleaseVersionID targets RELEASEVERSION, the same name as the uppercase reference
			// removed above.
			reference = entity.AddReference("ReleaseVersionID", "LinkedFields", "ReleaseVersionID", null, false, false, false, false, null, null, null, "Optional", "Optional", "RELEASEVERSION", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ReleaseVersionName", "DefaultAttributes", "Name", "Эксплуатируемый релиз", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			reference = entity.AddReference("ServerOSID", "LinkedFields", "ServerOSID", null, false, false, false, false, null, null, null, "Optional", "Optional", "OS", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ServerOSName", "DefaultAttributes", "Name", "Серверная ОС", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_337: Контактное лицо.
			entity = (Entity)repository.GetEntity(Contact);
			entity.RemoveReference("PARTNER");
			entity.RemoveJoin("a");
			entity.RemoveJoin("c");
			// PartnerID on the contact document targets CITIZEN and shares its caption with the
			// PartnerID columns on Advice and Sending.
			reference = entity.AddReference("PartnerID", "LinkedFields", "PartnerID", null, false, false, false, false, null, null, null, "Optional", "Optional", "CITIZEN", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "PartnerName", "DefaultAttributes", "Name", "Контактное лицо", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_339: Запрос ЦДУ
			entity = (Entity)repository.GetEntity(RequestDRASAFEN);
			// A direct cast passes a null lookup result through, so this check lets a repository
			// without DOCUMENT_339 get past this block; every other fetched entity is used without
			// such a check.
			if (entity != null)
			{
				// RequestDRASAFEN isn't a part of TR8.4 but clients store common fields DOCUMENT_325 there.
				entity.RemoveAttribute("CustomerDocN0");
				// Only the suffix-0 attribute and the two joins are removed; no replacement
				// columns are added for this card.
				entity.RemoveJoin("a");
				entity.RemoveJoin("c");
			}

			// DOCUMENT_348: Накладная
			entity = (Entity)repository.GetEntity(Draft);
			// Draft removes both the suffix-0 and the unsuffixed contract fields. ContractID,
			// ContractNumber, ContractStageID and ContractStageNumber are defined again below, so
			// they are cleared before being re-added.
			entity.RemoveAttribute("Amount0");
			entity.RemoveAttribute("ContractID");
			entity.RemoveAttribute("ContractID0");
			entity.RemoveAttribute("ContractNumber");
			entity.RemoveAttribute("ContractStageID");
			entity.RemoveAttribute("ContractStageID0");
			entity.RemoveAttribute("ContractStageNumber");
			entity.RemoveAttribute("ContractStageNumber0");
			entity.RemoveAttribute("DraftDate0");
			entity.RemoveAttribute("DraftNumber0");
			entity.RemoveAttribute("Rate0");
			entity.RemoveReference("CONTRACTORGPARTNER");
			entity.RemoveReference("ORGPARTNER0");
			// Draft has its own join aliases, "a", "cc", "cs" and "ec", and removes no "c" join.
			entity.RemoveJoin("a");
			entity.RemoveJoin("cc");
			entity.RemoveJoin("cs");
			entity.RemoveJoin("ec");
			// ContractID targets DOCUMENT_335, and two linked attributes read the contract's
			// ContractNumber and OrgPartnerName fields through this one reference.
			reference = entity.AddReference("ContractID", "LinkedFields", "ContractID", null, false, false, false, false, null, null, null, "Optional", "Optional", Contract, AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ContractNumber", "DefaultAttributes", "ContractNumber", "Номер договора", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			linked = new LinkedAttribute(reference, "ContractOrgPartnerName", "DefaultAttributes", "OrgPartnerName", "Наименование организации", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			// This reference is named ContractStage while its column is ContractStageID. The
			// linked attribute ContractStageID then reads the stage's ID field and
			// ContractStageNumber reads its Number field. The target GRK_CONTRACTSTAGE was created
			// earlier in this method.
			reference = entity.AddReference("ContractStage", "LinkedFields", "ContractStageID", null, false, false, false, false, null, null, null, "Optional", "Optional", "GRK_CONTRACTSTAGE", AutoSearchIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "ContractStageID", "DefaultAttributes", "ID", "ID этапа договора", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);
			linked = new LinkedAttribute(reference, "ContractStageNumber", "DefaultAttributes", "Number", "Номер этапа договора", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_335: Договор.
			entity = (Entity)repository.GetEntity(Contract);
			// DRAFTS is keyed on the ContractID column added to Draft just above, so it is
			// declared only after that reference exists.
			entity.AddOne2ManyChild("DRAFTS", "ListItem", Draft, string.Empty, "ContractID", false);

			// GRK_COMMENT: Комментарий.
			entity = flexCards.AddEntity("GRK_COMMENT", false, "GRK_Comment", "cm", null, "OBJECT", string.Empty, "Комментарий", "GRK_COMMENT", false);
			FixedError.ResetRightConstraint(entity);
			// Date is the only attribute in this method given a non-null string, "DATANOW()", in
			// the slot after the three flags and a null; all other attributes pass null there.
			entity.AddAttribute("Date", DataTypes.DateTime, "DefaultAttributes", "Date", null, false, false, false, null, "DATANOW()", null, "Optional", "Optional", SortModes.None, "Дата", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			// Text uses DataTypes.Text and IsPublic uses DataTypes.Bool; neither is given a value
			// in that slot.
			entity.AddAttribute("Text", DataTypes.Text, "DefaultAttributes", "Text", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Текст", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			entity.AddAttribute("IsPublic", DataTypes.Bool, "DefaultAttributes", "IsPublic", null, false, false, false, null, null, null, "Optional", "Optional", SortModes.None, "Виден всем", string.Empty, 0, string.Empty, VisibleIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			// DocID targets the generic DOCUMENT entity and is the key named by the GRKComments
			// child on DOCUMENT_325.
			entity.AddReference("DocID", "DefaultAttributes", "DocID", null, false, false, false, false, null, null, null, "Optional", "Optional", Document, VisibleIndex, ValueLength, KeyNumber);
			// UserID targets USER and shows the user's Name as UserName.
			reference = entity.AddReference("UserID", "DefaultAttributes", "UserID", null, false, false, false, false, null, null, null, "Optional", "Optional", "USER", VisibleIndex, ValueLength, KeyNumber);
			linked = new LinkedAttribute(reference, "UserName", "DefaultAttributes", "Name", "Имя пользователя", null, 0, null, null, null, "Unused", "Unused", VisibleIndex, AutoSearchIndex);
			entity.AddAttribute(linked);

			// DOCUMENT_325: ОбщиеРеквизиты.
			entity = (Entity)repository.GetEntity(CommonFields);
			// Comments are attached to DOCUMENT_325 through the DocID column on GRK_COMMENT rather
			// than through a column on the document.
			entity.AddOne2ManyChild("GRKComments", "AllAttributes", "GRK_COMMENT", string.Empty, "DocID", false);

			// VOCABULARIESLIST: Список словарей.
			entity = (Entity)repository.GetEntity("VOCABULARIESLIST");
			// These four children use the Initialization group, an empty key column and true as
			// the last argument, unlike the keyed children elsewhere. They register the new or
			// reworked Contact, comment, contract and stage entities on VOCABULARIESLIST.
			entity.AddOne2ManyChild("GRK_CONTACTS", "Initialization", Contact, string.Empty, string.Empty, true);
			entity.AddOne2ManyChild("GRK_COMMENTS", "Initialization", "GRK_COMMENT", string.Empty, string.Empty, true);
			entity.AddOne2ManyChild("GRK_CONTRACTS", "Initialization", Contract, string.Empty, string.Empty, true);
			entity.AddOne2ManyChild("GRK_CONTRACTSTAGES", "Initialization", "GRK_CONTRACTSTAGE", string.Empty, string.Empty, true);

			// GRKProject_DRASAFEN_TR8.5
			// GRK_ORGPARTNERUSERS: Представители юридических лиц.
			entity = flexCards.AddEntity("GRK_ORGPARTNERUSERS", false, "GRK_REPRESENTATIVE", string.Empty, null, string.Empty, string.Empty, "Представители юридических лиц", string.Empty, false);
			// This entity's third argument is "GRK_REPRESENTATIVE", while every other created
			// entity repeats its own name there up to case.
			FixedError.ResetRightConstraint(entity);
			// ID is the only attribute in this method with its three flags set to true; the two
			// references that follow are link-table references like those of GRK_Medias.
			entity.AddAttribute("ID", DataTypes.Integer, "ListItem", "ID", null, true, true, true, null, null, null, "Optional", "Optional", SortModes.None, "ID", string.Empty, 0, string.Empty, AutoSearchIndex, ValueLength, KeyNumber, DataTypes.Unknown, AutoSearchIndex);
			// OrgPartnerID targets VOC_ORGPARTNER and UserID targets USER; the many-to-many child
			// below joins those two entities through this table.
			entity.AddReference("OrgPartnerID", "ListItem", "OrgPartnerID", null, false, false, false, true, null, null, null, "Optional", "Optional", "VOC_ORGPARTNER", AutoSearchIndex, ValueLength, KeyNumber);
			entity.AddReference("UserID", "ListItem", "UserID", null, false, false, false, true, null, null, null, "Optional", "Optional", "USER", AutoSearchIndex, ValueLength, KeyNumber);

			// VOC_ORGPARTNER: Список др.организаций
			entity = (Entity)repository.GetEntity("VOC_ORGPARTNER");
			// From VOC_ORGPARTNER the link table is read as OrgPartnerID then UserID, so an
			// organisation lists its users; no reverse child is declared on USER here.
			entity.AddMany2ManyChild("OrgPartnerUsers", "AllAttributes", "USER", string.Empty, "GRK_ORGPARTNERUSERS", "OrgPartnerID", "UserID");

			// Hands flexCards back a second time so that the repository receives the link, stage,
			// comment and representative entities added after the first replace.
			repository.ReplaceModule(flexCards);
			// Runs last, after both module replaces, with true as its only argument.
			repository.UpdateData(true);
		}
	}
}
