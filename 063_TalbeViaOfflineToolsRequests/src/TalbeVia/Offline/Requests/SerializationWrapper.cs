/*
 * Gives the DataContractSerializer one fixed root type whose single member can hold any request or
 * result, and lists the concrete types that member may carry at run time. Serializer builds every
 * serializer from this type, so both directions of the wire format depend on it.
 */
using System;
using System.Runtime.Serialization;

using TalbeVia.CommonTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Tools.Requests;
using ObdeRa.Requests;

namespace TalbeVia.Offline.Requests {
    // Because Object is declared as object, the serializer accepts only runtime types named in
    // these KnownType attributes, plus the primitive types it knows by itself. A request or result
    // type missing from the list makes Serialize or Deserialize fail, and Serializer reports that
    // as a SerializerException. The order of the attributes has no effect. DataContract takes the
    // root element name from the class name and the contract namespace from the CLR namespace, so
    // renaming or moving the class changes the XML, and bytes written before the change no longer
    // read.
    [KnownType(typeof(GetFilterRequest))]
    [KnownType(typeof(GetReportsRequest))]
    [KnownType(typeof(LockObjectRequest))]
    [KnownType(typeof(MoveDocumentRequest))]
    [KnownType(typeof(GetReportParametersRequest))]
    [DataContract]
    [KnownType(typeof(AddViewerRequest))]
    [KnownType(typeof(long[]))]
    [KnownType(typeof(CheckMainRightRequest))]
    [KnownType(typeof(CheckMemberRightRequest))]
    [KnownType(typeof(CreateDocumentShortcutRequest))]
    [KnownType(typeof(CreateFilterRequest))]
    [KnownType(typeof(CreateMailRuleRequest))]
    [KnownType(typeof(CreateMany2ManyRequest))]
    [KnownType(typeof(CreateObjectRequest))]
    [KnownType(typeof(DeleteCascadeInstructionRequest))]
    [KnownType(typeof(DeleteDocumentRequest))]
    [KnownType(typeof(DeleteFileRequest))]
    [KnownType(typeof(DeleteFilterParametersRequest))]
    [KnownType(typeof(DeleteFilterRequest))]
    [KnownType(typeof(DeleteMailRuleRequest))]
    [KnownType(typeof(DeleteMany2ManyRequest))]
    [KnownType(typeof(DeleteObjectRequest))]
    [KnownType(typeof(DeleteVersionRequest))]
    [KnownType(typeof(ExecuteMailRuleRequest))]
    [KnownType(typeof(ExportDocumentToXmlRequest))]
    [KnownType(typeof(RegisterDocumentFromXmlRequest))]
    [KnownType(typeof(ExportVocabularyToXmlRequest))]
    [KnownType(typeof(FindNamesBySubstringRequest))]
    [KnownType(typeof(GetDocumentRequest))]
    [KnownType(typeof(GetInstructionsCountRequest))]
    [KnownType(typeof(GetMailRuleRequest))]
    [KnownType(typeof(GetObjectsCountRequest))]
    [KnownType(typeof(GetObjectTypeNameRequest))]
    [KnownType(typeof(GetParameterValuesListRequest))]
    [KnownType(typeof(GetReportLanguagesRequest))]
    [KnownType(typeof(CheckActionRightsRequest))]
    [KnownType(typeof(LockFilesForVersionsRequest))]
    [KnownType(typeof(MoveDocumentToArchiveRequest))]
    [KnownType(typeof(MoveNoticeToArchiveRequest))]
    [KnownType(typeof(NewDocumentOperationRequest))]
    [KnownType(typeof(OperInstructionRequest))]
    [KnownType(typeof(RemoveViewerRequest))]
    [KnownType(typeof(RestoreDocumentFromArchiveRequest))]
    [KnownType(typeof(ReviewObjectChangedRequest))]
    [KnownType(typeof(SaveInstructionRequest))]
    [KnownType(typeof(SendInstructionRequest))]
    [KnownType(typeof(SendInstructionProjectToMailClientRequest))]
    [KnownType(typeof(UnlockObjectRequest))]
    [KnownType(typeof(UpdateFilterRequest))]
    [KnownType(typeof(UpdateInstructionRequest))]
    [KnownType(typeof(UpdateInstructionsOrderRequest))]
    [KnownType(typeof(UpdateMailRuleRequest))]
    [KnownType(typeof(UpdateObjectRequest))]
    [KnownType(typeof(SaveOperationToLogRequest))]
    [KnownType(typeof(XmlRequest))]
    [KnownType(typeof(GetFolderInstructionsCountRequest))]
    [KnownType(typeof(System.Data.DataSet))]
    [KnownType(typeof(CompoundKey))]
    [KnownType(typeof(ReportParameters))]
    [KnownType(typeof(ProcessRequestResult))]
    [KnownType(typeof(RequestResult))]
    [KnownType(typeof(FilterData))]
    [KnownType(typeof(MailRuleData))]
    [KnownType(typeof(GetInstructionsListRequest))]
    [KnownType(typeof(CreateReportRequest))]
    internal class SerializationWrapper {
        // Written as the element named Object, and the value may be null. Renaming this property
        // changes the XML contract in the same way as renaming the class.
        [DataMember]
        public object Object { get; set; }
    }
}
