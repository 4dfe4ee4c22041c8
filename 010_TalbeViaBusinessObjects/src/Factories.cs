/*
 * Maps upper-case entity keys to builders that turn a DataRow into a runtime business object. The
 * class-level attributes pair each key string with one private nested factory type, and each
 * factory's Create passes the row straight to one business-object constructor. Because the nested
 * factories are private, outside code cannot name them and can reach them only through the Type
 * objects stored in these attributes. Several keys share one object type, and some keys map to
 * factories that return null instead of an object. The factories hold no fields, so a single
 * instance can serve any number of rows.
 */
namespace TalbeVia.BusinessObjects
{
	using System.Data;
	using TalbeVia.BusinessObjects.Interfaces;
	using TalbeVia.BusinessObjects.Utils;

	// Each attribute is the only link in this code between a key and its builder. Adding an entity
	// takes two steps: a nested class implementing IBusinessObjectBuilder and an attribute here
	// naming it with typeof. A nested factory that no attribute names is never referenced by this
	// code. Keys are spelled in upper case with no separators, for example
	// "TASKDOCUMENTSHEAFTYPE". The Type argument must name a class nested in Factories, written as
	// Factories.XFactory.
	[EntityObjectFactory("ARCHIVEDOCUMENTSEARCHFOLDER", typeof(Factories.ARCHIVEDOCUMENTSEARCHFOLDERFactory))]
	[EntityObjectFactory("RIGHTOBJECT", typeof(Factories.RIGHTOBJECTFactory))]
	[EntityObjectFactory("TYPERESOLUTION", typeof(Factories.TYPERESOLUTIONFactory))]
	[EntityObjectFactory("INSTRUCTIONFOLDER", typeof(Factories.INSTRUCTIONFOLDERFactory))]
	[EntityObjectFactory("CONSOLIDATEDINSTRUCTIONFOLDER", typeof(Factories.CONSOLIDATEDINSTRUCTIONFOLDERFactory))]
	[EntityObjectFactory("ABSTRACTINSTRUCTIONFOLDER", typeof(Factories.ABSTRACTINSTRUCTIONFOLDERFactory))]
	[EntityObjectFactory("CARDDESCRIBED", typeof(Factories.CARDDESCRIBEDFactory))]
	[EntityObjectFactory("TASKTYPE", typeof(Factories.TASKTYPEFactory))]
	[EntityObjectFactory("ABSTRACTSEARCHFOLDER", typeof(Factories.ABSTRACTSEARCHFOLDERFactory))]
	[EntityObjectFactory("TABLE", typeof(Factories.TABLEFactory))]
	[EntityObjectFactory("USERFORCODING", typeof(Factories.USERFORCODINGFactory))]
	[EntityObjectFactory("ARCHIVECONSOLIDATEDJOURNAL", typeof(Factories.ARCHIVECONSOLIDATEDJOURNALFactory))]
	[EntityObjectFactory("ARCHIVEJOURNAL", typeof(Factories.ARCHIVEJOURNALFactory))]
	[EntityObjectFactory("REGISTEREDDOCUMENT", typeof(Factories.REGISTEREDDOCUMENTFactory))]
	[EntityObjectFactory("DOCUMENT", typeof(Factories.DOCUMENTFactory))]
	[EntityObjectFactory("REGISTEREDARCHIVEDOCUMENT", typeof(Factories.REGISTEREDARCHIVEDOCUMENTFactory))]
	[EntityObjectFactory("NOTDELETEDDOCUMENT", typeof(Factories.NOTDELETEDDOCUMENTFactory))]
	[EntityObjectFactory("NOTE", typeof(Factories.NOTEFactory))]
	[EntityObjectFactory("CONSOLIDATEDJOURNAL", typeof(Factories.CONSOLIDATEDJOURNALFactory))]
	[EntityObjectFactory("DOCUMENTCOPY", typeof(Factories.DOCUMENTCOPYFactory))]
	[EntityObjectFactory("DEPUTY", typeof(Factories.DEPUTYFactory))]
	[EntityObjectFactory("DOCUMENTNAMERECOGNITION", typeof(Factories.DOCUMENTNAMERECOGNITIONFactory))]
	[EntityObjectFactory("DOCUMENTSEARCHFOLDER", typeof(Factories.DOCUMENTSEARCHFOLDERFactory))]
	[EntityObjectFactory("INSTRUCTION", typeof(Factories.INSTRUCTIONFactory))]
	[EntityObjectFactory("MAILRULE", typeof(Factories.MAILRULEFactory))]
	[EntityObjectFactory("SPECIALLISTS", typeof(Factories.SPECIALLISTSFactory))]
	[EntityObjectFactory("TASKDOCUMENTSHEAF", typeof(Factories.TASKDOCUMENTSHEAFFactory))]
	[EntityObjectFactory("TASKDOCUMENTSHEAFTYPE", typeof(Factories.TASKDOCUMENTSHEAFTYPEFactory))]
	[EntityObjectFactory("TASK", typeof(Factories.TASKFactory))]
	[EntityObjectFactory("TASKEXECUTOR", typeof(Factories.TASKEXECUTORFactory))]
	[EntityObjectFactory("TASKVERSION", typeof(Factories.TASKVERSIONFactory))]
	[EntityObjectFactory("FILTER", typeof(Factories.FILTERFactory))]
	[EntityObjectFactory("ABSTRACTJOURNAL", typeof(Factories.ABSTRACTJOURNALFactory))]
	[EntityObjectFactory("OPENVOCABULARY", typeof(Factories.OPENVOCABULARYFactory))]
	[EntityObjectFactory("CITIZEN", typeof(Factories.CITIZENFactory))]
	[EntityObjectFactory("USER", typeof(Factories.USERFactory))]
	[EntityObjectFactory("SYSTEMMEMBERLIST", typeof(Factories.SYSTEMMEMBERLISTFactory))]
	[EntityObjectFactory("DOCOPERATION", typeof(Factories.DOCOPERATIONFactory))]
	[EntityObjectFactory("DOCOPERATIONVOC", typeof(Factories.DOCOPERATIONVOCFactory))]
	[EntityObjectFactory("DOCUMENTSHORTCUT", typeof(Factories.DOCUMENTSHORTCUTFactory))]
	[EntityObjectFactory("OBJECTSTRUCT", typeof(Factories.OBJECTSTRUCTFactory))]
	[EntityObjectFactory("NAMESLIST", typeof(Factories.NAMESLISTFactory))]
	[EntityObjectFactory("CURRENTUSER", typeof(Factories.CURRENTUSERFactory))]
	[EntityObjectFactory("DOCUMENTFILE", typeof(Factories.DOCUMENTFILEFactory))]
	[EntityObjectFactory("DOCUMENTPROJECTFOLDER", typeof(Factories.DOCUMENTPROJECTFOLDERFactory))]
	[EntityObjectFactory("DOCUMENTSHEAF", typeof(Factories.DOCUMENTSHEAFFactory))]
	[EntityObjectFactory("VERSION", typeof(Factories.VERSIONFactory))]
	[EntityObjectFactory("FILTERCONDITION", typeof(Factories.FILTERCONDITIONFactory))]
	[EntityObjectFactory("CARD", typeof(Factories.CARDFactory))]
	[EntityObjectFactory("INSTRUCTIONSHEAF", typeof(Factories.INSTRUCTIONSHEAFFactory))]
	[EntityObjectFactory("INSTRUCTIONSHEAFTYPE", typeof(Factories.INSTRUCTIONSHEAFTYPEFactory))]
	[EntityObjectFactory("JOURNAL", typeof(Factories.JOURNALFactory))]
	[EntityObjectFactory("OPERATION", typeof(Factories.OPERATIONFactory))]
	[EntityObjectFactory("DOCUMENTSHEAFTYPE", typeof(Factories.DOCUMENTSHEAFTYPEFactory))]
	[EntityObjectFactory("VOCABULARIESLIST", typeof(Factories.VOCABULARIESLISTFactory))]
	[EntityObjectFactory("ORGANIZATION", typeof(Factories.ORGANIZATIONFactory))]
	[EntityObjectFactory("BANK", typeof(Factories.BANKFactory))]
	[EntityObjectFactory("VOCABULARYTREENODE", typeof(Factories.VOCABULARYTREENODEFactory))]
	public static class Factories
	{
		// Like every factory below, this holds no state and has only the implicit parameterless
		// constructor, so it can be created from its Type without arguments.
		private sealed class TASKTYPEFactory : IBusinessObjectBuilder
		{
			/// <summary>
			/// Builds a new object on each call, so two rows never share one result. Create does no
			/// checking of its own; the row goes unchanged to the constructor.
			/// </summary>
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new TaskType(objectData);
			}
		}
	// This factory and the two that follow all build an InstructionFolder, so callers cannot tell
	// from the runtime type which of the three keys produced an object.
	private sealed class INSTRUCTIONFOLDERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new InstructionFolder(objectData);
			}
		}
	// Same result type as INSTRUCTIONFOLDER; any difference between the two keys has to come from
	// the row's contents, not from this factory.
	private sealed class CONSOLIDATEDINSTRUCTIONFOLDERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new InstructionFolder(objectData);
			}
		}
	// The third key that yields an InstructionFolder, which here is built directly from the row
	// like the others.
	private sealed class ABSTRACTINSTRUCTIONFOLDERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new InstructionFolder(objectData);
			}
		}
	// Returns null for every row, so a caller that asks for this key gets no object and has to
	// cope with a null result.
	private sealed class CARDDESCRIBEDFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return null;
			}
		}
	// Returns null whatever the row holds, even though the non-abstract journal keys below build
	// real journal objects.
	private sealed class ABSTRACTJOURNALFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return null;
			}
		}
	// Unlike the abstract instruction folder and abstract journal keys, this abstract key builds a
	// real object, an AbstractSearchFolder.
	private sealed class ABSTRACTSEARCHFOLDERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new AbstractSearchFolder(objectData);
			}
		}
	// The key TABLE is matched to the AbstractTable type.
	private sealed class TABLEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new AbstractTable(objectData);
			}
		}
	// The USERFORCODING key yields an AccessUser, not a vocabulary entry like the USER key further
	// down.
	private sealed class USERFORCODINGFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new AccessUser(objectData);
			}
		}
	// The archive and non-archive consolidated journals are built as two separate types.
	private sealed class ARCHIVECONSOLIDATEDJOURNALFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new ArchiveConsolidatedJournal(objectData);
			}
		}
	private sealed class ARCHIVEJOURNALFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new ArchiveJournal(objectData);
			}
		}
	// This and the three factories after it (DOCUMENT, REGISTEREDARCHIVEDOCUMENT,
	// NOTDELETEDDOCUMENT) all build a Document from the row.
	private sealed class REGISTEREDDOCUMENTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Document(objectData);
			}
		}
	private sealed class DOCUMENTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Document(objectData);
			}
		}
	// An archive document gets no archive-specific type, unlike the journals and search folders,
	// which do.
	private sealed class REGISTEREDARCHIVEDOCUMENTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Document(objectData);
			}
		}
	// The "not deleted" key still builds a plain Document; nothing in this factory inspects the
	// row for a deleted state.
	private sealed class NOTDELETEDDOCUMENTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Document(objectData);
			}
		}
	// NOTE produces a NoteData object.
	private sealed class NOTEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new NoteData(objectData);
			}
		}
	private sealed class CONSOLIDATEDJOURNALFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new ConsolidatedJournal(objectData);
			}
		}
	// Archive document search folders get their own type, separate from the DocumentSearchFolder
	// built for DOCUMENTSEARCHFOLDER.
	private sealed class ARCHIVEDOCUMENTSEARCHFOLDERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new ArchiveDocumentSearchFolder(objectData);
			}
		}
	private sealed class DOCUMENTCOPYFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocumentCopy(objectData);
			}
		}
	private sealed class DEPUTYFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Deputy(objectData);
			}
		}
	// Returns null for any input row; no object type is bound to this key.
	private sealed class DOCUMENTNAMERECOGNITIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return null;
			}
		}
	private sealed class DOCUMENTSEARCHFOLDERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocumentSearchFolder(objectData);
			}
		}
	private sealed class INSTRUCTIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Instruction(objectData);
			}
		}
	private sealed class MAILRULEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new MailRule(objectData);
			}
		}
	// Returns null regardless of the row, like the other factories whose keys name lists.
	private sealed class SPECIALLISTSFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return null;
			}
		}
	private sealed class TASKDOCUMENTSHEAFFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new TaskDocumentSheaf(objectData);
			}
		}
	private sealed class TASKDOCUMENTSHEAFTYPEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new TaskDocumentSheafType(objectData);
			}
		}
	// The TASK key builds a TaskInfo, while the related task keys build types named after the key.
	private sealed class TASKFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new TaskInfo(objectData);
			}
		}
	private sealed class TASKEXECUTORFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new TaskExecutor(objectData);
			}
		}
	private sealed class TASKVERSIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new TaskVersion(objectData);
			}
		}
	private sealed class FILTERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Filter(objectData);
			}
		}
	// TYPERESOLUTION and OPENVOCABULARY both build a plain VocabularyEntry from the row.
	private sealed class TYPERESOLUTIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VocabularyEntry(objectData);
			}
		}
	private sealed class OPENVOCABULARYFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VocabularyEntry(objectData);
			}
		}
	// CITIZEN and USER both build a VersionedVocabularyEntry, the versioned form of the entry
	// built for TYPERESOLUTION and OPENVOCABULARY.
	private sealed class CITIZENFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VersionedVocabularyEntry(objectData);
			}
		}
	private sealed class USERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VersionedVocabularyEntry(objectData);
			}
		}
	// Builds a VocabularyMember rather than a vocabulary entry.
	private sealed class SYSTEMMEMBERLISTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VocabularyMember(objectData);
			}
		}
	// DOCOPERATION and DOCOPERATIONVOC build two distinct types, an item and its vocabulary.
	private sealed class DOCOPERATIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocOperationItem(objectData);
			}
		}
	private sealed class DOCOPERATIONVOCFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocOperationVoc(objectData);
			}
		}
	private sealed class DOCUMENTSHORTCUTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocumentShortcut(objectData);
			}
		}
	// The OBJECTSTRUCT key is matched to the SignatureVersion type.
	private sealed class OBJECTSTRUCTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new SignatureVersion(objectData);
			}
		}
	// Returns null for every row; no object is built for this key.
	private sealed class NAMESLISTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return null;
			}
		}
	private sealed class RIGHTOBJECTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new RightObject(objectData);
			}
		}
	// Returns null whatever the row, so this key yields no runtime object from this factory.
	private sealed class CURRENTUSERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return null;
			}
		}
	private sealed class DOCUMENTFILEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocumentFile(objectData);
			}
		}
	private sealed class DOCUMENTPROJECTFOLDERFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocumentProjectFolder(objectData);
			}
		}
	private sealed class DOCUMENTSHEAFFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocumentSheaf(objectData);
			}
		}
	// The VERSION key builds a FileVersion, which is distinct from the TaskVersion and
	// SignatureVersion types built for other keys.
	private sealed class VERSIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new FileVersion(objectData);
			}
		}
	private sealed class FILTERCONDITIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new FilterCondition(objectData);
			}
		}
	// The CARD key builds a FlexibleCard, while the related CARDDESCRIBED key returns null.
	private sealed class CARDFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new FlexibleCard(objectData);
			}
		}
	private sealed class INSTRUCTIONSHEAFFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new InstructionSheaf(objectData);
			}
		}
	private sealed class INSTRUCTIONSHEAFTYPEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new InstructionSheafType(objectData);
			}
		}
	private sealed class JOURNALFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Journal(objectData);
			}
		}
	private sealed class OPERATIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new Operation(objectData);
			}
		}
	private sealed class DOCUMENTSHEAFTYPEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new DocumentSheafType(objectData);
			}
		}
	// Returns null for every row, consistent with the other list-named keys above.
	private sealed class VOCABULARIESLISTFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return null;
			}
		}
	// ORGANIZATION and BANK both build a VocabularyOrganizationEntry, so the two keys give results
	// of one runtime type.
	private sealed class ORGANIZATIONFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VocabularyOrganizationEntry(objectData);
			}
		}
	private sealed class BANKFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VocabularyOrganizationEntry(objectData);
			}
		}
	// Last of the keyed builders; like the others it makes a fresh VocabularyTreeNode from the row
	// on each call.
	private sealed class VOCABULARYTREENODEFactory: IBusinessObjectBuilder
		{
			public IRuntimeBusinessObject Create(DataRow objectData)
			{
				return new VocabularyTreeNode(objectData);
			}
		}
	}
}
