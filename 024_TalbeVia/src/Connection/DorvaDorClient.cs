using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;

namespace TalbeVia.Connection
{
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class DorvaDorClient : System.ServiceModel.ClientBase<TalbeVia.CommonTypes.IDorvaDor>, TalbeVia.CommonTypes.IDorvaDor, TalbeVia.Common.Interfaces.ICoreService, TalbeVia.Common.Interfaces.IRepositoryServer, TalbeVia.Common.Interfaces.IAuthorization, TalbeVia.Common.Interfaces.Discovery.IDiscovery {
        public DorvaDorClient() {
        }
        
        public DorvaDorClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public DorvaDorClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DorvaDorClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DorvaDorClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.IO.Stream GetJournalsListStreamed(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.JournalType journalType, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetJournalsListStreamed(sessionGuid, journalType, groupAttributes, members, constraint, format);
        }
        
        public System.Version ProductVersion {
            get {
                return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).ProductVersion;
            }
        }
        
        public System.Nullable<System.DateTime> LicencedDate {
            get {
                return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).LicencedDate;
            }
        }
        
        public void SetSessionParams(System.Guid sessionID, TalbeVia.CommonTypes.SessionParameters paramType, string value) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SetSessionParams(sessionID, paramType, value);
        }
        
        public bool CloseSession(System.Guid sessionGuid) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CloseSession(sessionGuid);
        }
        
        public TalbeVia.CommonTypes.ServerResult CancelRequest(long requestID, System.Guid sessionGuid) {
            return base.Channel.CancelRequest(requestID, sessionGuid);
        }
        
        public bool Ping() {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).Ping();
        }
        
        public bool PingSession(System.Guid sessionGuid) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).PingSession(sessionGuid);
        }
        
        public string GetObjectsList(System.Guid sessionGuid, string objectType, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, System.Collections.Generic.Dictionary<string, TalbeVia.Common.Interfaces.CommonTypes.ChildLoadMode> childModes, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options) {
            return base.Channel.GetObjectsList(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options);
        }
        
        public System.IO.Stream GetObjectsListStreamed(System.Guid sessionGuid, string objectType, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, System.Collections.Generic.Dictionary<string, TalbeVia.Common.Interfaces.CommonTypes.ChildLoadMode> childModes, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetObjectsListStreamed(sessionGuid, objectType, startPosition, itemCount, groupAttributes, members, constraint, childModes, options, format);
        }
        
        public long GetObjectsCount(System.Guid sessionGuid, string objectType, string constraint) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetObjectsCount(sessionGuid, objectType, constraint);
        }
        
        public string GetJournalsList(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.JournalType journalType, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint) {
            return base.Channel.GetJournalsList(sessionGuid, journalType, groupAttributes, members, constraint);
        }
        
        public long GetDocumentsCount(System.Guid sessionGuid, long journalID, string constraint) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetDocumentsCount(sessionGuid, journalID, constraint);
        }
        
        public string GetDocumentsList(System.Guid sessionGuid, int journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, TalbeVia.CommonTypes.ServerTypes.DocumentType docType, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options) {
            return base.Channel.GetDocumentsList(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType, options);
        }
        
        public System.IO.Stream GetDocumentsListStreamed(System.Guid sessionGuid, long journalID, int startPosition, int itemCount, bool isSearchFolder, bool skipFullTextSearch, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, TalbeVia.CommonTypes.ServerTypes.DocumentType docType, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetDocumentsListStreamed(sessionGuid, journalID, startPosition, itemCount, isSearchFolder, skipFullTextSearch, groupAttributes, members, constraint, docType, options, format);
        }
        
        public string GetDocument(System.Guid sessionGuid, long documentTypeID, long documentID, TalbeVia.CommonTypes.ServerTypes.DocumentType documentType, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, bool disableLogging) {
            return base.Channel.GetDocument(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging);
        }
        
        public System.IO.Stream GetDocumentStreamed(System.Guid sessionGuid, long documentTypeID, long documentID, TalbeVia.CommonTypes.ServerTypes.DocumentType documentType, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, bool disableLogging, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetDocumentStreamed(sessionGuid, documentTypeID, documentID, documentType, groupAttributes, members, disableLogging, format);
        }
        
        public TalbeVia.CommonTypes.FilterData GetFilter(System.Guid sessionGuid, int filterID) {
            return base.Channel.GetFilter(sessionGuid, filterID);
        }
        
        public long CreateFilter(System.Guid sessionGuid, TalbeVia.CommonTypes.FilterData filter) {
            return base.Channel.CreateFilter(sessionGuid, filter);
        }
        
        public void UpdateFilter(System.Guid sessionGuid, int filterID, TalbeVia.CommonTypes.FilterData filter) {
            base.Channel.UpdateFilter(sessionGuid, filterID, filter);
        }
        
        public void DeleteFilter(System.Guid sessionGuid, int filterObjID) {
            base.Channel.DeleteFilter(sessionGuid, filterObjID);
        }
        
        public void UpdateInstruction(System.Guid sessionGuid, long instructionID, System.Collections.Generic.IDictionary<string, object> members) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).UpdateInstruction(sessionGuid, instructionID, members);
        }
        
        public TalbeVia.Common.Interfaces.CommonTypes.ServerTypes.SendMailResult SendInstruction(System.Guid sessionGuid, TalbeVia.CommonTypes.InstructionDataSet instruction, TalbeVia.CommonTypes.ServerTypes.InstructionEditType mode) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SendInstruction(sessionGuid, instruction, mode);
        }
        
        public bool SendInstructionProjectToMailClient(System.Guid sessionGuid, TalbeVia.CommonTypes.InstructionDataSet instruction) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SendInstructionProjectToMailClient(sessionGuid, instruction);
        }
        
        public TalbeVia.Common.Interfaces.CommonTypes.ServerTypes.SaveMailResult SaveInstruction(System.Guid sessionGuid, TalbeVia.CommonTypes.InstructionDataSet instruction, TalbeVia.CommonTypes.ServerTypes.InstructionEditType mode) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SaveInstruction(sessionGuid, instruction, mode);
        }
        
        public TalbeVia.Common.Interfaces.CommonTypes.ServerTypes.OperMailResult OperInstruction(System.Guid sessionGuid, TalbeVia.CommonTypes.InstructionDataSet instruction, TalbeVia.CommonTypes.ServerTypes.InstructionEditType mode, TalbeVia.CommonTypes.ServerTypes.InstructionEditTypeOptions options) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).OperInstruction(sessionGuid, instruction, mode, options);
        }
        
        public TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchResult ExecuteBatch(TalbeVia.Common.Interfaces.CommonTypes.Batches.BatchRequest request) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).ExecuteBatch(request);
        }
        
        public string GetObjectTypeName(System.Guid sessionGuid, long objectID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetObjectTypeName(sessionGuid, objectID);
        }

        public string GetFiltersList(System.Guid sessionGuid, long journalID, long userID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members) {
            return base.Channel.GetFiltersList(sessionGuid, journalID, userID, groupAttributes, members);
        }

        public System.IO.Stream GetFiltersListStreamed(System.Guid sessionGuid, long journalID, long userID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetFiltersListStreamed(sessionGuid, journalID, userID, groupAttributes, members, format);
        }

        public byte[] GetFile(System.Guid sessionGuid, int fileID) {
            return base.Channel.GetFile(sessionGuid, fileID);
        }
        
        public System.IO.Stream GetFileStream(System.Guid sessionGuid, long fileID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetFileStream(sessionGuid, fileID);
        }
        
        public System.Collections.Generic.IList<TalbeVia.Common.Interfaces.Discovery.EndpointMetadata> Find(TalbeVia.Common.Interfaces.Discovery.FindCriteria criteria) {
            return ((TalbeVia.Common.Interfaces.Discovery.IDiscovery)base.Channel).Find(criteria);
        }
        
        public string GetFileVersionsList(System.Guid sessionGuid, int fileID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members) {
            return base.Channel.GetFileVersionsList(sessionGuid, fileID, groupAttributes, members);
        }
        
        public System.IO.Stream GetFileVersionsListStreamed(System.Guid sessionGuid, int fileID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetFileVersionsListStreamed(sessionGuid, fileID, groupAttributes, members, format);
        }
        
        public int AddFileToDocument(System.Guid sessionGuid, long documentID, long fileTypeID, string name, byte[] content) {
            return base.Channel.AddFileToDocument(sessionGuid, documentID, fileTypeID, name, content);
        }
        
        public int AddVersionToFile(System.Guid sessionGuid, int fileID, byte[] content) {
            return base.Channel.AddVersionToFile(sessionGuid, fileID, content);
        }
        
        public TalbeVia.Common.Interfaces.CommonTypes.AddFileResponse AddFileToDocumentStreamed(TalbeVia.Common.Interfaces.CommonTypes.AddFileToDocumentParams prms) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).AddFileToDocumentStreamed(prms);
        }
        
        public TalbeVia.Common.Interfaces.CommonTypes.AddFileResponse AddVersionToFileStreamed(TalbeVia.Common.Interfaces.CommonTypes.AddVersionToFileParams prms) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).AddVersionToFileStreamed(prms);
        }
        
        public long RegisterDocument(System.Guid sessionGuid, long documentTypeID, long journalID, System.Collections.Generic.IDictionary<string, object> members) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).RegisterDocument(sessionGuid, documentTypeID, journalID, members);
        }
        
        public void UpdateDocument(System.Guid sessionGuid, long documentID, TalbeVia.CommonTypes.ServerTypes.DocumentType documentType, System.Collections.Generic.IDictionary<string, object> members) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).UpdateDocument(sessionGuid, documentID, documentType, members);
        }
        
        public string GetFileSignsList(System.Guid sessionGuid, long fileID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint) {
            return base.Channel.GetFileSignsList(sessionGuid, fileID, groupAttributes, members, constraint);
        }
        
        public System.IO.Stream GetFileSignsListStreamed(System.Guid sessionGuid, long fileID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetFileSignsListStreamed(sessionGuid, fileID, groupAttributes, members, constraint, format);
        }

        public string GetInstructionsList(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.InstructionType instructionType, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging) {
            return IDorvaDorExtenders.GetInstructionsList(base.Channel, sessionGuid, instructionType, startPosition, itemCount, groupAttributes, members, constraint, default(GetListOptions), disableLogging);
        }
        
        public string GetInstructionsList(System.Guid sessionGuid, int folderID, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging) {
            return IDorvaDorExtenders.GetInstructionsList(base.Channel, sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, default(GetListOptions), disableLogging);
        }
        
        public string GetInstructionsList(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.InstructionType instructionType, int folderID, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options, bool disableLogging) {
            return base.Channel.GetInstructionsList(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging);
        }
        
        public System.IO.Stream GetInstructionsListStreamed(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.InstructionType instructionType, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging) {
            return IDorvaDorExtenders.GetInstructionsListStreamed(base.Channel, sessionGuid, instructionType, startPosition, itemCount, groupAttributes, members, constraint, default(GetListOptions), disableLogging);
        }
        
        public System.IO.Stream GetInstructionsListStreamed(System.Guid sessionGuid, int folderID, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging) {
            return IDorvaDorExtenders.GetInstructionsListStreamed(base.Channel, sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, default(GetListOptions), disableLogging);
        }
        
        public System.IO.Stream GetInstructionsListStreamed(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.InstructionType instructionType, long folderID, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options, bool disableLogging, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetInstructionsListStreamed(sessionGuid, instructionType, folderID, startPosition, itemCount, groupAttributes, members, constraint, options, disableLogging, format);
        }
        
        public int GetFolderInstructionsCount(System.Guid sessionGuid, long folderID, string constraint) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetFolderInstructionsCount(sessionGuid, folderID, constraint);
        }
        
        public int GetInstructionsCount(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.InstructionType instructionType, long documentID, string constraint) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetInstructionsCount(sessionGuid, instructionType, documentID, constraint);
        }
        
        public long GetUnreadInstructionsCount(System.Guid sessionGuid, TalbeVia.CommonTypes.ServerTypes.InstructionType instructionType, long folderID) {
            return base.Channel.GetUnreadInstructionsCount(sessionGuid, instructionType, folderID);
        }
        
        public string GetTask(System.Guid sessionGuid, long instructionID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members) {
            return base.Channel.GetTask(sessionGuid, instructionID, groupAttributes, members);
        }
        
        public string GetInstruction(System.Guid sessionGuid, long instructionID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, bool disableLogging) {
            return base.Channel.GetInstruction(sessionGuid, instructionID, groupAttributes, members, disableLogging);
        }
        
        public System.IO.Stream GetInstructionStreamed(System.Guid sessionGuid, long instructionID, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format, bool disableLogging) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetInstructionStreamed(sessionGuid, instructionID, groupAttributes, members, format, disableLogging);
        }
        
        public void UpdateObject(System.Guid sessionGuid, string operationTypeName, long objectID, TalbeVia.CommonTypes.VersionOption version, System.Collections.Generic.IDictionary<string, object> members) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).UpdateObject(sessionGuid, operationTypeName, objectID, version, members);
        }
        
        public void UpdateObjectWithType(System.Guid sessionGuid, string operationTypeName, string objectType, TalbeVia.CommonTypes.VersionOption version, System.Collections.Generic.IDictionary<string, object> members) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).UpdateObjectWithType(sessionGuid, operationTypeName, objectType, version, members);
        }
        
        public long CreateObject(System.Guid sessionGuid, string operationTypeName, string objectType, long parentID, System.Collections.Generic.IDictionary<string, object> members) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CreateObject(sessionGuid, operationTypeName, objectType, parentID, members);
        }
        
        public void DeleteObject(System.Guid sessionGuid, string operationTypeName, string objectType, TalbeVia.CommonTypes.CompoundKey objectID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).DeleteObject(sessionGuid, operationTypeName, objectType, objectID);
        }
        
        public void DeleteObjectLogical(System.Guid sessionGuid, string operationTypeName, string objectType, TalbeVia.CommonTypes.CompoundKey objectID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).DeleteObjectLogical(sessionGuid, operationTypeName, objectType, objectID);
        }
        
        public void DeleteFile(System.Guid sessionGuid, long fileID, long documentID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).DeleteFile(sessionGuid, fileID, documentID);
        }
        
        public long DeleteVersion(System.Guid sessionGuid, long versionID, long documentID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).DeleteVersion(sessionGuid, versionID, documentID);
        }
        
        public void AddViewer(System.Guid sessionGuid, long objectID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).AddViewer(sessionGuid, objectID);
        }
        
        public void RemoveViewer(System.Guid sessionGuid, long objectID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).RemoveViewer(sessionGuid, objectID);
        }
        
        public long MoveNoticeToArchive(System.Guid sessionGuid, long objectID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).MoveNoticeToArchive(sessionGuid, objectID);
        }
        
        public void MoveDocumentToArchive(System.Guid sessionGuid, long documentID, bool checkActiveInstruction) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).MoveDocumentToArchive(sessionGuid, documentID, checkActiveInstruction);
        }
        
        public void RestoreDocumentFromArchive(System.Guid sessionGuid, long documentID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).RestoreDocumentFromArchive(sessionGuid, documentID);
        }
        
        public bool CheckActionRights(System.Guid sessionGuid, string mainAction, string subAction, TalbeVia.CommonTypes.CompoundKey parentGuid, string parentEntityName, TalbeVia.CommonTypes.CompoundKey objectGuid, string childEntityName, string childName) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CheckActionRights(sessionGuid, mainAction, subAction, parentGuid, parentEntityName, objectGuid, childEntityName, childName);
        }
        
        public bool CreateMany2Many(System.Guid sessionGuid, string objectType, System.Collections.Generic.IDictionary<string, object> members) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CreateMany2Many(sessionGuid, objectType, members);
        }
        
        public bool DeleteMany2Many(System.Guid sessionGuid, string objectType, System.Collections.Generic.IDictionary<string, object> members) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).DeleteMany2Many(sessionGuid, objectType, members);
        }
        
        public bool CheckMemberRight(System.Guid sessionGuid, long rightID) {
            return base.Channel.CheckMemberRight(sessionGuid, rightID);
        }
        
        public bool IsMainRightActive(long rightID) {
            return base.Channel.IsMainRightActive(rightID);
        }
        
        public string GetFolderDocumentsList(System.Guid sessionGuid, long folderID, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint) {
            return base.Channel.GetFolderDocumentsList(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint);
        }
        
        public System.IO.Stream GetFolderDocumentsListStreamed(System.Guid sessionGuid, long folderID, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetFolderDocumentsListStreamed(sessionGuid, folderID, startPosition, itemCount, groupAttributes, members, constraint, format);
        }
        
        public void CreateDocumentShortcut(System.Guid sessionGuid, long folderID, long documentID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CreateDocumentShortcut(sessionGuid, folderID, documentID);
        }
        
        public int ReloadFileVersion(System.Guid sessionGuid, int fileID, int version, byte[] content) {
            return base.Channel.ReloadFileVersion(sessionGuid, fileID, version, content);
        }
        
        public TalbeVia.Common.Interfaces.CommonTypes.AddFileResponse ReloadFileVersionStreamed(TalbeVia.Common.Interfaces.CommonTypes.ReloadFileParams prms) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).ReloadFileVersionStreamed(prms);
        }
        
        public void DeleteFilterParameters(System.Guid sessionGuid, int filterID) {
            base.Channel.DeleteFilterParameters(sessionGuid, filterID);
        }
        
        public string ExportDocumentToXml(System.Guid sessionGuid, System.Guid documentID, TalbeVia.CommonTypes.XmlExportOptions options) {
            return base.Channel.ExportDocumentToXml(sessionGuid, documentID, options);
        }
        
        public string ExportVocabularyToXml(System.Guid sessionGuid, string objectType, System.Collections.Generic.IEnumerable<System.Guid> objectIDs, TalbeVia.CommonTypes.XmlExportOptions options) {
            return base.Channel.ExportVocabularyToXml(sessionGuid, objectType, objectIDs, options);
        }
        
        public int RegisterDocumentFromXml(System.Guid sessionId, string xml, long journalId) {
            return base.Channel.RegisterDocumentFromXml(sessionId, xml, journalId);
        }
        
        public int CheckFileSign(System.Guid sessionGuid, long fileID, long operID, long userID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CheckFileSign(sessionGuid, fileID, operID, userID);
        }
        
        public void SaveDocumentSign(System.Guid sessionGuid, string operTypeName, long objectID, byte[] operESign, System.Collections.Generic.Dictionary<long, byte[]> files, bool markOper, System.Collections.Generic.IDictionary<TalbeVia.CommonTypes.OperationAttribute, object> operationData, System.Collections.Generic.IDictionary<TalbeVia.CommonTypes.DocOperationAttribute, object> docOperationData) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SaveDocumentSign(sessionGuid, operTypeName, objectID, operESign, files, markOper, operationData, docOperationData);
        }
        
        public void SaveFileVersionSign(System.Guid sessionGuid, string operTypeName, byte[] operESign, long fileID, byte[] fileSign) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SaveFileVersionSign(sessionGuid, operTypeName, operESign, fileID, fileSign);
        }
        
        public string GetDocumentsFullTextSearch(System.Guid sessionGuid, string text, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint) {
            return base.Channel.GetDocumentsFullTextSearch(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint);
        }

        public System.IO.Stream GetDocumentsFullTextSearchStreamed(System.Guid sessionGuid, string text, int startPosition, int itemCount, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetDocumentsFullTextSearchStreamed(sessionGuid, text, startPosition, itemCount, groupAttributes, members, constraint, format);
        }

        public bool LockObject(System.Guid sessionGuid, long objectID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).LockObject(sessionGuid, objectID);
        }
        
        public bool DeleteCascadeInstruction(System.Guid sessionGuid, int objectID) {
            return base.Channel.DeleteCascadeInstruction(sessionGuid, objectID);
        }
        
        public string GetInstructionsTree(System.Guid sessionGuid, long[] instructions) {
            return base.Channel.GetInstructionsTree(sessionGuid, instructions);
        }
        
        public bool UnlockObject(System.Guid sessionGuid, long objectID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).UnlockObject(sessionGuid, objectID);
        }
        
        public string ReviewObjectChanged(System.Guid sessionGuid, int objectID, string objectKeyName, System.DateTime lastCheck, string entityName, TalbeVia.CommonTypes.ServerTypes.GroupAttributes groupAttributes, string[] members, bool isLoadChangedData) {
            return base.Channel.ReviewObjectChanged(sessionGuid, objectID, objectKeyName, lastCheck, entityName, groupAttributes, members, isLoadChangedData);
        }
        
        public long SaveDocumentOperation(System.Guid sessionGuid, long objectID, long docID, long operID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SaveDocumentOperation(sessionGuid, objectID, docID, operID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum);
        }
        
        public long NewDocumentOperation(System.Guid sessionGuid, long objectID, long docID, long subOperID, string operTypeName, long mailID, int stateID, string notes, string comments, int ordNum, int error, string text, long memberID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).NewDocumentOperation(sessionGuid, objectID, docID, subOperID, operTypeName, mailID, stateID, notes, comments, ordNum, error, text, memberID);
        }
        
        public long SaveOperToLog(System.Guid sessionGuid, System.Nullable<long> operID, int stateID, string operTypeName, System.Nullable<long> objectID, System.Nullable<int> error, string text) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).SaveOperToLog(sessionGuid, operID, stateID, operTypeName, objectID, error, text);
        }
        
        public void CreateExtObjectID(System.Guid sessionGuid, decimal objectID, string extObjectID, decimal extObjectTypeID, string comments) {
            base.Channel.CreateExtObjectID(sessionGuid, objectID, extObjectID, extObjectTypeID, comments);
        }
        
        public decimal GetObjectID(System.Guid sessionGuid, string extObjectID, decimal extObjTypeID) {
            return base.Channel.GetObjectID(sessionGuid, extObjectID, extObjTypeID);
        }
        
        public string GetObjectExtID(System.Guid sessionGuid, decimal objectID, decimal extObjTypeID) {
            return base.Channel.GetObjectExtID(sessionGuid, objectID, extObjTypeID);
        }
        
        public decimal CreateOrUpdateExtObject(System.Guid sessionGuid, string objectType, string extObjectID, decimal extObjectTypeID, string comments, System.Collections.Generic.IDictionary<string, object> members) {
            return base.Channel.CreateOrUpdateExtObject(sessionGuid, objectType, extObjectID, extObjectTypeID, comments, members);
        }
        
        public void DeleteExtObject(System.Guid sessionGuid, string objectType, string extObjectID, decimal extObjectTypeID) {
            base.Channel.DeleteExtObject(sessionGuid, objectType, extObjectID, extObjectTypeID);
        }
        
        public string GetReports(System.Guid sessionGuid, int operTypeID) {
            return base.Channel.GetReports(sessionGuid, operTypeID);
        }
        
        public System.Data.DataTable GetParameterValuesList(System.Guid sessionGuid, int reportID, int paramNum, string tableName, string infoField, string keyField, string parentField) {
            return base.Channel.GetParameterValuesList(sessionGuid, reportID, paramNum, tableName, infoField, keyField, parentField);
        }
        
        public TalbeVia.CommonTypes.ReportParameters GetReportParameters(System.Guid sessionGuid, int reportID, string languagePrefix) {
            return base.Channel.GetReportParameters(sessionGuid, reportID, languagePrefix);
        }
        
        public TalbeVia.CommonTypes.ReportParameters GetNewReportParameters(System.Guid sessionGuid, int reportID, string languagePrefix) {
            return base.Channel.GetNewReportParameters(sessionGuid, reportID, languagePrefix);
        }
        
        public System.IAsyncResult BeginPrepareReport(TalbeVia.CommonTypes.BeginPreparingReportRequest request, System.AsyncCallback callback, object state) {
            return base.Channel.BeginPrepareReport(request, callback, state);
        }
        
        public TalbeVia.CommonTypes.ReportResponse EndPrepareReport(System.IAsyncResult result) {
            return base.Channel.EndPrepareReport(result);
        }
        
        public void CancelPrepareReport(System.Guid sessionGuid, System.Guid reportId) {
            base.Channel.CancelPrepareReport(sessionGuid, reportId);
        }
        
        public System.Collections.Generic.List<System.Guid> GetCompletedReports(System.Guid sessionGuid) {
            return base.Channel.GetCompletedReports(sessionGuid);
        }
        
        public System.Collections.Generic.List<ReportInfo> GetReportsState(System.Guid sessionGuid) {
            return base.Channel.GetReportsState(sessionGuid);
        }
        
        public TalbeVia.CommonTypes.ReportResponse CheckReportCompletion(TalbeVia.CommonTypes.CheckReportCompletionRequest request) {
            return base.Channel.CheckReportCompletion(request);
        }
        
        public string CheckReportParameters(System.Guid sessionGuid, int reportID, TalbeVia.CommonTypes.ReportParameters parameters) {
            return base.Channel.CheckReportParameters(sessionGuid, reportID, parameters);
        }
        
        public TalbeVia.CommonTypes.CreateReportResult CreateReport(System.Guid sessionGuid, int reportID, TalbeVia.CommonTypes.ReportParameters parameters) {
            return base.Channel.CreateReport(sessionGuid, reportID, parameters);
        }
        
        public string GetReportLanguages(System.Guid sessionGuid) {
            return base.Channel.GetReportLanguages(sessionGuid);
        }
        
        public void MoveDocument(System.Guid sessionGuid, long documentID, long journalID, string regNumber, int seqNumber, bool renumber) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).MoveDocument(sessionGuid, documentID, journalID, regNumber, seqNumber, renumber);
        }
        
        public void MoveInstructionToFolder(System.Guid sessionGuid, long instructionID, long sourceFolderID, long destinationFolderID) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).MoveInstructionToFolder(sessionGuid, instructionID, sourceFolderID, destinationFolderID);
        }
        
        public string FindNamesBySubstring(System.Guid sessionGuid, string nameSubstring, string fieldType) {
            return base.Channel.FindNamesBySubstring(sessionGuid, nameSubstring, fieldType);
        }
        
        public TalbeVia.CommonTypes.ProcessRequestResult ProcessRequest(string requestXml, System.Guid sessionGuid, System.Guid requestGuid) {
            return base.Channel.ProcessRequest(requestXml, sessionGuid, requestGuid);
        }
        
        public TalbeVia.CommonTypes.ProcessRequestResultStreamed ProcessRequestStreamed(TalbeVia.CommonTypes.ProcessRequestStreamed request) {
            return base.Channel.ProcessRequestStreamed(request);
        }
        
        public TalbeVia.CommonTypes.ProcessRequestResultStreamed ProcesMultiStreamedRequest(TalbeVia.CommonTypes.ProcessRequestStreamed request) {
            return base.Channel.ProcesMultiStreamedRequest(request);
        }
        
        public System.Collections.Generic.IDictionary<string, System.Guid> GetRepositoryVersion(System.Guid sessionGuid) {
            return ((TalbeVia.Common.Interfaces.IRepositoryServer)base.Channel).GetRepositoryVersion(sessionGuid);
        }
        
        public string GetRepositoryModule(string name, System.Guid sessionGuid) {
            return ((TalbeVia.Common.Interfaces.IRepositoryServer)base.Channel).GetRepositoryModule(name, sessionGuid);
        }
        
        public void UpdateInstructionsOrder(System.Guid sessionGuid, System.Collections.Generic.IDictionary<long, int> instrWithOrders) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).UpdateInstructionsOrder(sessionGuid, instrWithOrders);
        }
        
        public bool DeleteDocument(System.Guid sessionGuid, int documentID) {
            return base.Channel.DeleteDocument(sessionGuid, documentID);
        }
        
        public bool UndeleteDocument(System.Guid sessionGuid, long documentID) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).UndeleteDocument(sessionGuid, documentID);
        }
        
        public long[] LockFilesForVersions(System.Guid sessionID, long[] versionIDs, bool ignoreLockErrors) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).LockFilesForVersions(sessionID, versionIDs, ignoreLockErrors);
        }
        
        public System.DateTimeOffset GetServerTime() {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetServerTime();
        }
        
        public System.Collections.Generic.IList<TalbeVia.CommonTypes.ListInfo> GetSharedRepositoryLists() {
            return base.Channel.GetSharedRepositoryLists();
        }
        
        public void SetFileVersionContent(System.Guid sessionID, long versionID, System.Nullable<System.DateTime> lastChangeTime, byte[] content, long stateID) {
            base.Channel.SetFileVersionContent(sessionID, versionID, lastChangeTime, content, stateID);
        }
        
        public byte[] CertifySignature(System.Guid sessionID, byte[] clientSignature) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CertifySignature(sessionID, clientSignature);
        }
        
        public System.Security.Cryptography.X509Certificates.X509Certificate GetSTSCertificate() {
            return ((TalbeVia.Common.Interfaces.IAuthorization)base.Channel).GetSTSCertificate();
        }
        
        public TalbeVia.CommonTypes.Authorization.LoginResult OpenUserSession(System.Guid sessionId, long userID, long physicalUserID, System.Version clientVersion, TalbeVia.CommonTypes.ClientType clientType) {
            return ((TalbeVia.Common.Interfaces.IAuthorization)base.Channel).OpenUserSession(sessionId, userID, physicalUserID, clientVersion, clientType);
        }

        public bool ChangeUserPassword(System.Guid sessionId, string userName, string oldPassword, string newPassword) {
            return ((TalbeVia.Common.Interfaces.IAuthorization)base.Channel).ChangeUserPassword(sessionId, userName, oldPassword, newPassword);
        }
        
        public TalbeVia.CommonTypes.Authorization.LoginResult DecryptToken(string tokenXml) {
            return ((TalbeVia.Common.Interfaces.IAuthorization)base.Channel).DecryptToken(tokenXml);
        }
        
        public string GetNamedList(System.Guid sessionID, TalbeVia.CommonTypes.CompoundKey containerID, string containerType, string listName, int skip, int count, TalbeVia.CommonTypes.ServerTypes.GroupAttributes listMode, string[] additionalMembers, string listConstraint, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options) {
            return base.Channel.GetNamedList(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options);
        }
        
        public System.IO.Stream GetNamedListStreamed(System.Guid sessionID, TalbeVia.CommonTypes.CompoundKey containerID, string containerType, string listName, int skip, int count, TalbeVia.CommonTypes.ServerTypes.GroupAttributes listMode, string[] additionalMembers, string listConstraint, TalbeVia.Common.Interfaces.CommonTypes.GetListOptions options, TalbeVia.Common.Interfaces.CommonTypes.StreamFormat format) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).GetNamedListStreamed(sessionID, containerID, containerType, listName, skip, count, listMode, additionalMembers, listConstraint, options, format);
        }
        
        public TalbeVia.CommonTypes.MailRuleData GetMailRule(System.Guid sessionGuid, long mailRuleID) {
            return base.Channel.GetMailRule(sessionGuid, mailRuleID);
        }
        
        public long CreateMailRule(System.Guid sessionGuid, TalbeVia.CommonTypes.MailRuleData mailRule) {
            return base.Channel.CreateMailRule(sessionGuid, mailRule);
        }
        
        public void UpdateMailRule(System.Guid sessionGuid, long mailRuleID, TalbeVia.CommonTypes.MailRuleData mailRule) {
            base.Channel.UpdateMailRule(sessionGuid, mailRuleID, mailRule);
        }
        
        public void DeleteMailRule(System.Guid sessionGuid, long mailRuleObjID) {
            base.Channel.DeleteMailRule(sessionGuid, mailRuleObjID);
        }
        
        public bool ExecuteMailRule(System.Guid sessionGuid, long mailRuleID) {
            return base.Channel.ExecuteMailRule(sessionGuid, mailRuleID);
        }
        
        public TalbeVia.CommonTypes.ServerTypes.CallMethodResult CallMethod(System.Guid sessionID, string entityName, string methodName, System.Collections.Generic.IDictionary<string, object> arguments) {
            return ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CallMethod(sessionID, entityName, methodName, arguments);
        }
        
        public void MergeVocabularyVersions(System.Guid sessionID, long objectID) {
            base.Channel.MergeVocabularyVersions(sessionID, objectID);
        }
        
        public void WriteOffPartner(System.Guid sessionID, long[] doubleIDs, long destinationID) {
            base.Channel.WriteOffPartner(sessionID, doubleIDs, destinationID);
        }
        
        public void CopyNotes(System.Guid sessionID, long sourceID, long destinationID, System.Collections.Generic.IList<long> includeOnlyOnwers) {
            ((TalbeVia.Common.Interfaces.ICoreService)base.Channel).CopyNotes(sessionID, sourceID, destinationID, includeOnlyOnwers);
        }
        
        public void AutoFillDocumentFolder(System.Guid sessionID, long folderID) {
            base.Channel.AutoFillDocumentFolder(sessionID, folderID);
        }
        
        public void RefreshNewInstructionLinks(System.Guid sessionGuid) {
            base.Channel.RefreshNewInstructionLinks(sessionGuid);
        }
    }
}
