using System;
using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace TalbeVia.WebServices.Server.Interfaces
{
[WebServiceBinding(Name = "InstructionsSOAP12", Namespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008")]
[GeneratedCode("wsdl", "4.0.30319.18020")]
public interface IInstructionsSOAP12
{
[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/GetFolderStatistic", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
FolderStatistic GetFolderStatistic(int folderID, StatisticMode mode, Constraints filter);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/GetInstructionTypes", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
InstructionTypeInfo[] GetInstructionTypes();

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/DeleteObject", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void DeleteObject(int objectID, Boolean removeChildren);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/OpenReport", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
ReportInfo OpenReport(OpenMode[] openMode, int reportID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/AcceptReport", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void AcceptReport(int reportID, SignInfo signInfo, InstructionSign instSign);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/OpenInstruction", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
InstructionInfo OpenInstruction(OpenMode[] openMode, int instructionID, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/DeleteFolder", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void DeleteFolder(int folderID, bool removeChildren);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/CreateProject", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int CreateProject(UpdateInstructionData projectData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/UpdateProject", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int UpdateProject(int projectID, UpdateInstructionData projectData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/CreateReport", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int CreateReport(int instructionID, UpdateReportData reportData, int folderID, bool folderIDSpecified);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/GetFolderList", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
FolderInfo[] GetFolderList(int parentFolderID, int depth);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/GetPredefinedFolder", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
FolderInfo GetPredefinedFolder(PredefinedFolderType folderType);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/MoveObjectToFolder", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void MoveObjectToFolder(int objectID, int folderID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/MoveInstructionToFolder", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void MoveInstructionToFolder(int instructionID, int sourceFolderID, int destinationFolderID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/ReplaceInstruction", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int ReplaceInstruction(int sourceInstructionID, UpdateSingleInstructionData instructionData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RedirectInstruction", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int RedirectInstruction(int sourceInstructionID, UpdateInstructionData instructionData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RepeatInstruction", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int RepeatInstruction(int reportID, UpdateSingleInstructionData instructionData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/UpdateReportProject", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int UpdateReportProject(int reportID, UpdateReportData reportData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RedirectReportAsReport", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int RedirectReportAsReport(int sourceReportID, int targetInstructionID, UpdateReportData reportData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RedirectReportAsInstruction", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int RedirectReportAsInstruction(int sourceReportID, UpdateInstructionData instructionData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/ReadFolderObjects", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
InstructionListItem[] ReadFolderObjects(int folderID, int startPosition, int itemCount, ReadItemType itemType, SortedField[] sortedFileds, Constraints filter, bool disableLogging);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/SendInstruction", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int[] SendInstruction(int projectID, SendInstructionSign[] signs);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/TakeInWork", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void TakeInWork(int instructionID, SignInfo signInfo, InstructionSign instSign);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/SendReport", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void SendReport(int reportID, int completionTypeID, InstructionSign sign, DocumentOperationData documentOperation);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/CreateFolder", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
FolderInfo CreateFolder(int parentFolderID, string name);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RenameFolder", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void RenameFolder(int folderID, string name);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RevokeInstruction", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void RevokeInstruction(int instructionID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RevokeChain", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void RevokeChain(int instructionID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/MoveMessageToArchive", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void MoveMessageToArchive(int messageID);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/AppendCoExecutors", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
void AppendCoExecutors(int instructionID, UpdateSingleInstructionData[] instructionData);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/ChangeExecutorOrder", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
OrderInfo[] ChangeExecutorOrder(OrderInfo instructionOrder);

[WebMethod]
[SoapDocumentMethod("http://schemas.talbevia.example/ContentServer/Instructions/ws/201008/RepeatChain", RequestNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", ResponseNamespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
int RepeatChain(int sourceInstructionID, UpdateInstructionData instructionData);
}
}
