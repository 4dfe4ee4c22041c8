/*
 * A business object for a link between a parent document and a child document. It keeps the link
 * type and a comment in its attribute row. The query methods take the ID of a "source" document
 * and compare it only with ChildID to decide which side is the source and which is the target. The
 * rights checks combine a main right check, a linked document's journal rights and the access
 * levels of the documents. Deletion locks the link first, deletes it, and then drops it from both
 * linked documents.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.ClientApi;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using log4net;
using ILog = log4net.ILog;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Связь докуметов - связка
	/// </summary>
	[PublicInterface(typeof(IDocumentSheaf))]
	[EntityName("DOCUMENTSHEAF")]
	public sealed class DocumentSheaf : ViewableObject, IDocumentSheaf
	{
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Right number used both for CheckMainRight and for the journal's CheckRight in the two
		/// CheckSheafRight overloads.
		/// </summary>
		private const int SheafControllingRight = 2627;
		
		public DocumentSheaf(DataRow objectData)
			: base(objectData)
		{
            log.Debug("Конструктор, принимающий строку данных");
		}

		public DocumentSheaf(long objectID)
			: base(objectID)
		{
            log.Debug("Конструктор, принимающий идентификатор");
		}

		/// <summary>
		/// Ссылка на дочерний документ
		/// </summary>
		public IDocument ChildDocument
		{
			get { return GetReference("ChildID").Cast<IDocument>(true); }
			set { SetReference("ChildID", value); }
		}

		/// <summary>
		/// Ссылка на родительский документ
		/// </summary>
		public IDocument ParentDocument
		{
			get
			{
				IIdentifiableBusinessObject boRef = GetReference("ParentID");
				return boRef.Cast<IDocument>(true);
			}
			set { SetReference("ParentID", value); }
		}

		private IBusinessObject _type;

		/// <summary>
		/// Тип связи передаваемый для сохранения 
		/// (см. "DOCUMENTSHEAFTYPES")
		/// </summary>
		public IBusinessObject Type
		{
			get
			{
				// Built lazily from SheafTypeID on first read and then cached, so later reads
				// return the cached object until the setter replaces it.
				if (_type == null)
				{
					long id = Attributes.GetLong("SheafTypeID");
					_type = new DocumentSheafType(id);
				}
				return _type;
			}
			set
			{
				_type = value;
				if (value != null)
                    Attributes["SheafTypeID"] = value.Attributes["ID"];
				else
					Attributes["SheafTypeID"] = string.Empty;
			}
		}

		/// <summary>
		/// Примечание
		/// </summary>
		public string Comment
		{
			get { return Attributes["Comments"].ToString(); }
			set { Attributes["Comments"] = value; }
		}

		public Document GetTargetDocument(Guid sourceDocumentID)
		{
			// Any ID that is not ChildID counts as the parent side, including an unrelated ID.
			// Passing the child's ID returns ParentDocument, and any other ID returns
			// ChildDocument.
			bool parent = Attributes.GetGuid("ChildID") == sourceDocumentID;
			return (Document)(parent ? ParentDocument: ChildDocument);
		}

		public Document GetTargetDocument(Guid sourceDocumentID, GroupAttributes loadMode)
		{
			bool parent = Attributes.GetGuid("ChildID") == sourceDocumentID;
			string GuidName = parent ? "ParentID" : "ChildID"; 
			// Same side choice as the overload above, but the reference is fetched with the given
			// load mode.
			return (Document)GetReference(GuidName, loadMode);
		}
	
		public Document GetSourceDocument(Guid sourceDocumentID)
		{
			bool parent = Attributes.GetGuid("ChildID") == sourceDocumentID;
			return (Document)(parent ? ChildDocument : ParentDocument);
		}

		public string GetSourceRole(Guid sourceDocumentID)
		{
			bool parent = Attributes.GetGuid("ChildID") == sourceDocumentID;
			// A source equal to ChildID gets ChildRoleName, and any other ID gets ParentRoleName;
			// GetTargetRole returns the opposite name.
			return Attributes.GetString(parent ? "ChildRoleName" : "ParentRoleName");
		}

		public string GetTargetRole(Guid sourceDocumentID)
		{
			bool parent = Attributes.GetGuid("ChildID") == sourceDocumentID;
			return Attributes.GetString(parent ? "ParentRoleName" : "ChildRoleName");
		}

		public bool IsParentDoc(Guid docID)
		{
			// Returns true for every ID except ChildID, so an ID of neither document also counts
			// as the parent.
			bool parent = Attributes.GetGuid("ChildID") == docID;	
			if (parent)
				return false;
			else 
				return true;
		}

		/// <summary>
		/// The link is kept in its parent document's SHEAFS list. Null is returned when the entity
		/// name differs from this object's type or when there is no parent.
		/// </summary>
		protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
		{
			if (entityName != ObjectType)
			{
				log.Warn("GetContainerList: entityName != ObjectType");
				return null;
			}
			if (ParentDocument == null)
			{
				log.Warn("GetContainerList: ParentDocument == null");
				return null;
			}
			return (IModifiableRuntimeObjectList)ParentDocument["SHEAFS"];
		}

		public bool IsSameSheaf(Document parDocument, long sheafType)
		{
			// If the parent's SHEAFS content is not loaded yet, the parent is loaded in list-view
			// mode with its child and parent documents, and the content is read again.
			var loadedList = parDocument["SHEAFS"]._GetContent();
			if (loadedList == null)
			{
				parDocument.LoadGeneric(
									   GroupAttributes.LIST_VIEW_LOAD, 
									   "CHILDDOCUMENTS", "PARENTDOCUMENTS");
				loadedList = parDocument["SHEAFS"]._GetContent();
			}

			// Looks for another row (different ID) with the same parent, child and type. The
			// current row itself never counts as a duplicate.
			var sheaf = loadedList.
				Rows.
				Cast<DataRow>().
				FirstOrDefault(r => r.AsLong("ID") != Attributes.GetInt("ID") &&
				                    r.AsLong("ParentID") == Attributes.GetInt("ParentID") &&
				                    r.AsLong("ChildID") == Attributes.GetInt("ChildID") &&
				                    r.AsLong("SheafTypeID") == sheafType);
			   
			return sheaf != null;
		}

		public bool IsSameDoc()
		{
			// True when the link points a document at itself.
			return this.Attributes["ParentID"].Equals(this.Attributes["ChildID"]);
		}

		public static bool CheckSheafTypes(IWindowInfo owner)
		{
			var sheafList = (IObjectList)VocabulariesLists.Instance["DOCUMENTSHEAFTYPES"];
			// Counts the DOCUMENTSHEAFTYPES vocabulary entries whose State is neither Invalid nor
			// Hidden. When there are none, the user is warned and false is returned.
			var sheafs = sheafList.SelectMembers("ID", "State <> @1 AND State <> @2",
				(int) VocabularyState.Invalid, (int) VocabularyState.Hidden);

			if (sheafs.Count == 0)
			{
				var message = new OperationResult(MessageType.Warning, "SheafTypesNotRegistered");
				BusinessLayerContext.ShowUserMessage(owner, message);
				return false;
			}

			return true;
		}

		public bool CheckSheafRight(bool checkParent)
		{
			// The journal right is consulted only when CheckMainRight returns true. When it
			// returns false, right starts as true and the journal is skipped.
			bool right = !CheckMainRight(SheafControllingRight);
			if (!right)
			{
				// checkParent chooses whose journal is used. The RIGHTS list is loaded before
				// CheckRight reads it.
				IJournal journal = (checkParent ? ParentDocument : ChildDocument).Journal;
				journal["RIGHTS"].Load("RIGHTS");
				right = journal.CheckRight((long) SheafControllingRight);

			}
			// Whatever the right result, both linked documents must also pass CheckAccessLevel.
			return right && ParentDocument.Cast<Document>().CheckAccessLevel() &&
			       ChildDocument.Cast<Document>().CheckAccessLevel();
		}


		public static bool CheckSheafRight(Document document)
		{
			bool right = !CheckMainRight(SheafControllingRight);
			if (document == null)
				return !right;
			if (!right)
			{
				document.Journal["RIGHTS"].Load("RIGHTS");
				right = document.Journal.CheckRight((long)SheafControllingRight);
			}
			return right && document.CheckAccessLevel();
		}
		
		/// <summary>
		/// Проверка - есть ли изменения дочернем или родительском документе
		/// </summary>
		/// <returns>true - есть изменения дочернем или родительском документе</returns>
		public bool HasChangedDocuments()
		{
			var parentDoc = (Document)ParentDocument;
			var childDoc = (Document)ChildDocument;
			// True if either linked document IsChangedOnServer.
			return parentDoc.IsChangedOnServer() || childDoc.IsChangedOnServer();
		}

		protected override void FillObjectData(IObjectBuilder objectBuilder,
			string action, params string[] excludeAttributes)
		{
			base.FillObjectData(objectBuilder, action, excludeAttributes);

			if (action == "CREATE")
			{
				//На клиенте "ручками" записываем UID, тк этот атрибут 
				//на сервере не выставляется.
				IAttribute memberKey = Entity.SingleModelKey;
				// The UID is written under the entity's single model key name, and only for
				// CREATE.
				objectBuilder[memberKey.Name] = UID;
			}
		}

		public override void DeleteObject()
		{
			// The link must be locked by this client before deletion. A lock held elsewhere throws
			// DeleteLockedObjectException with a localized message, and nothing is deleted.
			LockObject();
			if (!IsMyLock)
			{
					string message =
					TalbeViaResourceManager.Instance.GetString("MessagesGroup",
						"errUnableToDeleteLockedDocumentSheafs"); 
					throw new DeleteLockedObjectException(message, log);
			}
            base.DeleteObject();

			// After the server delete, the link is removed from the child's list and then from the
			// parent's; the variable is reused for the parent.
			Document childDoc = (Document)ChildDocument;
			if (childDoc != null)
			{
				childDoc.RemoveDeletedSheaf(this);
			}

			childDoc = (Document)ParentDocument;
			if (childDoc != null)
			{
				childDoc.RemoveDeletedSheaf(this);
			}
		}
		/// <summary>
		/// Меняем дочерний/родительский документ местами
		/// </summary>
		public void InvertDirection()
		{
			// Both sides are set through SetReference, so the ChildID and ParentID attributes are
			// swapped as well.
			IDocument obj = ChildDocument;
			ChildDocument = ParentDocument;
			ParentDocument = obj;
		}

		/// <summary>
		/// Проверка прав на модификацию родительского документа
		/// </summary>
		/// <returns></returns>
		public bool CheckEditParentRight()
		{
			return ParentDocument.CheckUpdateRight();
		}


        /// <summary>
        /// Проверка прав на модификацию дочернего документа
        /// </summary>
        /// <returns></returns>
        public bool CheckEditChildRight()
        {
            return ChildDocument.CheckUpdateRight();
        }

		/// <summary>
		/// Проверка прав на просмотр дочернего документа
		/// </summary>
		/// <returns></returns>
		public bool CheckViewChildRight()
		{
			return ChildDocument.CheckReadRight();
		}

		/// <summary>
		/// Проверка прав для дочернего документа
		/// </summary>
		/// <returns></returns>
		public bool CheckAccessLevelChild()
		{
			var document = (Document)ChildDocument;
			return document.CheckAccessLevel();
		}

		/// <summary>
		/// Проверка прав на модификацию документов Вкл/Откл
		/// </summary>
		/// <returns></returns>
		public bool CheckInvertDirectionRight()
		{
			// Reversing the direction needs update rights on both documents.
			return ParentDocument.CheckUpdateRight() && 
				   ChildDocument.CheckUpdateRight();
		}
	}
}
