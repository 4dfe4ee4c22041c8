using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TalbeVia.WebServices.Server.Interfaces
{
[WebServiceBinding(Name = "BMService31Soap12", Namespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304")]
[XmlInclude(typeof(ReportDataBase))]
[XmlInclude(typeof(SingleInstructionDataBase))]
[GeneratedCode("wsdl", "4.0.30319.18020")]
public interface IBMService31Soap12
{
[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/OpenServerSession", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool OpenServerSession(string login, string password);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/OpenDeputySession", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void OpenDeputySession(long delegatingUserID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/OpenVersionedServerSession", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool OpenVersionedServerSession(string login, string password, string version);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/OpenSSOSession", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool OpenSSOSession();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/OpenWindowsServerSession", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool OpenWindowsServerSession();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CloseSession", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool CloseSession();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/Ping", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool Ping();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/SetVersion", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void SetVersion(string version);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/SetSessionParameter", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool SetSessionParameter(string name, string value);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetSessionParameter", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetSessionParameter(string name);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetJournalsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetJournalsList(JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetJournalsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetJournalsListObj(JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetJournalsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetJournalsListObjRS(JournalType journalType, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetObjectsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetObjectsList(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetObjectsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetObjectsListObj(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetObjectsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetObjectsListObjRS(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFiltersList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetFiltersList(int journalID, int userID, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFiltersListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetFiltersListObj(int journalID, int userID, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFiltersListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetFiltersListObjRS(int journalID, int userID, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetDocumentsList(int journalID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetDocumentsListObj(int journalID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetDocumentsListObjRS(int journalID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocument", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetDocument(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetDocumentObj(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetDocumentObjRS(int documentTypeID, int documentID, GroupAttributes groupAttributes, string[] members, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFile", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
[return: XmlElement(DataType = "base64Binary")]
byte[] GetFile(int fileID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/AddFileToDocument", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int AddFileToDocument(int documentID, int fileTypeID, string name, [XmlElement(DataType = "base64Binary")] byte[] content);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/AddVersionToFile", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int AddVersionToFile(int fileID, [XmlElement(DataType = "base64Binary")] byte[] content);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/RegisterDocument", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int RegisterDocument(int documentTypeID, int journalID, string[] memberNames, string[] memberValues);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentsCount", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
long GetDocumentsCount(int journalID, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/UpdateDocument", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void UpdateDocument(int documentID, string[] names, string[] values);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetObjectsCount", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
long GetObjectsCount(string objectType, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFileSignsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetFileSignsList(int fileID, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFileSignsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetFileSignsListObj(int fileID, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFileSignsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetFileSignsListObjRS(int fileID, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetRepositoryModuleVersions", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool GetRepositoryModuleVersions(out string[] moduleNames, out string[] moduleVersionIDs);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetRepositoryModule", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetRepositoryModule(string name);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFileVersionsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetFileVersionsList(int fileId, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFileVersionsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetFileVersionsListObj(int fileId, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFileVersionsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetFileVersionsListObjRS(int fileId, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFilterParametersList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetFilterParametersList(int IDFilter);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFilterParametersListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetFilterParametersListObj(int IDFilter);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFilterParametersListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetFilterParametersListObjRS(int IDFilter);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetMembersList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetMembersList();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetUsersList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetUsersList();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFileTypes", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetFileTypes();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CheckAction", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool CheckAction(string mainAction, string subAction, object parentID, object objectID, string parentEntityName, string chilEntityName, string childName);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CreateObject", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
long CreateObject(int operationTypeID, string objectType, string parentID, string[] memberNames, string[] memberValues);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/DeleteObjectByKey", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool DeleteObjectByKey(int operationTypeID, string objectType, string[] keyNames, int[] keyValues);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/DeleteObject", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool DeleteObject(int operationTypeID, string objectType, int objectID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/DeleteFile", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool DeleteFile(int fileID, int documentID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/DeleteVersion", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool DeleteVersion(int versionID, int documentID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/DeleteObjectLogical", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void DeleteObjectLogical(long objectID, string objectType, int operationTypeID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/UndeleteDocument", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool UndeleteDocument(long documentID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/UpdateObject", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void UpdateObject(int operationTypeID, int objectID, string[] memberNames, string[] memberValues);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/UpdateObjectWithType", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void UpdateObjectWithType(int operationTypeID, string objectType, string[] memberNames, string[] memberValues);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFoldersList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetFoldersList();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CreateDocumentShortcut", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string CreateDocumentShortcut(int folderID, int docID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFolderDocumentsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetFolderDocumentsList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFolderDocumentsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetFolderDocumentsListObj(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetFolderDocumentsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetFolderDocumentsListObjRS(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CreateDocumentSheaf", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
long CreateDocumentSheaf(long parentID, long childID, long sheafTypeID, string comment);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/DeleteDocumentSheaf", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void DeleteDocumentSheaf(int ID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentOperationsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetDocumentOperationsList(int documentID, int startPosition, int itemCount, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentOperationsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetDocumentOperationsListObj(int documentID, int startPosition, int itemCount, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentOperationsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetDocumentOperationsListObjRS(int documentID, int startPosition, int itemCount, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/ReloadVersion", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int ReloadVersion(int fileID, int versionID, [XmlElement(DataType = "base64Binary")] byte[] content);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CheckFileSign", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int CheckFileSign(int FileID, int OperID, int UserID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/SaveDocumentSign", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string SaveDocumentSign(int operationTypeID, int objectID, string operationESign, int[] filesIDs, string[] filesSigns);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/SaveDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string SaveDocumentOperation(int operationTypeID, int objectID, bool rejected, string message);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/SaveFileVersionSign", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string SaveFileVersionSign(int operationTypeID, [XmlElement(DataType = "base64Binary")] byte[] operationESign, int fileID, [XmlElement(DataType = "base64Binary")] byte[] fileSign);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsFolderList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetInstructionsFolderList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsFolderListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetInstructionsFolderListObj(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsFolderListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetInstructionsFolderListObjRS(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsFolderListCount", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int GetInstructionsFolderListCount(int folderID, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsList", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsListObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetInstructionsListObj(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsListObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetInstructionsListObjRS(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionsListCount", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int GetInstructionsListCount(InstructionType instructionType, long documentID, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstruction", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetInstruction(int instructionID, GroupAttributes groupAttributes, string[] members, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionObj", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectData[] GetInstructionObj(int instructionID, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetInstructionObjRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ObjectDataRS[] GetInstructionObjRS(int instructionID, GroupAttributes groupAttributes, string[] members);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentsFullTextSearch", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetDocumentsFullTextSearch(string text, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/SetReadFlag", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void SetReadFlag(int objectId, bool read);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetServiceVersion", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
string GetServiceVersion();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/LockFilesForVersions", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int[] LockFilesForVersions(int[] versions);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/LockObject", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool LockObject(int objectID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/UnlockObject", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
bool UnlockObject(int objectID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CallMethod", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
CallResult CallMethod(string entity, string method, NameValue[] parameters);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CallMethodRS", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
CallResultRS CallMethodRS(string entity, string method, NameValue[] parameters);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/CreateDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
long CreateDocumentOperation(long docId, long operTypeId, long userId);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/DeleteDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void DeleteDocumentOperation(long docId, long operTypeId, long userId);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/MarkDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void MarkDocumentOperation(long docId, long operTypeId, long userId);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/ExecuteDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void ExecuteDocumentOperation(long docId, long operTypeId);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
DocOperationInfo GetDocumentOperation(long docId, long operTypeId, long userId);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/GetDocumentOperations", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
[return: XmlElement("GetDocumentOperationResult")]
DocOperationInfo[] GetDocumentOperations(long docId, bool withSigns);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/MoveDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void MoveDocumentOperation(long docId, long operTypeId, long userId, int position);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.ru/ContentServer/BMService/201304/SignDocumentOperation", RequestNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", ResponseNamespace = "http://schemas.talbevia.ru/ContentServer/BMService/201304", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
long SignDocumentOperation(long docID, long operationTypeID, [XmlElement(DataType = "base64Binary")] byte[] operationESign, [XmlElement("filesIDs")] long[] filesIDs, [XmlElement("filesESigns", DataType = "base64Binary")] byte[][] filesESigns);
}
}
