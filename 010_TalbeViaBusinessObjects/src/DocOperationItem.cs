/*
 * Wraps one DOCOPERATION signing row, exposing its stored attributes as typed properties, and adds
 * static helpers that find, create, update, mark, reset and delete such rows for a document. Most
 * lookups go through the document's cached "DOCOPERATIONS" list, which FindDocOpersList loads or
 * reloads. Creation and marking set NeedsReload on that list, so the next lookup that asks for a
 * reload fetches it again. Related instructions come from an INSTRUCTION query filtered by
 * document, receiver and the instruction types that INSTRUCTIONTYPES maps to the operation type;
 * the row with the largest ID wins. Each data source call passes a callback that stores the
 * returned DataSet or rethrows the error, and the DataSet is read as soon as the call returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Connection;
using TalbeVia.DataRepository.ConditionSerializer;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.ClientTypes;
using TalbeVia.Security.Client;
using TalbeVia.Security.Client.Interfaces;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Элемент подписания (строка подписания). 
	/// Экземпляр этого объекта хранит текущее состояние элемента подписания
	/// </summary>
	[EntityName("DOCOPERATION")]
	public class DocOperationItem : ObjectListSupplier
	{
		/// <summary>
		/// Флаг указывающий, что данная операция была подписана
		/// </summary>
		public bool IsSigned
		{
			// State 2 is the Signed value of DocOperationState, so this matches OperState ==
			// Signed.
			get { return Attributes.GetInt("State") == 2; }
		}

		/// <summary>
		/// Флаг, указывающий, что данная запись создана для текущего пользователя
		/// </summary>
		public bool IsVisor
		{
			get
			{
				var visorId = Attributes.GetGuid("Visor");
				// Converts the current user's numeric ID with GuidHelper.GetGuid before comparing,
				// so this is true only for rows whose Visor is the logged-in user.
				return visorId == GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID);
			}
		}

		public Guid ID
		{
			get { return Attributes.GetGuid("ID"); }
		}

		public DocOperationState OperState
		{
			// A plain cast: a stored State outside 1–4 gives an unnamed enum value rather than an
			// error.
			get { return (DocOperationState) Attributes.GetInt("State"); }
			set { Attributes["State"] = (int) value; }
		}

		public string Notes
		{
			get { return Attributes.GetString("Notes"); }
			set { Attributes["Notes"] = value; }
		}

		public Guid OperTypeID
		{
			get { return Attributes.GetGuid("OperTypeID"); }
		}

		public string OperTypeName
		{
			get { return Attributes.GetString("OperTypeName"); }
		}

		public string OperTypeDisplayName
		{
			get { return Attributes.GetString("OperTypeDisplayName"); }
		}

		public string LastEditDateTime
		{
			get { return Attributes.GetString("LastEditDateTime"); }
		}

		public string LastEditor
		{
			get { return Attributes.GetString("LastEditor"); }
		}

		public string VisorName
		{
			get { return Attributes.GetString("VisorName"); }
		}

		public Guid VisorId
		{
			get { return Attributes.GetGuid("Visor"); }
		}

		public string Position
		{
			get { return Attributes.GetString("Position"); }
		}

		public string Department
		{
			get { return Attributes.GetString("Department"); }
		}

		public DateTime SignDate
		{
			get { return Attributes.GetDateTime("SignDate"); }
			set { Attributes["SignDate"] = value; }
		}

		public string Comments
		{
			get
			{
				// Each read runs a fresh INSTRUCTION query through GetLatestInstruction; with no
				// matching instruction the text is empty.
				Instruction latestInstruction = GetLatestInstruction();
				if (latestInstruction != null)
					return latestInstruction.Text;
				else
					return string.Empty;
			}
		}

		public string StateName
		{
			get
			{
				// The key is built from the enum name, e.g. Signed gives
				// "DocOperationStateSigned", looked up in the BusinessObjectsGroup resources.
				string stateName = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "DocOperationState" + OperState);
				return stateName;
			}
		}

		public int OrdNum
		{
			get { return Attributes.GetInt("OrdNum"); }
			set { Attributes["OrdNum"] = value; }
		}

	    public string Report
	    {
	        // Reads the same Notes attribute as the Notes property.
	        get { return Attributes.GetString("Notes"); }
	    }

        public Guid InstructionID
        {
            get
            {
                var instr = GetLatestInstruction();
                // Queries again on every read; Guid.Empty when no instruction is found.
                return instr != null ? ((RegularBusinessObject)instr).UID : Guid.Empty;
            }
        }

        public string InstructionStateName
        {
            get
            {
                var instr = GetLatestInstruction();
                if (instr != null)
                {
                    // The instruction's StateNameResName attribute; an empty string when there is
                    // no instruction.
                    return ((BusinessObject)instr).Attributes.GetString("StateNameResName");
                }
                else
                {
                    return "";
                }
            }
        }

        public Guid DocumentID
		{
			get { return Attributes.GetGuid("DocID"); }
		}

		public Guid InstructionTypeID
		{
			get
			{
				// Takes the first INSTRUCTIONTYPES entry mapped to this operation type and gives
				// Guid.Empty when none is mapped; GetLatestInstruction, by contrast, accepts every
				// mapped type.
				IObjectList iTypes = VocabulariesList["INSTRUCTIONTYPES"];
				IBusinessObject iType = iTypes.FirstOrDefault(x => x.Attributes.GetGuid("OperationID") == OperTypeID);
				return iType == null ? Guid.Empty : iType.Attributes.GetGuid("ID");
			}
		}

		public Guid SubstOperationID
		{
			get { return Attributes.GetGuid("SubstOperationID"); }
		}

		/// <summary>
		/// Builds the item from a DOCOPERATION row, as LoadDocumentOperationWithoutDocument does
		/// with its query result.
		/// </summary>
		public DocOperationItem(DataRow objectData)
			: base(objectData)
		{ }

		public DocOperationItem(long objectID)
			: base(objectID)
		{ }

		/// <summary>
		/// Выболняет поиск поручения в БД по данным документа (без поиска в БЛ)
		/// </summary>
		/// <param name="docOperData">Строка таблицы ДПО</param>
		/// <returns></returns>
		public static DataRow GetLatestInstructionData(Interfaces.Queries.IDataRow docOperData)
		{
			// Works from a raw row rather than a loaded item, reading OperTypeID, DocID and Visor
			// from it, and returns the instruction row itself with no business object and no
			// parent-project substitution.
			Guid operTypeID = docOperData.GetGuid("OperTypeID");
			List<Guid> instrTypes = VocabulariesList["INSTRUCTIONTYPES"].Where(x => x.Attributes.GetGuid("OperationID") == operTypeID).Select(x => x.Attributes.GetGuid("ID")).ToList();
			// No instruction type is mapped to this operation type, so no query is sent.
			if (instrTypes.Count == 0)
			{
				return null;
			}

			DataSet instrsData = null;
			DataSetCallback callback = delegate(DataSet dataSet, Exception exception, ParseDataOptions options)
				{
					// Errors reported to the callback are rethrown to the caller.
					if (exception != null) throw exception;
					instrsData = dataSet;
				};

			GroupConstraint instrConstraint = new GroupConstraint();
			IEntity instrEntity = ((IRepositoryManager) SessionContext.CurrentContext.RepositoryManager).GetEntity("INSTRUCTION");
			IAttribute docIDAttr = instrEntity.GetAttribute("ERCID");
			Guid docID = docOperData.GetGuid("DocID");
			AttributeConstraint docIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, docIDAttr, docID);
			instrConstraint.AddSubConstraint(docIDConstraint);

			IAttribute receiverIDAttr = instrEntity.GetAttribute("ReceiverID");
			Guid receiverID = docOperData.GetGuid("Visor");
			AttributeConstraint receiverIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, receiverIDAttr, receiverID);
			instrConstraint.AddSubConstraint(receiverIDConstraint);

			// Three equality or In sub-constraints are added to one group: document (ERCID),
			// receiver (the row's Visor) and instruction type.
			IAttribute instrTypeAttr = instrEntity.GetAttribute("INSTRUCTIONTYPE");
			// In matches instructions whose type is any of the types mapped to this operation
			// type.
			AttributeConstraint instrTypeConstraint = new AttributeConstraint(ConstraintOperations.In, instrTypeAttr, instrTypes);
			instrConstraint.AddSubConstraint(instrTypeConstraint);

			string condition = TalbeVia.Repository.ConstraintSaver.ConstraintSave(instrConstraint);

			SessionContext.CurrentContext.DataSource.GetObjectsList(instrEntity.Name, -1, -1, GroupAttributes.ListItem, null, condition, null, callback, true);

			long instructionId;
			DataRow instructionRow = null;
			// An empty result yields null, the same as an unmapped operation type.
			if (instrsData.Tables[0].Rows.Count == 0) return null;
			// Keeps the newest instruction by ID, e.g. IDs 12, 40 and 17 select the row with 40.
			instructionId = (long)instrsData.Tables[0].Select().Max(x => x["ID"]);
			instructionRow = instrsData.Tables[0].Select().First(x => (long)x["ID"] == instructionId);
			return instructionRow;
		}

		/// <summary>
		/// Если строка подписания предусматривает исполнение документа, данный метод
		/// вернет связанное с дпо исполнение документа
		/// </summary>
		/// <returns></returns>
		public Instruction GetLatestInstruction()
		{
			// Same type mapping as GetLatestInstructionData, but with this item's own OperTypeID,
			// DocumentID and VisorId.
			List<Guid> instrTypes = VocabulariesList["INSTRUCTIONTYPES"].Where(x => x.Attributes.GetGuid("OperationID") == OperTypeID).Select(x => x.Attributes.GetGuid("ID")).ToList();
			if (instrTypes.Count == 0) {
				return null;
			}

			DataSet instrsData = null;
			DataSetCallback callback = delegate(DataSet dataSet, Exception exception, ParseDataOptions options)
				{
					if (exception != null) throw exception;
					instrsData = dataSet;
				};

			GroupConstraint instrConstraint = new GroupConstraint();
			IEntity instrEntity = ((IRepositoryManager) SessionContext.CurrentContext.RepositoryManager).GetEntity("INSTRUCTION");
			IAttribute docIDAttr = instrEntity.GetAttribute("ERCID");
			AttributeConstraint docIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, docIDAttr, DocumentID);
			instrConstraint.AddSubConstraint(docIDConstraint);

			IAttribute receiverIDAttr = instrEntity.GetAttribute("ReceiverID");
			AttributeConstraint receiverIDConstraint = new AttributeConstraint(ConstraintOperations.Equal, receiverIDAttr, VisorId);
			instrConstraint.AddSubConstraint(receiverIDConstraint);

			IAttribute instrTypeAttr = instrEntity.GetAttribute("INSTRUCTIONTYPE");
			AttributeConstraint instrTypeConstraint = new AttributeConstraint(ConstraintOperations.In, instrTypeAttr, instrTypes);
			instrConstraint.AddSubConstraint(instrTypeConstraint);

			string condition = TalbeVia.Repository.ConstraintSaver.ConstraintSave(instrConstraint);

			SessionContext.CurrentContext.DataSource.GetObjectsList(instrEntity.Name, -1, -1, GroupAttributes.ListItem, null, condition, null, callback, true);

			long instructionId;
			Instruction instruction;
			DataRow instructionRow;
			// An empty result yields null.
			if (instrsData.Tables[0].Rows.Count == 0) return null;
			// Finds the largest ID, then takes the first row that has it.
			instructionId = instrsData.Tables[0].Select().Max(x => x.AsLong("ID"));
			instructionRow = instrsData.Tables[0].Select().First(x => x.AsLong("ID") == instructionId);
			// Turns the row into an Instruction business object; the cast below throws if the
			// object manager returns another type.
			IBusinessObject resultPreCast = ObjectManager.Instance.GetBusinessObject(instructionRow, instrEntity.Name, true);
			instruction = (Instruction)resultPreCast;
			// For an instruction flagged IsCoExecProject, the parent project loaded in ListItem
			// mode is returned instead.
			if (instruction.IsCoExecProject)
			{
				return instruction.GetParentProject(GroupAttributes.ListItem);
			}

			return instruction;
		}

		/// <summary>
		/// Serves child lists only for this object's own entity type, taking them from the
		/// vocabulary lists by child name; any other entity gets null.
		/// </summary>
		protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
		{
			if (entityName != ObjectType)
				return null;
			return CommonUtils.Cast<IModifiableRuntimeObjectList>(VocabulariesLists.Instance[childName], true);
		}

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		//
		// Statics
		//
		/// <summary>
		/// Контекстуальное подписание документа c несколькими типами строки подписания
		/// </summary>
		public static void CreateNonDuplicatedDocumentOperations(long docId, List<Tuple<string, Tuple<Guid, decimal>>> operTypeNameMemberIdPairs)
		{
			// Each tuple holds the operation type name and a pair of member GUID and order number.
			log.Info("CreateNonDuplicatedDocumentOperations. Вход.");
			var isReloadNeeded = false;
			foreach (var operTypesMemberIdPair in operTypeNameMemberIdPairs)
			{
				log.InfoFormat("Create operation for: {0}", operTypesMemberIdPair.Item2);
				var operTypeName = operTypesMemberIdPair.Item1;
				var memberId = operTypesMemberIdPair.Item2.Item1;
				decimal ordNum = operTypesMemberIdPair.Item2.Item2;
				// Looks the row up with a reload first; a null result is what flags the list for
				// reload after the loop.
				var operation = FindDocumentOperation(docId, operTypeName, memberId, true);
				// Creates with change notification off, so the list is flagged at most once after
				// the loop rather than per row.
				NewDocumentOperation(docId, operTypeName, memberId, string.Empty, DocOperationItem.DocOperationState.Executing, -1, false, (long)ordNum);
				if (operation == null)
				{
					isReloadNeeded = true;
				}
			}
			// Set only if at least one lookup returned null.
			if (isReloadNeeded)
			{
				var docOpers = FindDocOpersList(docId);
				if (docOpers != null)
					docOpers.NeedsReload = true;
			}
			log.Info("CreateNonDuplicatedDocumentOperations. Выход.");
		}

		/// <summary>
		/// Queries DOCOPERATION directly by DocID, OperTypeID and Visor instead of using the
		/// document's cached list; the first matching row is returned, or null when there is none.
		/// </summary>
		public static DocOperationItem LoadDocumentOperationWithoutDocument(long documentId, Guid operTypeId, Guid userId)
		{
			DataSet instrsData = null;
			DataSetCallback callback = delegate(DataSet dataSet, Exception exception, ParseDataOptions options)
			{
				// Rethrows errors from the data source.
				if (exception != null) throw exception;
				instrsData = dataSet;
			};

			var entity = ((IRepositoryManager) SessionContext.CurrentContext.RepositoryManager).CurrentRepository.GetEntity("DOCOPERATION");
			var condition = new GroupConstraint();
			condition.AddSubConstraint(new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("DocID"), documentId));
			condition.AddSubConstraint(new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("OperTypeID"), operTypeId));
			condition.AddSubConstraint(new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("Visor"), userId));
			var condStr = ConstraintSaver.ConstraintSave(condition);
			SessionContext.CurrentContext.DataSource.GetObjectsList(entity.Name, -1, -1, GroupAttributes.ListItem, null, condStr, null, callback, true);

			if (instrsData.Tables[0].Rows.Count == 0) return null;
			var instruction = new DocOperationItem(instrsData.Tables[0].Rows[0]);
			return instruction;
		}

		public static DocOperationItem FindDocumentOperation(long docId, string operTypeName, Guid memberId)
		{
			// Looks up without forcing a reload of a list already loaded.
			return FindDocumentOperation(docId, operTypeName, memberId, false);
		}

		public static DocOperationItem FindDocumentOperation(long docId, string operTypeName, Guid memberId, bool reloadIfNeed)
		{
			// Matches both the Visor GUID and the operation type name; the first match is
			// returned.
			var docOpers = FindDocumentOperationImpl(docId, reloadIfNeed, docOper => docOper.VisorId == memberId && docOper.OperTypeName == operTypeName);
			if (docOpers == null || docOpers.Count == 0)
			{
				// Logs the member GUID converted with GuidHelper.ConvertToInt; a missing document
				// and an empty match both end here.
				log.WarnFormat("Не найдена ДПО по документу с id={0}, с id типа Дпо={1}, для пользователя с id={2}.", docId, operTypeName, GuidHelper.ConvertToInt(memberId));
				return null;
			}

			return docOpers.First();
		}

		private static IList<DocOperationItem> FindDocumentOperationImpl(long docId, bool reloadIfNeed,
			Func<DocOperationItem, bool> predicated)
		{
			IModifiableRuntimeObjectList docOperList = FindDocOpersList(docId, reloadIfNeed);
			// Null here means no list or document, as distinct from an empty match list.
			if (docOperList == null)
			{
				log.WarnFormat("Не найден список ДПО документа с ID={0}", docId);
				return null; //Document not found
			}
			// Cast throws if an element of the list is not a DocOperationItem.
			var docOperations = docOperList.Cast<DocOperationItem>().Where(predicated).ToList();
			log.InfoFormat("Найдено {0} ДПО по дуокументу {1}", docOperations.Count, docId);
			return docOperations;
		}
		
		public static bool UpdateOrCreateDocumentOperation(long docId, string operTypeName, Guid memberId,
			DocOperationItem.DocOperationState state, string notes)
		{
			// updateSigned is false here, so a Signed row is left untouched and false is returned.
			return UpdateOrCreateDocumentOperation(docId, operTypeName, memberId, state, notes, false);
		}

		public static bool UpdateOrCreateDocumentOperation(long docId, string operTypeName, Guid memberId,
			DocOperationItem.DocOperationState state, string notes, bool updateSigned)
		{
			// Looks up with a reload so rows created earlier in the session are seen; a missing
			// row is created with the given state and notes.
			DocOperationItem operation = FindDocumentOperation(docId, operTypeName, memberId, true);
			if (operation == null)
			{
				NewDocumentOperation(docId, operTypeName, memberId, notes, state);
				return true;
			}
			// Loads the item in ListItem mode before its state is checked.
			operation.Load("ListItem");
			// false tells the caller nothing was changed because the row is already Signed.
			if (operation.OperState == DocOperationItem.DocOperationState.Signed && !updateSigned)
			{
				return false;
			}
			UpdateDocumentOperation(operation, state, docId, notes);
			return true;
		}

		public static void UpdateDocumentOperation(DocOperationItem docOperation, DocOperationItem.DocOperationState state, long docId, string notes)
		{
			// Saves the row first, then maps its new state to a code for the related operations.
			UpdateDocumentOperation(docOperation, state, notes);
			//
			// Получим новое состояние операции
			//
			int operState = 1;
			// Signed gives 2, Denied gives 3, and any other state keeps 1; e.g. Executing gives 1.
			switch (state)
			{
				case DocOperationState.Signed:
					operState = 2;
					break;
				case DocOperationState.Denied:
					operState = 3;
					break;
				default:
					break;
			}
			// Passes the latest instruction's UID converted with GuidHelper.ConvertToLong as the
			// mail ID, which queries INSTRUCTION again.
			UpdateOperation(docOperation.OperTypeName, operState, docId, GuidHelper.ConvertToLong(docOperation.InstructionID));
		}

		public static void UpdateDocumentOperation(DocOperationItem docOperationItem, DocOperationState state)
		{
			UpdateDocumentOperation(docOperationItem, state, null);
		}
		
		public static void UpdateDocumentOperation(DocOperationItem docOperationItem, DocOperationState state, string notes)
		{
			// Marked is never written to the row; MarkOperationSigned handles it instead.
			if (state == DocOperationState.Marked)
			{
				MarkOperationSigned(docOperationItem);
			}
			else
			{
				docOperationItem.OperState = state;
				// Null notes keep the stored text, while an empty string clears it.
				if (notes != null) docOperationItem.Notes = notes;
				// Stamps the local time as the sign date before saving.
				docOperationItem.SignDate = DateTime.Now;
				docOperationItem.SaveObject();
			}
		}

		public static void MarkOperationSigned(DocOperationItem docOperationItem)
		{
			const string markOperTypeName = "MARKOPERSIGNED";
			// The parent document is required; without it the method throws before anything is
			// signed.
			var docObj = ObjectManager.Instance.FindBusinessObject(docOperationItem.DocumentID, "DOCUMENT");
			if (docObj == null)
			{
				throw new BusinessLayerException(log, "Не найден документ {0}", docOperationItem.DocumentID);
			}
			var doc = CommonUtils.Cast<Document>(docObj);
			var files = doc.Files;
			// The files are brought to Extra mode before each one is signed.
			files.EnsureMode(GroupAttributes.Extra);

			Dictionary<long, byte[]> signatures = null;
			byte[] signature = null;
			// Signatures are created only while security is enabled; otherwise both signature
			// variables stay null and are passed that way.
			if (SecurityContext.Current.Enabled)
			{
				var format = VocabulariesLists.Instance.GetOperTypeSignFormat(markOperTypeName);
				signatures = new Dictionary<long, byte[]>(files.Count);
				foreach (var file in files)
				{
					byte[] userSignature;
					// Any single file that cannot be signed aborts the whole mark with an
					// exception.
					if (!file.CreateSign(format, out userSignature))
					{
						throw new BusinessLayerException(log, "Не удалось получить подпись файла {0}", file.ID);
					}
					signatures.Add(file.ID, userSignature);
				}
				// Combines the per-file signatures into one signature for the MARKOPERSIGNED
				// operation type.
				signature = CreateOperationSignature(GuidHelper.GetGuid(VocabulariesLists.Instance.GetOperTypeIDByName(markOperTypeName)), signatures);
				if (signature == null)
				{
					throw new BusinessLayerException(log, "Не удалось получить подпись операции {0}", markOperTypeName);
				}
			}
			// Both dictionaries carry the latest instruction's UID as their ID value.
			IDictionary<OperationAttribute, object> instructionData = new Dictionary<OperationAttribute, object> { {OperationAttribute.ID, docOperationItem.InstructionID} };
			IDictionary<DocOperationAttribute, object> docOperationData = new Dictionary<DocOperationAttribute, object> { {DocOperationAttribute.ID, docOperationItem.InstructionID} };
			// The row's GUID is converted with GuidHelper.ConvertToInt for the save call.
			BusinessObject.DataSource.SaveDocumentSign(markOperTypeName, GuidHelper.ConvertToInt(docOperationItem.ID), signature, signatures, true, instructionData, docOperationData);
			// The item is marked Deleted in memory and the document's list is flagged, so the next
			// reload-aware lookup refetches it.
			docOperationItem.State = ObjectState.Deleted;
			var operationsList = doc.ObjectList["DOCOPERATIONS"];
			operationsList.NeedsReload = true;
		}

		/// <summary>
		/// Builds a buffer of the operation type GUID followed by the user part of each file
		/// signature in ascending file ID order, then signs it with that type's sign format. For
		/// files 30 and 7 the order is GUID, part of 7, part of 30. Returns null if the user part
		/// of any signature cannot be measured.
		/// </summary>
		public static byte[] CreateOperationSignature(Guid operType, Dictionary<long, byte[]> signatures)
		{
			var toSign = new MemoryStream();
			GuidHelper.WriteGuidToStream(toSign, operType);
			var sortedIds = signatures.Keys.ToList();
			// Sorting makes the buffer independent of the dictionary's key order.
			sortedIds.Sort((x, y) => x.CompareTo(y));
			foreach (var fileId in sortedIds)
			{
				var fileSign = signatures[fileId];
				try
				{
					using (var signInfo = SecurityContext.Current.GetSignInfo(fileSign, false))
					{
						if (signInfo == null)
						{
							log.Warn("Метод Sign, не удалось определить длину пользовательской части");
							return null;
						}
						// Writes only the first UserSignLength bytes of each file signature.
						toSign.Write(fileSign, 0, signInfo.UserSignLength);
					}
				}
				catch (SecurityClientException ex)
				{
					log.Warn("Метод Sign, не удалось определить длину пользовательской части", ex);
					return null;
				}
			}
			
			// The operation type name is looked up again from its ID, converted with
			// GuidHelper.ConvertToLong, to find the sign format.
			var operationName = VocabulariesLists.Instance.GetOperTypeNameByID(GuidHelper.ConvertToLong(operType));

			var operationSignFormat = VocabulariesLists.Instance.GetOperTypeSignFormat(operationName);
			var result = SecurityContext.Current.SignBuffer(toSign.ToArray(), operationSignFormat);

			return result;
		}

		private static void UpdateOperation(string operationTypeName, int operationState, long docId, long mailID = -1)
		{
			// With no REGISTEREDDOCUMENT for this ID the method returns without doing anything.
			var foundDoc = ObjectManager.Instance.FindBusinessObject((CompoundKey) docId, "REGISTEREDDOCUMENT");
			if (foundDoc == null)
				return;
			List<DataRow> foundOperations = null;
			// A mail ID of -1 selects the Find overload without a mail filter.
			if (mailID == -1)
				foundOperations = Operation.Find(docId, operationTypeName, GuidHelper.GetGuid(1));
			else
				foundOperations = Operation.Find(docId, operationTypeName, GuidHelper.GetGuid(1), mailID);
			// Each found operation is updated with its own type name, looked up from its
			// OPERATIONTYPE, and the state code converted by GuidHelper.GetGuid.
			foreach (var foundOperation in foundOperations)
			{
				Operation.Update(foundOperation.AsInt("DatabaseID"), (BusinessObject) foundDoc,
					VocabulariesLists.Instance.GetOperTypeNameByID(foundOperation.AsInt("OPERATIONTYPE")),
					GuidHelper.GetGuid(operationState));
			}
		}
		
		public static IModifiableRuntimeObjectList FindDocOpersList(long docId)
		{
			// Does not reload a list that is already loaded.
			return FindDocOpersList(docId, false);
		}

		public static IModifiableRuntimeObjectList FindDocOpersList(long docId, bool reloadIfNeed)
		{
			var doc = ObjectManager.Instance.FindBusinessObject(docId, "DOCUMENT");
			if (doc != null)
			{
				var reg = (Document) doc;
				// The document is brought to ListItem mode before its DOCOPERATIONS list is read.
				reg.EnsureMode(GroupAttributes.ListItem);

                var oList = reg.ObjectList["DOCOPERATIONS"];

                if (oList == null)
                {
                    log.Warn(string.Format("не найден список ДПО по документу с id={0}", docId));
                }
                else if (oList._GetContent() == null || (reloadIfNeed && oList.NeedsReload))
                {
                    log.WarnFormat("список ДПО ушел на перезагрузку. Content == null = {0}, NeedsReload={1}, reloadIfNeed={2}", (oList._GetContent() == null), oList.NeedsReload, reloadIfNeed);

                    ((IRuntimeObjectList)oList).Load("Operations");
                }

				// When the document exists but has no such list, this returns null as well.
				return (IModifiableRuntimeObjectList)oList;
			}
			log.Warn(string.Format("не найден документ с ДПО, id={0}", docId));
			return null; //Document not found
		}

		//
		//Conditions - Операции без параметров
		//
		public static long NewDocumentOperation(long docId, string operTypeName, Guid memberId)
		{
			// Uses empty notes, Executing state, order -1 and change notification.
			return NewDocumentOperation(docId, operTypeName, memberId, string.Empty, DocOperationState.Executing);
		}

		public static long NewDocumentOperation(long docId, string operTypeName, Guid memberId, int ordNum)
		{
			return NewDocumentOperation(docId, operTypeName, memberId, string.Empty, DocOperationState.Executing, ordNum);
		}

		public static long NewDocumentOperation(long docId, string operTypeName, Guid memberId, string notes, DocOperationState state, int ordNum)
		{
			return NewDocumentOperation(docId, operTypeName, memberId, notes, state, ordNum, true);
		}

		public static long NewDocumentOperation(long docId, string operTypeName, Guid memberId, string notes, DocOperationState state)
		{
			return NewDocumentOperation(docId, operTypeName, memberId, notes, state, -1, true);
		}

		/// <summary>
		/// Core of the overloads: creates the row through the data source and returns its new ID,
		/// then by default flags the document's list for reload.
		/// </summary>
		private static long NewDocumentOperation(long docId, string operTypeName, Guid memberId, string notes, DocOperationState state, int ordNum, bool notificateAboutChange, long mailId = -1)
		{
			long newDocOperId;
			try
			{
				//Тут костыль, созданное поручение(ПДО у пользователя ознакомления) потом не успевает обновится в клиенте
				//поэтому следующий код перезагружает список ДПО
				mailId = Math.Max(mailId, -1);
				newDocOperId = BusinessObject.DataSource.NewDocumentOperation(-1, docId, -1, operTypeName, mailId, (int) state, notes,
					string.Empty, ordNum, -1, string.Empty, GuidHelper.ConvertToLong(memberId));
			}
			catch (Exception ex)
			{
				// Any data source failure is wrapped in BusinessLayerException with the original
				// as inner exception.
				throw new BusinessLayerException("ошибка создания новой ДПО.", ex, log);
			}
			if (notificateAboutChange)
			{
				IModifiableRuntimeObjectList docOpers = FindDocOpersList(docId);
				if (docOpers != null)
					docOpers.NeedsReload = true;
			}
			return newDocOperId;
		}

		/// <summary>
		/// Returns every row not in Executing to Executing, clearing its sign date and notes and
		/// saving it separately; uses the cached list without a reload.
		/// </summary>
		public static void ResetOperationList(long docID)
		{
			IModifiableRuntimeObjectList docOperList = FindDocOpersList(docID);
			if (docOperList == null)
			{
				log.WarnFormat("Не найден список ДПО документа с ID={0}", docID);
			}
			else
			{
				var docOperations = docOperList.Cast<DocOperationItem>().Where(docOper => docOper.OperState != DocOperationState.Executing).ToList();
				if (docOperations.Count == 0)
				{
					log.InfoFormat("В списке ДПО документа с ID={0} нет записей с состоянием, отличным от 'На выполнении'", docID);
				}
				else
				{
					foreach (var docOperation in docOperations)
					{
						docOperation.Attributes["SignDate"] = null;
						docOperation.OperState = DocOperationState.Executing;
						docOperation.Notes = string.Empty;
						docOperation.SaveObject();
					}
				}
			}
		}

		/// <summary>
		/// Deletes by ID under the given operation type name without touching any cached list.
		/// </summary>
		public static void DeleteOperation(Guid docOperationID, string operTypeDeleteObject)
		{
			BusinessObject.DataSource.DeleteObject(docOperationID, "DOCOPERATION", operTypeDeleteObject);
		}

		public void DeleteOperation(IObjectList lst)
		{
			// The delete in the store happens first, so a wrong list type throws only after the
			// row is already gone.
			BusinessObject.DataSource.DeleteObject(ID, "DOCOPERATION", OperTypeDeleteObject);
			var l = lst as ModifiableObjectList;
			if (l != null)
				l.RemoveObject(this);
			else
				throw new Common.Interfaces.Exceptions.LoggedException("Неверный тип списка, должен быть ModifiableObjectList", log);
		}

		/// <summary>
		/// Sends OrdNum straight to the data source under OperTypeEditObject; this method does not
		/// change the local Attributes.
		/// </summary>
		public void UpdateOperationOrder(int ordNum)
		{
			var attrVals = new System.Collections.Specialized.NameValueCollection();
			attrVals.Add("OrdNum", ordNum.ToString());
			BusinessObject.DataSource.UpdateObject(ID, OperTypeEditObject, attrVals);
		}

		/// <summary>
		/// Writes the raw State value the same way, without checking it against DocOperationState.
		/// </summary>
		public void UpdateOperationState(int state)
		{
			var attrVals = new System.Collections.Specialized.NameValueCollection();
			attrVals.Add("State", state.ToString());
			BusinessObject.DataSource.UpdateObject(ID, OperTypeEditObject, attrVals);
		}

		/// <summary>
		/// The values are stored in the State attribute.
		/// </summary>
		public enum DocOperationState
		{
			Executing = 1,	//На выполнении
			Signed = 2,		//Выполнено
			Marked = 3,		//Отмечено об ознакомлении
			Denied = 4		//Отменено
		}
	}
}
