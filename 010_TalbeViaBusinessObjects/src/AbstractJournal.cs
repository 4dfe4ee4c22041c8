/*
 * Represents a journal whose documents are exposed as the "DOCUMENTS" list, built on the
 * card-bearing object base. Load either fetches only the document list or does a generic attribute
 * load of the journal itself. The list is fetched only when the schema asks for exactly one child
 * named DOCUMENTS or ARCHIVEDOCUMENTS. Document list requests go to the data source by
 * DocumentType and the journal ID, and the single returned table is renamed before the caller's
 * callback sees it. List schemas for documents come from the card, and both GetListSchema and
 * FillSchemas strip the DeletedByUser and DeleteDate attributes from them.
 */
using TalbeVia.Repository;
using System;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using log4net;
using System.Data;
using System.Reflection;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Класс журналов.
	/// </summary>
	[EntityName("ABSTRACTJOURNAL")]
	public abstract class AbstractJournal : CardDescribed, IJournal
	{
		/// <summary>
		///  Логгер.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#region Protected constructors
		/// <summary>
		/// Конструктор, принимающий строку данных.
		/// </summary>
		protected AbstractJournal(DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор, принимающий строку данных");
		}


		/// <summary>
		/// Конструктор, принимающий идентификатор.
		/// </summary>
		protected AbstractJournal(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор, принимающий идентификатор");
		}
		#endregion Protected constructors

		#region Protected members
		protected override string ListName
		{
			get { return "DOCUMENTS"; }
		}

		/// <summary>
		/// Every list of this journal is loaded in "ListItem" mode, whatever list name or load mode
		/// is requested.
		/// </summary>
		protected override string GetListBaseLoadMode(string listName, string loadMode)
		{
			return "ListItem";
		}

		/// <summary>
		/// Goes through the indexer with ListName; the explicit cast throws InvalidCastException if
		/// the list returned does not implement IModifiableList&lt;IDocument&gt;.
		/// </summary>
		public IModifiableList<IDocument> Documents
		{
			get { return (IModifiableList<IDocument>)this[ListName]; }
		}

		public override IRuntimeObjectList this[string listName]
		{
			get
            {
				// A request matching this object's Name returns ModifiableList; any other name
				// falls back to the base lookup.
				return listName == Name ? ModifiableList : base[listName];
			}
		}

		public string NumberTemplate
		{
			get { return this.Attr<string>("NumberTemplate", true); }
		}

		public string JournalName
		{
			get { return Attributes.GetString("Name"); }
		}

		/// <summary>
		/// Passed to GetDocumentList in InitLoadListAsync, so a derived journal can override it to
		/// request another kind of document.
		/// </summary>
		public virtual DocumentType DocumentType => DocumentType.ComplexDocument;

		/// <summary>
		/// Empty override: invalid content access on any list is ignored by journals.
		/// </summary>
		protected override void InvalidContentAccess(string listName, ObjectListSupplier.ContentFailReason reason)
		{
		}

		public override void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
		{
			// Example: a schema whose ChildsByName holds only "ARCHIVEDOCUMENTS" takes the list
			// branch, which still loads ListName ("DOCUMENTS"); two children, or one with another
			// name, take the generic load.
			bool tempSwitch = loadSchema != null && loadSchema.ChildsByName != null &&
				loadSchema.ChildsByName.Count == 1 && (loadSchema.ChildsByName.Keys.First() == "DOCUMENTS" || loadSchema.ChildsByName.Keys.First() == "ARCHIVEDOCUMENTS");
			if (tempSwitch)
			{
				LoadList(ListName, loadSchema, constraint, sync, asyncCallback, asyncState);
			}
			else
			{
				// With no schema, all attribute groups load with no member restriction; a schema
				// whose EntityMembersName is null also uses the unrestricted LoadGeneric overload.
				var members = new string[] { };
				GroupAttributes group = GroupAttributes.All;
				if (loadSchema != null)
				{
					members = loadSchema.EntityMembersName;
					group = loadSchema.EntityGroup;
				}
				if (members != null)
					LoadGeneric(group, members);
				else
					LoadGeneric(group);
			}
		}

		protected override void InitLoadListAsync(string listName, GroupAttributes loadMode, ILoadOptions options, DataSetCallback dsc)
		{
			if (listName == ListName)
			{
				// The wrapper renames the table only when exactly one table comes back, then
				// always forwards to the original callback, error included.
				DataSetCallback fullDsc = (d, e, ol) =>
				{
					if (d != null && d.Tables.Count == 1)
						d.Tables[0].TableName = GetListTableName(listName);
					dsc.Invoke(d, e, ol);
				};
				// SkipFullTextSearch in options.Extras is read with ConvertTo<bool>; when the key
				// is absent, full-text search is not skipped.
				var skipFTS = false;
				if (options != null)
				{
					if (options.Extras != null)
					{
						if (options.Extras.ContainsKey("SkipFullTextSearch"))
						{
							skipFTS = options.Extras["SkipFullTextSearch"].ConvertTo<bool>();
						}
					}
				}
				// The journal's DocumentType and ID select the documents, with the requested load
				// mode, the extra members and the serialized constraint; the result reaches the
				// wrapped callback.
				DataSource.GetDocumentList(DocumentType, ID, -1, -1, false, skipFTS, loadMode, options.AdditionalMembers.ToArray(), options.Constraint.ConstraintSave(), fullDsc, options.IsSync);
			}
			else
				base.InitLoadListAsync(listName, loadMode, options, dsc);
		}

		public override ISchemaProvider GetListSchema(string requestedListName)
		{
			log.DebugFormat("Метод GetListSchema, listName=[{0}]. ID={1}", requestedListName, UID);
			// Runs before the lookup below, which for the document list reads Card.
			EnsureMode(GroupAttributes.AttributeSet);

			ISchemaProvider result;
			// For the document list the card itself serves as the schema; other names are resolved
			// by the base.
			if (requestedListName == this.ListName)
				result = Card;
			else
				result = base.GetListSchema(requestedListName);
			if (result == null)
				log.WarnFormat("SchemaProvider is not found for list=[{0}]. ID={1}", requestedListName, UID);

			// Only schemas containing DeletedByUser or DeleteDate are rebuilt; any other schema is
			// returned as the same instance.
			if (result != null && result.Any(x => x.Name == "DeletedByUser" || x.Name == "DeleteDate"))
			{
				result = BlockDeletedAttributes(result);
			}
			return result;
		}

		protected override void FillSchemas(IDictionary<string, ISchemaProvider> schemasColl)
		{
			base.FillSchemas(schemasColl);
			// Runs after the base has filled the collection so it rewrites the DOCUMENTS and
			// ARCHIVEDOCUMENTS entries placed there; absent or null entries are left untouched.
			BlockDeletedAttributes(schemasColl);
		}

		private static void BlockDeletedAttributes(IDictionary<string, ISchemaProvider> schemasColl)
		{
			ISchemaProvider result;
			schemasColl.TryGetValue("DOCUMENTS", out result);
			if (result != null)
			{
				schemasColl["DOCUMENTS"] = BlockDeletedAttributes(result);
			}

			schemasColl.TryGetValue("ARCHIVEDOCUMENTS", out result);
			if (result != null)
			{
				schemasColl["ARCHIVEDOCUMENTS"] = BlockDeletedAttributes(result);
			}
		}

		public static ISchemaProvider BlockDeletedAttributes(ISchemaProvider schema)
		{
			// ToDictionary keyed by Name throws ArgumentException if two remaining attributes
			// share a name; the input schema is only read, and a new PlainSchemaProvider is
			// returned.
			Dictionary<string, AttributeInfo> schemaProvider = schema.Where(x => x.Name != "DeletedByUser" && x.Name != "DeleteDate").ToDictionary(x => x.Name);
			return new PlainSchemaProvider(schemaProvider);
		}
		#endregion Protected members
	}
}
