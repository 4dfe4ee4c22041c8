/*
 * Implements a session-bound SOAP service for instructions, reports and instruction folders on top
 * of a per-session server connection. Most web methods follow one path: log the input, open the
 * session's connection through GetServerConnection inside a using block, load the affected rows as
 * a DataSet, check the current user's rights against them, convert them to an InstructionDataSet
 * and hand that to a server operation such as SaveInstruction, OperInstruction or SendInstruction.
 * Dump helpers trace inputs, Validate helpers reject incomplete project data before a connection
 * opens, and ApplySignatures folds two signature forms into one. Shared state is the static logger
 * and the ASP.NET Session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Text;
using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using log4net;
using TalbeVia.Client.Core;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Exceptions.File;
using TalbeVia.Common.Interfaces.CommonTypes.Exceptions.ServerException;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.DiskTools.Storage;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Exceptions.Instructions;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Web.BusinessLogic.Instructions;
using TalbeVia.Common.Interfaces;
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.WebServices.Server.Validation;
using TalbeVia.Common.Authentication;
using BraleMex;
using BraleMex.Instructions;
using BraleMex.DataAdapter;
using BraleMex.Folders;
using BraleMex.Resources;
using BraleMex.Utils;

using Instruction = BraleMex.Instructions.Instruction;
using OrderComparer = TalbeVia.Web.BusinessLogic.Utils.OrderComparer;
using SendMailResult = TalbeVia.Common.Interfaces.CommonTypes.ServerTypes.SendMailResult;
using DocOperationState = TalbeVia.Web.BusinessLogic.Instructions.DocOperationSaveState;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;
using InstructionType = TalbeVia.CommonTypes.ServerTypes.InstructionType;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Сводное описание для Instructions
    /// </summary>
    [WebService(Namespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008",
        Description = "Сервис предоставляет методы для работы с поручениями, отчетами и папками")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [System.Web.Services.WebServiceBinding(Name = "InstructionsSOAP",
        Namespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008")]
    [System.Web.Services.WebServiceBinding(Name = "InstructionsSOAP12",
        Namespace = "http://schemas.talbevia.example/ContentServer/Instructions/ws/201008")]
    public class Instructions : System.Web.Services.WebService, IInstructionsSOAP12
    {
        /// <summary>
        /// Single logger for the class, used by static helpers and web methods alike. Its Info
        /// level decides whether input tracing runs at all, and its Debug flag is handed to
        /// GetArrayText whenever signature bytes are written out.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // ========================================= ВСПОМОГАТЕЛЬНЫЕ ФУНКЦИИ ========================================= 

        private IDisposableTalbeViaConnection GetServerConnection(bool ensureRepository)
        {
            // The connection comes from the ASP.NET Session, so every web method here is declared
            // with sessions enabled; callers own the connection and dispose it through using. With
            // ensureRepository set, BMHelper.EnsureRepository runs on it before it is returned;
            // GetInstructionTypes and both move-to-folder methods pass false and skip that step.
            IDisposableTalbeViaConnection connection = BMWebSession.GetServerConnection(Session);
            if (ensureRepository)
            {
                BMHelper.EnsureRepository(connection);
            }
            return connection;
        }

        // ========================================= РЕАЛИЗАЦИЯ WEB-МЕТОДОВ ========================================= 


        /// <summary>
        /// Получить статистику по папке
        /// </summary>
        /// <param name="folderID">Идентификатор статистики</param>
        /// <param name="mode">Режим вывода статистики</param>
        /// <param name="filter">Фильтр выборочных данных</param>
        [WebMethod(EnableSession = true)]
        FolderStatistic IInstructionsSOAP12.GetFolderStatistic(int folderID, StatisticMode mode, Constraints filter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Трассировка результата списка объектов папки    
        /// </summary>
        static void DumpList(InstructionListItem[] ret)
        {
            // Tracing is skipped entirely below Info level, so no string is built for large result
            // lists.
            if (!log.IsInfoEnabled)
                return;

            // Null and empty results get separate messages, so the two cases can be told apart in
            // the log.
            if (ret == null)
            {
                log.InfoFormat("ReadFolderObjects. Возвращен <null>");
                return;
            }
            if (ret.Length == 0)
            {
                log.Info("ReadFolderObjects. Возвращено 0 объектов.");
                return;
            }
            // Проверим, что возвращено
            StringBuilder sb = new StringBuilder(256);
            // Lists IDs separated by commas but stops after index 20: for a 30-item result the
            // text holds the IDs at indexes 0 through 20 followed by ",...", while the count in
            // the message still reads 30. The comma is appended before the cut-off check, which is
            // why the ellipsis is preceded by a comma.
            for (int i = 0; i < ret.Length; ++i)
            {
                if (i != 0)
                    sb.Append(',');
                if (i > 20)
                {
                    sb.Append("...");
                    break;
                }
                sb.Append(ret[i].InstructionID);
            }
            log.InfoFormat("ReadFolderObjects. Возвращено {0} объектов: {1}", ret.Length, sb.ToString());
        }
        /// <summary>
        /// Трассировка переданных данных поручения
        /// </summary>
        static void DumpProjectData(UpdateInstructionData projectData)
        {
            // Runs only when data is present and Info logging is on. The main instruction is
            // traced as number 0 and co-executor instructions as 1, 2 and so on, so a project with
            // two co-executors yields entries #0, #1 and #2.
            if (projectData != null && log.IsInfoEnabled)
            {
                log.InfoFormat("ProjectData: ERCID={0}, SendType={1}, InstructionTypeID={2}, PriorityID={3}",
                    projectData.ERCID, projectData.SendType, projectData.InstructionTypeID, projectData.PriorityID);

                DumpProjectData(0, projectData.MainInstruction);
                if (projectData.CoExecutorInstruction != null)
                {
                    for (int i = 0; i < projectData.CoExecutorInstruction.Length; ++i)
                    {
                        DumpProjectData(i + 1, projectData.CoExecutorInstruction[i]);
                    }
                }
            }
        }
        /// <summary>
        /// Трассировка переданных данных отдельного поручения
        /// </summary>
        static void DumpProjectData(int order, UpdateSingleInstructionData projectData)
        {
            // A missing single instruction is reported through WarnFormat, which is outside the
            // Info check, so it appears even at Warn level. Execution date and interval print as
            // "<null>" when their Specified flags are false, instead of the unset value.
            if (projectData != null)
            {
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("Single Instruction #{0}: ReceiverID={1}, ExecDate={2}, ExecInterval={3}, exactList={4}, versions={5}, confidential={6}", order,
                        projectData.ReceiverID, projectData.ExecutionDateSpecified ? projectData.ExecutionDate.ToString() : "<null>",
                        projectData.ExecIntervalSpecified ? projectData.ExecInterval.ToString() : "<null>", projectData.ExactFileList,
                        projectData.FileVersion.GetText(), projectData.Confidential);
                }
                // The attached document operation is passed on even when Info logging is off;
                // DumpSign makes its own level check.
                DumpSign(projectData.ESign);
            }
            else
                log.WarnFormat("Single Instruction #{0} is <null>", order);
        }
        /// <summary>
        /// Трассировка переданных данных документа-операции
        /// </summary>
        static void DumpSign(DocumentOperationData sign)
        {
            // A null operation goes to log.Info, which log4net suppresses when Info is disabled.
            // The nested operation signature is dumped only inside the Info branch.
            if (sign != null)
            {
                if (log.IsInfoEnabled)
                {
                    log.InfoFormat("Document Operation: docID={0}, operTypeID={1}, status={2}",
                        sign.DocumentID, sign.OperationTypeID, sign.OperationStatus);
                    DumpSign(sign.OperationSign);
                }
            }
            else
                log.Info("Document Operation: <null>");
        }
        /// <summary>
        /// Трассировка переданных данных операции
        /// </summary>
        static void DumpSign(OperationSignData sign)
        {
            if (sign != null)
            {
                if (log.IsInfoEnabled)
                {
                    // Signature bytes are rendered with the two-digit hex format "{0:X2}", and the
                    // Debug flag is passed along with them, so the amount of signature detail
                    // follows the Debug level.
                    log.InfoFormat("Operation Sign: objectID={0}, operTypeID={1}\n operSign={2}",
                        sign.ObjectID, sign.OperationTypeID, sign.Sign.GetArrayText(log.IsDebugEnabled, "{0:X2}"));
                    if (sign.ChildObjectSign != null)
                    {
                        // Each child object signature gets its own log line keyed by its ObjectID.
                        foreach (ObjectSignData child in sign.ChildObjectSign)
                        {
                            log.InfoFormat("Child Sign: objectID={0}, sign={1}",
                                child.ObjectID, child.Sign.GetArrayText(log.IsDebugEnabled, "{0:X2}"));
                        }
                    }
                }
            }
            else
                log.Info("Operation Sign: <null>");
        }
        /// <summary>
        /// Трассировка переданных данных по ЭП
        /// </summary>
        static void DumpSign(InstructionSign sign)
        {
            if (sign != null)
            {
                if (log.IsInfoEnabled)
                {
                    // Logs both byte arrays this form carries: the operation signature, which
                    // ApplySignatures compares against SignInfo.SignBody, and the instruction
                    // signature, which only this form supplies.
                    log.InfoFormat("Instruction Sign: version={0}, operTypeID={1}\n operSign={2}\n instSign={3}",
                        sign.Version, sign.OperationTypeID,
                        sign.OperationSign.GetArrayText(log.IsDebugEnabled, "{0:X2}"),
                        sign.InstructionSign1.GetArrayText(log.IsDebugEnabled, "{0:X2}"));
                }
            }
            else
                log.Info("Instruction Sign: <null>");
        }
        /// <summary>
        /// Трассировка переданных данных по ЭП
        /// </summary>
        static void DumpSign(SignInfo sign)
        {
            if (sign != null)
            {
                if (log.IsInfoEnabled)
                {
                    // SignInfo carries a single signature body plus object, object type and
                    // operation type IDs; the body is written in the same hex format.
                    log.InfoFormat("Sign: objectID={0}, objTypeID={1}, operTypeID={2}, body={3}",
                        sign.ObjectID, sign.ObjectTypeID, sign.OperationTypeID,
                        sign.SignBody.GetArrayText(log.IsDebugEnabled, "{0:X2}"));
                }
            }
            else
                log.Info("Sign: <null>");
        }
        /// <summary>
        /// Валидация проекта поручения
        /// </summary>
        static void ValidateProjectData(UpdateInstructionData instructionData)
        {
            // Checks run in order and stop at the first failure, each raising
            // InvalidArgumentFault: missing data, an InstructionTypeID of 0, then a missing main
            // instruction. Callers run them before opening a connection, so rejected input costs
            // no server round trip.
            if (instructionData == null)
                throw new InvalidArgumentFault(log, "Данные нового поручения отсутсвуют");

            if (instructionData.InstructionTypeID == 0)
                throw new InvalidArgumentFault(log, "Не заполнен тип поручения. Поле InstructionTypeID");

            if (instructionData.MainInstruction == null)
                throw new InvalidArgumentFault(log, "Не заполнены данные основного поручения");
            ValidateInstructionData(instructionData.MainInstruction);

            // A null co-executor array is allowed and means no co-executors, but a null element
            // inside a present array is rejected by ValidateInstructionData.
            if (instructionData.CoExecutorInstruction != null)
                foreach (var instruction in instructionData.CoExecutorInstruction)
                    ValidateInstructionData(instruction);
        }
        /// <summary>
        /// Валидация данных поручения
        /// </summary>
        static void ValidateInstructionData(UpdateSingleInstructionData instruction)
        {
            // The only rule enforced per instruction is that it is not null.
            if (instruction == null)
                throw new InvalidArgumentFault(log, "Не заполнены данные поручения");

            var value = instruction.Confidential;
        }

        public static string ArrayInfo(Array array)
        {
            // Reports only the length, for example "[3 items]", so entry log lines stay short
            // whatever the array holds.
            if (array == null)
                return "[null]";
            return String.Format("[{0} items]", array.Length);
        }

        public static string ObjectInfo(object obj)
        {
            // Hides the object's contents entirely; the log only shows whether the argument was
            // supplied.
            if (obj != null)
                return "[...]";
            return "[null]";
        }

        /// <summary>
        /// Получение шаблонов поручений
        /// </summary>
        /// <returns>Список шаблонов поручений</returns>
        [WebMethod(true)]
        InstructionTypeInfo[] IInstructionsSOAP12.GetInstructionTypes()
        {
            try
            {
                log.InfoFormat("GetInstructionTypes вход. пусто");

                // Opened with ensureRepository false; the method only reads the INSTRUCTIONTYPE
                // list.
                using (IDisposableTalbeViaConnection connection = GetServerConnection(false))
                {
                    // Reads the INSTRUCTIONTYPE object list with the Fixed attribute group and no
                    // list options; the adapter below then reads the table of that name from the
                    // returned DataSet.
                    DataSet ds = connection.Server.GetObjectsListData(
                        connection.SessionID, "INSTRUCTIONTYPE", -1, -1, GroupAttributes.Fixed, null, null, null, GetListOptions.None);
                    // The adapter factory result is cast to CommonAdapter<InstructionTypeInfo>;
                    // any other runtime type would throw InvalidCastException, which the generic
                    // catch logs as an unexpected error.
                    var ret = (CommonAdapter<InstructionTypeInfo>)Adapters.GetInstructionType();
                    return ret.GetObjectArrayFromXml(ds, "INSTRUCTIONTYPE");
                }
            }
            catch (SoapException ex)
            {
                // A SoapException is logged as a warning and rethrown with a bare throw, which
                // keeps its original stack trace and type for the SOAP layer.
                log.WarnFormat("GetInstructionTypes. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged as an error together with PortalUtils.BuildVersion
                // and rethrown unchanged. The same two-level catch is repeated in the web methods
                // below.
                log.ErrorFormat("GetInstructionTypes. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Удаление объекта (поручения или отчета) из системы с возможностью указать удалить ли дочерние объекты
        /// </summary>
        /// <param name="objectID">Идентификатор поручения </param>
        /// <param name="removeChildren">признак удаления дочерних объектов при удалении изменных</param>
        [WebMethod(true)]
        void IInstructionsSOAP12.DeleteObject(int objectID, Boolean removeChildren)
        {
            try
            {
                log.InfoFormat("DeleteObject вход. objectID={0}, removeChildren={1}", objectID, removeChildren);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Removal, including what removeChildren does, is left to
                    // InstructionFacade.DeleteInstruction; this method adds only logging and a
                    // connection with the repository ensured.
                    InstructionFacade.DeleteInstruction(connection, objectID, removeChildren);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("DeleteObject. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("DeleteObject. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Открыть отчет по поручению
        /// </summary>        
        /// <param name="openMode">Режим открытия параметров</param>
        /// <param name="reportID">Идентификатор открываемого отчета</param>
        /// <returns>Данные по отчету</returns>
        [WebMethod(true)]
        ReportInfo IInstructionsSOAP12.OpenReport(OpenMode[] openMode, int reportID)
        {
            try
            {
                // openMode is an array of flags; GetArrayText turns it into readable text for the
                // entry log.
                log.InfoFormat("OpenReport вход. reportID={0}, openMode={1}", reportID, openMode.GetArrayText());
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    ReportInfo ret = null;
                    bool openFiles, openDocuments, openSigs, openCoExecutors, openOperSigns, openRelation;

                    // Decodes the OpenMode array into six booleans. A report uses only the files,
                    // documents and signatures flags; the co-executor and operation-sign flags are
                    // not passed on.
                    WebEnumHelper.RetrieveOpenMode(openMode, out openFiles, out openDocuments, out openSigs, out openCoExecutors, out openOperSigns, out openRelation);
                    bool openESigs = false, openESigOperSigs = false;

                    // Signature loading is gated twice: the caller must ask for signatures and the
                    // session parameters must allow them. With signatures requested, FillESigns
                    // true and FillOperationESigns false, only electronic signatures are loaded;
                    // without the request both flags stay false whatever the session says.
                    if (openSigs)
                        ObtainEDSOpenStructure(out openESigs, out openESigOperSigs);
                    log.InfoFormat("OpenReport операция openFiles={0}, openDocuments={1}, openSigns={2}, openOperSigns={3}, reportID={4}", openFiles, openDocuments, openESigs, openESigOperSigs, openRelation);
                    // The facade builds the ReportInfo from the two open flags and the two
                    // resolved signature flags.
                    ret = InstructionFacade.GetReportInfo(connection, reportID, openFiles, openDocuments, openESigs, openESigOperSigs);
                    return ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("OpenReport. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("OpenReport. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Принять отчет
        /// </summary>
        /// <param name="reportID">отчет принимается</param>
        /// <param name="signInfo">Возможная информация о ЭЦП</param>
        /// <param name="instSign">Возможная информация о ЭЦП</param>
        /// <returns>Данные по отчету</returns>
        [WebMethod(true)]
        void IInstructionsSOAP12.AcceptReport(int reportID, SignInfo signInfo, InstructionSign instSign)
        {
            try
            {
                log.InfoFormat("AcceptReport вход. reportID={0}", reportID);
                // Both signature forms are traced before any connection is opened, so the input is
                // logged even when later checks reject it.
                DumpSign(signInfo);
                DumpSign(instSign);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    string tableName = "INSTRUCTION";

                    // Loads the report itself; its row sits in the INSTRUCTION table of the
                    // returned DataSet.
                    DataSet response = ReportHelper.GetReportDataSet(connection, reportID, GroupAttributes.Fixed);
                    if (response.Tables.Contains(tableName))
                    {
                        DataTable table = response.Tables[tableName];
                        // A present table with no rows means the report was not found.
                        if (table.IsEmpty())
                            throw new ObjectNotFoundFault("Отчет не найден: ID={0}", reportID);
                        // Only the report's receiver may accept it: the RECEIVER column of the
                        // first row must equal the current user, otherwise AccessDeniedFault is
                        // raised.
                        if (table.FirstRow().AsInt("RECEIVER") != BMHelper.GetCurrentUser(connection))
                        {
                            throw new AccessDeniedFault("Невозможно принять отчет ID = {0}, т.к. у него другой получатель", reportID);
                        }

                        // получаем исходную операцию, которая описывает передачу отчета в поручение
                        int operationTypeID = BMHelper.GetOperTypeID(connection, "REPORTMESSAGE");
                        // The report row is converted into an InstructionDataSet under the
                        // REPORTMESSAGE operation type. ApplySignatures must run before
                        // OperInstruction, because the signature travels inside the data set that
                        // OperInstruction then sends with ReportingAccept.
                        InstructionDataSet source = Instruction.TransformInstruction(table, false, operationTypeID);

                        // Прибиндим сюда полученную ЭЦП
                        ApplySignatures(reportID, signInfo, instSign, source, "принять отчет");

                        // Операция, котоаря описывает получение нового поручений
                        connection.Server.OperInstruction(connection.SessionID, source, InstructionEditType.ReportingAccept, InstructionEditTypeOptions.None);
                    }
                    else
                    {
                        // Without the INSTRUCTION table the method only logs a warning and returns
                        // normally; nothing is accepted and the caller gets no fault.
                        log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор отчета {1}",
                            tableName, reportID);
                    }
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("AcceptReport. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("AcceptReport. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Открыть поручение
        /// </summary>
        /// <param name="openMode">Режим открытия параметров</param>
        /// <param name="instructionID">Идентификатор открываемого поручения</param>        
        /// <returns>Данные поручения</returns>
        [WebMethod(true)]
        InstructionInfo IInstructionsSOAP12.OpenInstruction(OpenMode[] openMode, int instructionID, bool disableLogging)
        {
            try
            {
                log.InfoFormat("OpenInstruction вход. instructionID={0}, openMode={1}, disableLogging={2}", instructionID, openMode.GetArrayText(), disableLogging);
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    bool openFiles, openDocuments, openSigs, openCoExecutors, openOperSigns, openRelation;
                    // Unlike OpenReport, all six decoded flags reach the facade here, including
                    // co-executors, operation signatures and relations.
                    WebEnumHelper.RetrieveOpenMode(openMode, out openFiles, out openDocuments, out openSigs, out openCoExecutors, out openOperSigns, out openRelation);
                    bool openESigs = false, openESigOperSigs = false;

                    // Same double gate as in OpenReport: electronic signatures load only when
                    // requested and enabled in the session parameters.
                    if (openSigs)
                        ObtainEDSOpenStructure(out openESigs, out openESigOperSigs);
                    log.InfoFormat("OpenInstruction операция openFiles={0}, openDocuments={1}, openCoExecutors={2}, openSigns={3}, openOperSigns={4}, reportID={5}", openFiles, openDocuments, openCoExecutors, openESigs, openESigOperSigs, openRelation);
                    // disableLogging is passed straight to the facade; this method still writes
                    // its own entry and operation log lines.
                    return InstructionFacade.GetInstructionInfo(connection,
                        instructionID, openFiles, openDocuments,
                        openESigs, openESigOperSigs, openCoExecutors, openOperSigns, openRelation, disableLogging);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("OpenInstruction. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("OpenInstruction. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Удалить папку
        /// </summary>
        /// <param name="folderID">Идентификатор удаляемой папки</param>
        /// <param name="removeChildren">признак удаления дочерних объектов при удалении изменных</param>
        [WebMethod(true)]
        void IInstructionsSOAP12.DeleteFolder(int folderID, bool removeChildren)
        {
            try
            {
                log.InfoFormat("DeleteFolder вход. folderID={0}, removeChildren={1}", folderID, removeChildren);
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Folder removal and the handling of removeChildren are left to
                    // FolderHelper.DeleteFolder.
                    FolderHelper.DeleteFolder(connection, folderID, removeChildren);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("DeleteFolder. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("DeleteFolder. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Merges the two signature forms a client may send, SignInfo and InstructionSign, into one
        /// InstructionSign and adds it to the data set. Neither present: nothing is added. Only
        /// instSign: it is used unchanged. Only signInfo: its body becomes the operation signature,
        /// with no instruction signature and version 0. Both: they must agree, and a fresh object
        /// combines them, so neither argument is modified. operLabelForLog fills the {1} slot of
        /// the fault messages with the caller's action text.
        /// </summary>
        protected void ApplySignatures(int instructionId, SignInfo signInfo, InstructionSign instSign,
            InstructionDataSet instructionDataSet, string operLabelForLog)
        {
            // Приводим вторую форму из 2-х к первой на-время
            InstructionSign sign = null;
            if (instSign != null)
            {
                sign = new InstructionSign();
                if (signInfo != null)
                {
                    // When both forms are supplied, at least one of them must carry an operation
                    // signature.
                    if (instSign.OperationSign == null && signInfo.SignBody == null)
                        throw new TalbeVia.Web.BusinessLogic.Exceptions.Utils.InvalidArgumentFault(log, null,
                            "Невозможно {1} ID = {0}, т.к. во всех указанных параметрах ЭЦП отсутствуют подписи операции",
                            instructionId, operLabelForLog);
                    // If both carry one, the byte arrays must match element by element through
                    // SequenceEqual; equal content in two separate arrays passes.
                    if (instSign.OperationSign != null && signInfo.SignBody != null
                        && !instSign.OperationSign.SequenceEqual(signInfo.SignBody))
                        throw new TalbeVia.Web.BusinessLogic.Exceptions.Utils.InvalidArgumentFault(log, null,
                            "Невозможно {1} ID = {0}, т.к. в указанных параметрах ЭЦП подписи операций не совпадает",
                            instructionId, operLabelForLog);
                    // An OperationTypeID of 0 in instSign counts as unset and is not compared.
                    // Example: instSign 0 with signInfo 7 passes and yields 7; instSign 7 with
                    // signInfo 5 raises InvalidArgumentFault.
                    if (instSign.OperationTypeID != 0 && instSign.OperationTypeID != signInfo.OperationTypeID)
                        throw new TalbeVia.Web.BusinessLogic.Exceptions.Utils.InvalidArgumentFault(log, null,
                            "Невозможно {1} ID = {0}, т.к. в указанных параметрах ЭЦП типы операций не совпадают",
                            instructionId, operLabelForLog);

                    // The instruction signature and version can come only from instSign, since
                    // SignInfo has no such fields.
                    sign.InstructionSign1 = instSign.InstructionSign1;
                    // instSign's operation signature wins; signInfo.SignBody is used only when
                    // instSign has none.
                    sign.OperationSign = instSign.OperationSign ?? signInfo.SignBody;
                    sign.OperationTypeID = instSign.OperationTypeID != 0 ? instSign.OperationTypeID
                        : signInfo.OperationTypeID;
                    sign.Version = instSign.Version;
                }
                else
                    sign = instSign;
            }
            else if (signInfo != null)
            {
                sign = new InstructionSign();
                // With SignInfo alone the signature body is mandatory, because it becomes the only
                // signature attached.
                if (signInfo.SignBody == null)
                    throw new TalbeVia.Web.BusinessLogic.Exceptions.Utils.InvalidArgumentFault(log, null,
                        "Невозможно {1} ID = {0}, т.к. в указанном параметре ЭЦП отсутствует подпись операции",
                        instructionId, operLabelForLog);

                // An InstructionSign built from SignInfo carries no instruction signature and
                // version 0.
                sign.InstructionSign1 = null;
                sign.OperationSign = signInfo.SignBody;
                sign.OperationTypeID = signInfo.OperationTypeID;
                sign.Version = 0;
            }

            if (sign != null)
            {
                // When an instruction signature is present, an empty INSTRUCTIONESIGNS row is
                // added to the data set first, and only then does AddSignatures attach the
                // signatures with index 0.
                if (sign.InstructionSign1 != null)
                    instructionDataSet.INSTRUCTIONESIGNS.AddINSTRUCTIONESIGNSRow(instructionDataSet.INSTRUCTIONESIGNS.NewINSTRUCTIONESIGNSRow());

                Instruction.AddSignatures(instructionDataSet, sign, 0);
            }
        }
        /// <summary>
        /// Reads the two signature-loading switches from the session parameters: FillESigns for
        /// electronic signatures and FillOperationESigns for operation signatures. Callers invoke
        /// it only after the client has asked for signatures, so the session can narrow such a
        /// request but never widen it.
        /// </summary>
        internal void ObtainEDSOpenStructure(out bool openESigns, out bool openOperESigns)
        {
            openESigns = BMWebSession.GetSessionParameters(Session).FillESigns;
            openOperESigns = BMWebSession.GetSessionParameters(Session).FillOperationESigns;
        }

        /// <summary>
        /// Создать проект поручения
        /// </summary>
        /// <param name="projectData">Данные нового проекта</param>
        /// <returns></returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.CreateProject(UpdateInstructionData projectData)
        {
            try
            {
                // Only the presence of projectData is logged here; its fields are written by
                // DumpProjectData.
                log.InfoFormat("CreateProject вход. projectData={0}", projectData == null ? "<null>" : "Объект не пустой");
                // Tracing runs before validation, so rejected input still reaches the log.
                DumpProjectData(projectData); // трассировка
                ValidateProjectData(projectData); // Входные данные корректны?

                // The connection is opened only after validation has passed.
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Builds a new InstructionDataSet from the client data; AdjustInstructionFiles
                    // then updates its file entries through the connection before anything is
                    // saved.
                    InstructionDataSet instructionDataSet = Instruction.TransformInstruction(projectData);
                    Instruction.AdjustInstructionFiles(connection, projectData, instructionDataSet);

                    // ProjectOperCreate saves the data set as a new project, and the MailID of the
                    // save result identifies it.
                    long ret = connection.Server.SaveInstruction(connection.SessionID, instructionDataSet,
                            InstructionEditType.ProjectOperCreate).MailID;
                    // MailID is a long narrowed to int; in C#'s default unchecked context a value
                    // above Int32.MaxValue would wrap instead of throwing. The same cast is used
                    // by the other creating methods below.
                    return (int)ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("CreateProject. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CreateProject. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Обновить проект поручения
        /// </summary>
        /// <param name="projectID">Идентификатор обновляемого проекта</param>
        /// <param name="projectData">Данные обновленного проекта</param>
        /// <returns>Идентификатор обновленного проекта</returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.UpdateProject(int projectID, UpdateInstructionData projectData)
        {
            try
            {
                log.InfoFormat("UpdateProject вход. projectID={0}, projectData={1}", projectID, projectData == null ? "<null>" : "Объект не пустой");
                DumpProjectData(projectData); // трассировка
                ValidateProjectData(projectData); // Входные данные корректны?

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Stays 0 when the project could not be loaded, so the caller receives 0
                    // instead of a fault in that case.
                    long result = 0;
                    // Сначала загружаем поручение
                    DataSet dSet = InstructionFacade.LoadProject(connection, projectID);
                    // The INSTRUCTION table must be present for the update to go ahead; otherwise
                    // only a warning is logged.
                    if (dSet.Tables.Contains("INSTRUCTION"))
                    {
                        // Если поручение загрузилось, то кэшируем и проверяем обновить сможем или нет
                        int userID = BMHelper.GetCurrentUser(connection);
                        // Only the creator may edit; IsCreator is asked with its third argument
                        // true, as in the other creator checks of this class.
                        if (!Instruction.IsCreator(userID, dSet.Tables["INSTRUCTION"], true))
                        {
                            throw new AccessDeniedFault("Нет прав на редактирование");
                        }

                        InstructionDataSet instructionDataSet = Instruction.TransformInstruction(projectData);
                        // Setting F_ID of the first instruction row to projectID ties the rebuilt
                        // data to the existing project before SaveInstruction runs with
                        // ProjectOperEdit.
                        instructionDataSet.Instructions[0].F_ID = projectID;

                        // Files are adjusted on the rebuilt data set the same way as in
                        // CreateProject.
                        Instruction.AdjustInstructionFiles(connection, projectData, instructionDataSet);

                        result = connection.Server.SaveInstruction(connection.SessionID,
                            instructionDataSet, InstructionEditType.ProjectOperEdit).MailID;
                    }
                    else
                    {
                        log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор проекта поручения {1}",
                            "INSTRUCTION", projectID);
                    }
                    return (int)result;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("UpdateProject. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UpdateProject. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Создать отчет
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения, на основании которого создается отчет</param>
        /// <param name="reportData">Данные отчета по поручению</param>
        /// <returns>Идентификатор созданного отчета</returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.CreateReport(int instructionID, UpdateReportData reportData, int folderID, bool folderIDSpecified)
        {
            try
            {
                log.InfoFormat("CreateReport вход. instructionID={0}, reportData={1}, folderID={2}, folderIDSpecified={3}", instructionID,
                    reportData == null ? "<null>" : "Объект не пустой", folderID, folderIDSpecified);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Loads the parent instruction with the Minimal attribute group; the result is
                    // used only for the state check below.
                    DataSet dSet = InstructionFacade.GetInstructionsDataSet(connection, instructionID, GroupAttributes.Minimal, false);
                    string tableName = "INSTRUCTION";
                    if (dSet.Tables.Contains(tableName))
                    {
                        // A report may be created only while the instruction is Active or InWork;
                        // any other state, Revoked for example, raises InvalidOperationFault.
                        if (!Instruction.IsState(dSet.Tables[tableName], MailState.Active) && !Instruction.IsState(dSet.Tables[tableName], MailState.InWork))
                        {
                            throw new InvalidOperationFault("Поручение с идентификатором {0},не находится в состоянии активно или в работе, для поручение с таким состоянием нельзя создать отчет", instructionID);
                        }
                    }
                    else
                    {
                        // If the table is missing, the state check is skipped with a warning and
                        // report creation still goes ahead.
                        log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор проекта поручения {1}",
                            tableName, instructionID);
                    }


                    // The facade creates the report and returns its ID as a long.
                    long ret = InstructionFacade.CreateReport(connection, instructionID, reportData);
                    // The new report is moved only when the client marked folderID as specified
                    // and it is non-zero; folderIDSpecified true with folderID 0 leaves the report
                    // where the facade placed it.
                    if (folderIDSpecified && folderID != 0)
                    {
                        log.InfoFormat("CreateReport вход. instructionID={0}, folderID={1},", ret, folderID);
                        InstructionFacade.MoveInstructionToFolder(connection, ret, folderID);
                    }
                    return (int)ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("CreateReport. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CreateReport. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Получить иерархию папок
        /// </summary>
        /// <param name="parentFolderID">Идентификатор родительской папки (0 для первоначально загрузки иерархии)</param>
        /// <param name="depth">Глубина иерархии, задаваемая число ветвлений</param>
        /// <returns>Массив папок</returns>
        [WebMethod(true)]
        FolderInfo[] IInstructionsSOAP12.GetFolderList(int parentFolderID, int depth)
        {
            // Extra columns requested when a non-system folder is read from the database, so the
            // returned FolderInfo carries creator and creation time.
            const string colCreator = "Creator";
            const string colCreateTime = "CreateDateTime";
            try
            {
                log.InfoFormat("GetFolderList вход. parentFolderID={0}, depth={1}", parentFolderID, depth);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    List<FolderInfo> folderList = new List<FolderInfo>();
                    // Whether the session allows personal folders; it changes both the top-level
                    // list and the depth handling below.
                    bool enableUserFolders = BMWebSession.GetSessionParameters(Session).EnableUserFolders;
                    // Working depth: the top-level branch may raise it by one, and it is lowered
                    // again before subfolders are read.
                    int newdDepth = depth;
                    // parentFolderID 0 asks for the top of the hierarchy, which
                    // Folder.GetListSystemFolder builds without reading through the connection.
                    if (parentFolderID == 0) // верхний уровень
                    {
                        log.InfoFormat("GetFolderList Идентификатор родительской папки. parentFolderID={0}. получают с системных папок (верхний уровень)",
                            parentFolderID);
                        // Depth 0 at the top level returns an empty array, not null.
                        if (depth == 0)
                        {
                            log.InfoFormat("GetFolderList Идентификатор родительской папки. parentFolderID={0} и глубина depth={1}",
                                parentFolderID, depth);
                            log.DebugFormat("GetFolderList. возвращен [0]");
                            return new FolderInfo[0];
                        }
                        else
                        {
                            log.InfoFormat("GetFolderList Идентификатор родительской папки. parentFolderID={0} и глубина depth={1}",
                                parentFolderID, depth);

                            folderList = Folder.GetListSystemFolder(enableUserFolders);
                            // With personal folders enabled and depth above 1, folders that also
                            // appear in the list built without personal folders are removed by ID,
                            // and the depth is raised by one. After the later decrement the
                            // subfolder search therefore runs with the requested depth itself:
                            // depth 2 becomes 3, then 2 again.
                            if (enableUserFolders && depth > 1)
                            {
                                // Ветка для пользователя типа Ответственный по документу, которому разрешен доступ
                                // к личным папкам и не включены почтовые справочники
                                // Ведем по введенной глубине, если это почтовое поручение, а не личная папка 
                                List<FolderInfo> nonRootFolderInfo = Folder.GetListSystemFolder(false);
                                folderList.RemoveAll(x => nonRootFolderInfo.Any(y => y.ID == x.ID));
                                newdDepth = depth + 1;
                            }
                        }
                    }
                    else
                    {
                        // A non-zero parent is first looked up among system folders; if it is not
                        // one, it is read from the INSTRUCTIONFOLDER table with the creator
                        // columns.
                        FolderInfo rootInfo = Folder.GetSystemFolder(parentFolderID);
                        if (rootInfo == null)
                        {
                            log.InfoFormat("GetFolderList Подпапки входной папки являются системными");
                            DataSet dSet = FolderHelper.GetFoldersDataSet(connection,
                                parentFolderID, GroupAttributes.Fixed, new string[] { colCreator, colCreateTime });
                            // Only the first row of the result is used as the root folder.
                            List<FolderInfo> result = Adapters.GetFolder().GetObjectList(dSet.Tables["INSTRUCTIONFOLDER"]);

                            if (result != null && result.Count > 0)
                                rootInfo = result[0];
                            else
                            {
                                log.DebugFormat("GetFolderList. возвращен <null>");
                                // Unlike the depth-0 case above, an unknown folder yields null
                                // rather than an empty array.
                                return null;
                            }
                        }
                        // For a non-zero parent the list starts with exactly one entry, the parent
                        // itself, and depth 0 returns just that entry.
                        folderList.Add(rootInfo);
                    }

                    // Если не глубина не был указан, то вторая глубина и все проваливаются
                    if (newdDepth == 0)
                        return folderList.ToArray();
                    // Depth 1 at the top level returns only the top-level folders, with no
                    // subfolders.
                    if (newdDepth == 1 && parentFolderID == 0)
                    {
                        return folderList.ToArray();
                    }
                    // At the top level the depth is lowered by one, because the top-level list
                    // itself already fills one level. Example without personal folders: depth 2
                    // becomes 1, so each top-level folder gets one level of subfolders.
                    if (newdDepth > 1 && parentFolderID == 0)
                        newdDepth--;

                    List<FolderInfo> subFolders;

                    // With several folders in the list, subfolders are gathered for each one and
                    // appended after all of them, so the result holds the parents first and then
                    // their subfolders in parent order. With a single entry the search is made for
                    // parentFolderID directly.
                    if (folderList.Count > 1)
                    {
                        subFolders = new List<FolderInfo>();

                        foreach (FolderInfo info in folderList)
                            subFolders.AddRange(FolderHelper.GetSubFolderList(connection, info.ID, newdDepth, enableUserFolders));
                        folderList.AddRange(subFolders);
                    }
                    else
                        folderList.AddRange(FolderHelper.GetSubFolderList(connection, parentFolderID, newdDepth, enableUserFolders));

                    log.DebugFormat("GetFolderList. возвращено {0} папок", folderList.Count);
                    return folderList.ToArray();
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("GetFolderList. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetFolderList. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Получить информацию о предопределенных папок и их подпапки
        /// </summary>
        /// <param name="folderType">Тип запрашиваемой папки</param>
        /// <returns>Информация об искомой папке</returns>
        [WebMethod(true)]
        FolderInfo IInstructionsSOAP12.GetPredefinedFolder(PredefinedFolderType folderType)
        {
            try
            {
                log.InfoFormat("GetPredefinedFolder вход. folderType={0}", folderType);
                Int32 IDFilder;
                // Maps each supported PredefinedFolderType to a fixed numeric folder ID and
                // returns the system folder with that ID; no server connection is opened. An enum
                // value without a case logs a warning and returns null.
                switch (folderType)
                {
                    case PredefinedFolderType.Archived:
                        IDFilder = 2100;
                        break;
                    case PredefinedFolderType.INBOX:
                        IDFilder = 1999;
                        break;
                    case PredefinedFolderType.InWork:
                        IDFilder = 2101;
                        break;
                    case PredefinedFolderType.LeftOver:
                        IDFilder = 2102;
                        break;
                    case PredefinedFolderType.Notices:
                        IDFilder = 2103;
                        break;
                    case PredefinedFolderType.Outbox:
                        IDFilder = 2104;
                        break;
                    case PredefinedFolderType.Overdue:
                        IDFilder = 2106;
                        break;
                    case PredefinedFolderType.Pending:
                        IDFilder = 2107;
                        break;
                    case PredefinedFolderType.Prepared:
                        IDFilder = 2108;
                        break;
                    case PredefinedFolderType.Sent:
                        IDFilder = 2109;
                        break;
                    case PredefinedFolderType.Trash:
                        IDFilder = 2110;
                        break;
                    default:
                        log.WarnFormat("GetPredefinedFolder: не найдена информация для типа [{0}]", folderType);
                        return null;
                }
                // GetSystemFolder can itself return null, as GetFolderList checks, and such a null
                // is passed on to the caller.
                return Folder.GetSystemFolder(IDFilder);
            }
            catch (SoapException ex)
            {
                log.WarnFormat("GetPredefinedFolder. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetPredefinedFolder. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Переместить объект из одной папки в другую
        /// </summary>
        /// <param name="objectID">Идентификатор объекта, над которым выполняется операция</param>
        /// <param name="folderID">Идентификатор целевой папки, куда перемещается объект</param>
        [Obsolete]
        [WebMethod(true)]
        void IInstructionsSOAP12.MoveObjectToFolder(int objectID, int folderID)
        {
            try
            {
                log.InfoFormat("MoveObjectToFolder вход. objectID={0}, folderID={1}", objectID, folderID);

                // Opened without EnsureRepository, as in MoveInstructionToFolder below; the move
                // itself is done by InstructionFacade.
                using (IDisposableTalbeViaConnection connection = GetServerConnection(false))
                {
                    InstructionFacade.MoveInstructionToFolder(connection, objectID, folderID);
                }
            }
            catch (SoapException ex)
            {
                // The exception fills {0}, so the object and folder IDs take slots {1} and {2};
                // the error branch shifts them by one more because the build version comes first.
                log.WarnFormat("MoveObjectToFolder(objectID {1}, folderID {2}). Известная ошибка: {0}", ex, objectID, folderID);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("MoveObjectToFolder(objectID {2}, folderID {3}). Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex, objectID, folderID);
                throw;
            }
        }

        /// <summary>
        /// Переместить поручение из одной папки в другую
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения, над которым выполняется операция</param>
        /// <param name="sourceFolderID">Идентификатор папки, откуда перемещается объект</param>
        /// <param name="destinationFolderID">Идентификатор целевой папки, куда перемещается объект, куда папка</param>
        [WebMethod(true)]
        void IInstructionsSOAP12.MoveInstructionToFolder(int instructionID, int sourceFolderID, int destinationFolderID)
        {
            try
            {
                log.InfoFormat("MoveInstructionToFolder вход. instructionID={0}, sourceFolderID={1}, destinationFolderID={2}",
                    instructionID, sourceFolderID, destinationFolderID);
                using (IDisposableTalbeViaConnection connection = GetServerConnection(false))
                {
                    // Unlike MoveObjectToFolder, both the source and the destination folder are
                    // sent, and the call goes straight to connection.Server without the facade.
                    connection.Server.MoveInstructionToFolder(connection.SessionID, instructionID,
                        sourceFolderID, destinationFolderID);
                }
                // The exit line is written only when the move returned without an exception.
                log.InfoFormat("MoveInstructionToFolder выход.");
            }
            catch (SoapException ex)
            {
                log.WarnFormat("MoveInstructionToFolder(instructionID {1}, sourceFolderID {2}, destinationFolderID {3}). Известная ошибка: {0}",
                    ex, instructionID, sourceFolderID, destinationFolderID);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("MoveInstructionToFolder(instructionID {2}, sourceFolderID {3}, destinationFolderID {4}). Неожиданная ошибка ({0}): {1}",
                    PortalUtils.BuildVersion, ex, instructionID, sourceFolderID, destinationFolderID);
                throw;
            }
        }

        /// <summary>
        /// Создать проект поручения не для себя (на основании существующего)
        /// </summary>
        /// <param name="sourceInstructionID">Источник</param>
        /// <param name="instructionData">Данные нового проекта</param>
        /// <returns></returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.ReplaceInstruction(int sourceInstructionID, UpdateSingleInstructionData instructionData)
        {
            try
            {
                log.InfoFormat("ReplaceInstruction вход. sourceInstructionID={0}, instructionData={1}", sourceInstructionID,
                    instructionData == null ? "<null>" : "Объект не пустой");
                DumpProjectData(0, instructionData); // трассировка

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Returns 0 when the source instruction could not be loaded; nothing is saved
                    // or deleted in that case.
                    int retVal = 0;
                    string tableName = "INSTRUCTION";
                    // The source is read with the Minimal attribute group, and its row becomes the
                    // base of the replacement.
                    DataSet dSet = InstructionFacade.GetInstructionsDataSet(connection, sourceInstructionID, GroupAttributes.Minimal, false);
                    if (dSet.Tables.Contains(tableName))
                    {
                        // The source row is converted under the EDITMESSAGE operation type, and
                        // UpdateInstructionRow then overlays the client data on the first
                        // instruction row.
                        InstructionDataSet source = Instruction.TransformInstruction(dSet.Tables[tableName], false,
                            BMHelper.GetOperTypeID(connection, "EDITMESSAGE"));
                        Instruction.UpdateInstructionRow(source, source.Instructions[0], instructionData);

                        // The replacement is saved first with InstructionEditType.Replace and its
                        // MailID becomes the result. Only after that call returns is the source
                        // set to MailState.Deleted, so an exception from the save leaves the
                        // source state untouched.
                        retVal = (int)connection.Server.SaveInstruction(connection.SessionID,
                            source, InstructionEditType.Replace).MailID;

                        // Source instruction must be deleted
                        var updateFields = new Dictionary<string, object> { { "State", (int)MailState.Deleted } };
                        // The update map holds just the State field.
                        connection.Server.UpdateInstruction(connection.SessionID, sourceInstructionID, updateFields);
                    }
                    else
                    {
                        log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор проекта поручения {1}",
                            tableName, sourceInstructionID);
                    }

                    return retVal;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("ReplaceInstruction. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ReplaceInstruction. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Перенаправить поручение
        /// </summary>
        /// <param name="sourceInstructionID">Исходное поручение</param>
        /// <param name="instructionData">Параметры нового поручения, в том числе и получатель</param>
        /// <returns>Идентификатор цепочки поручений</returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.RedirectInstruction(int sourceInstructionID, UpdateInstructionData instructionData)
        {
            try
            {
                log.InfoFormat("RedirectInstruction вход. sourceInstructionID={0}, instructionData={1}", sourceInstructionID,
                    instructionData == null ? "<null>" : "Объект не пустой");
                DumpProjectData(instructionData); // трассировка
                ValidateProjectData(instructionData); // Входные данные корректны?

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // The new instruction is built from the client data, as in CreateProject.
                    InstructionDataSet instructionDataSet = Instruction.TransformInstruction(instructionData);
                    // F_ID of the first row is set to the source instruction, which links the
                    // redirect to it when SaveInstruction runs with InstructionEditType.Redirect;
                    // the returned MailID is the result.
                    instructionDataSet.Instructions[0].F_ID = sourceInstructionID;
                    Instruction.AdjustInstructionFiles(connection, instructionData, instructionDataSet);

                    // Создание проекта поручения, как переадресация с другой переменной
                    long ret = connection.Server.SaveInstruction(connection.SessionID, instructionDataSet,
                            InstructionEditType.Redirect).MailID;
                    return (int)ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RedirectInstruction. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RedirectInstruction. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Повторить поручение
        /// </summary>
        /// <param name="reportID">Отчет, на котором основан новый проект</param>
        /// <param name="instructionData">Данные повторного поручения</param>
        /// <returns></returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.RepeatInstruction(int reportID, UpdateSingleInstructionData instructionData)
        {
            try
            {
                log.InfoFormat("RepeatInstruction вход. reportID={0}, instructionData={1}", reportID,
                    instructionData == null ? "<null>" : "Объект не пустой");
                // Order -1 distinguishes this log entry from main-instruction entries numbered 0
                // and co-executor entries numbered from 1.
                DumpProjectData(-1, instructionData); // трассировка
                // Only the single-instruction rule applies here: the data must not be null.
                ValidateInstructionData(instructionData); // Входные данные корректны?

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Loading the report and building the repeated instruction are both done by
                    // InstructionFacade.RepeatInstruction.
                    long ret = InstructionFacade.RepeatInstruction(connection, reportID, instructionData);
                    return (int)ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RepeatInstruction. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RepeatInstruction. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Обновить проект отчета
        /// </summary>
        /// <param name="reportID">Идентификатор проекта отчета</param>
        /// <param name="reportData">Данные клиентской информации для проекта отчета</param>
        /// <returns>Идентификатор отчета</returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.UpdateReportProject(int reportID, UpdateReportData reportData)
        {
            try
            {
                log.InfoFormat("UpdateReportProject вход. reportID={0}, reportData={1}", reportID, reportData == null ? "<null>" : "Объект не пустой");
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Stays 0 when the report table is missing, and is then the return value.
                    int ret = 0;
                    string tableName = "INSTRUCTION";
                    // Loads the report with the Fixed attribute group; its table is read twice
                    // below, once as an InstructionDataSet and once through the instruction
                    // adapter for the creator check.
                    DataSet dSet = ReportHelper.GetReportDataSet(connection, reportID, GroupAttributes.Fixed);
                    if (dSet.Tables.Contains(tableName))
                    {
                        InstructionDataSet source = Instruction.TransformInstruction(dSet.Tables[tableName], false,
                            BMHelper.GetOperTypeID(connection, "EDITMESSAGE"));
                        List<SingleInstructionData> tempResult = Adapters.GetInstruction().GetObjectList(dSet.Tables[tableName]);
                        // Only the report's creator may update it; the adapter's first item
                        // supplies CreatorID.
                        if (tempResult[0].CreatorID != BMHelper.GetCurrentUser(connection))
                        {
                            throw new AccessDeniedFault("Невозможно обновить объект ID={0}, т.к. он создан другим пользователем", reportID);
                        }
                        // Client data overlays the first instruction row, and SetupReportFiles
                        // then updates the report's files on the same data set before it is sent.
                        Instruction.UpdateInstructionRow(source, source.Instructions[0], reportData);

                        // Заменим файлы в отчете, если надо
                        Instruction.SetupReportFiles(connection, reportData, source);

                        // ProjectReportOperOpen is sent through OperInstruction rather than
                        // SaveInstruction; its MailID, narrowed to int, is returned.
                        ret = (int)connection.Server.OperInstruction(connection.SessionID, source, 
                            InstructionEditType.ProjectReportOperOpen, InstructionEditTypeOptions.None).MailID;
                    }
                    else
                    {
                        log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор отчета {1}",
                            tableName, reportID);
                    }
                    return ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("UpdateReportProject. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UpdateReportProject. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Перенаправить отчет как отчет
        /// </summary>
        /// <param name="sourceReportID">Отчет, который перенаправляем</param>
        /// <param name="targetInstructionID">Поручение, к которому перенаправляем</param>
        /// <param name="reportData">Для проверки выполнения работы</param>
        /// <returns></returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.RedirectReportAsReport(int sourceReportID, int targetInstructionID, UpdateReportData reportData)
        {
            try
            {
                log.InfoFormat("RedirectReportAsReport вход. sourceReportID={0}, targetInstructionID={1}, reportData={2}", sourceReportID, targetInstructionID,
                    reportData == null ? "<null>" : "Объект не пустой");

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    int ret = 0;
                    string tableName = "INSTRUCTION";
                    // The source report is read with Minimal attributes and the target instruction
                    // with Fixed; both come back as INSTRUCTION tables.
                    DataSet dSet = InstructionFacade.GetInstructionsDataSet(connection, sourceReportID, GroupAttributes.Minimal, false);
                    DataSet dSetTarget = InstructionFacade.GetInstructionsDataSet(connection, targetInstructionID, GroupAttributes.Fixed, false);
                    int userID = BMHelper.GetCurrentUser(connection);

                    // Get reciever ID for instruction and check move access
                    if (dSetTarget.Tables.Contains(tableName))
                    {
                        // The target's first row is passed as the instruction argument of
                        // CanSendReport with the report argument null, the reverse of SendReport,
                        // which passes the report row and null.
                        var instructionRow = dSetTarget.Tables[tableName].FirstRow();
                        if (!InstructionFacade.CanSendReport(connection, userID, null, instructionRow))
                        {
                            throw new AccessDeniedFault("Невозможно перенаправить отчет как отчет по объекту ID={0}, т.к. исходное поручение отправлено другому пользователю", sourceReportID);
                        }
                    }

                    // The source must be loaded for anything to be created; a missing target table
                    // only skips the target access check.
                    if (dSet.Tables.Contains(tableName))
                    {
                        // The current user must be the receiver of the source report.
                        if (dSet.Tables[tableName].FirstRow().AsInt("RECEIVER") != userID)
                        {
                            throw new AccessDeniedFault("Невозможно перенаправить отчет как отчет по объекту ID={0}, т.к. он отправлен другому пользователю", sourceReportID);
                        }

                        // A new report is created on the target instruction from reportData, then
                        // an INSTRUCTIONSHEAF object links it to the source, with the new report
                        // as ChildID, the source as ParentID and INSTRUCTIONSHEAFTYPE 2.
                        ret = (int)InstructionFacade.CreateReport(connection, targetInstructionID, reportData);
                        var createArgs = new Dictionary<string, object>
                            {{"ChildID", ret}, {"ParentID", sourceReportID}, {"INSTRUCTIONSHEAFTYPE", 2}};
                        connection.Server.CreateObject(connection.SessionID, null, "INSTRUCTIONSHEAF",
                            sourceReportID, createArgs);
                    }
                    else if (dSetTarget.Tables.Contains(tableName))
                    {
                        // With the source missing, the warning names the source report when the
                        // target did load and the target instruction otherwise; both cases return
                        // 0.
                        log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор отчета {1}",
                            tableName, sourceReportID);
                    }
                    else
                    {
                        log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор проекта поручения {1}",
                            tableName, targetInstructionID);
                    }
                    return ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RedirectReportAsReport. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RedirectReportAsReport. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Перенаправить отчет как поручение
        /// </summary>
        /// <param name="sourceReportID">Отчет, который перенаправляется</param>
        /// <param name="instructionData">Параметры нового проекта, основанного на отчете</param>
        /// <returns>Идентификатор проекта поручения</returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.RedirectReportAsInstruction(int sourceReportID, UpdateInstructionData instructionData)
        {
            try
            {
                log.InfoFormat("RedirectReportAsInstruction вход. sourceReportID={0}, instructionData={1}", sourceReportID, instructionData == null ? "<null>" : "Объект не пустой");
                DumpProjectData(instructionData); // трассировка
                ValidateProjectData(instructionData); // Входные данные корректны?

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // The new project is built, file-adjusted and saved with the same three calls
                    // as in CreateProject.
                    InstructionDataSet instructionDataSet = Instruction.TransformInstruction(instructionData);
                    Instruction.AdjustInstructionFiles(connection, instructionData, instructionDataSet);

                    long ret = connection.Server.SaveInstruction(connection.SessionID, instructionDataSet,
                                                InstructionEditType.ProjectOperCreate).MailID;

                    // The saved project is then linked to the source report through an
                    // INSTRUCTIONSHEAF object with the same layout and type 2 as in
                    // RedirectReportAsReport; the link is made only after the save has returned an
                    // ID.
                    var createArgs = new Dictionary<string, object>
                            {{"ChildID", ret}, {"ParentID", sourceReportID}, {"INSTRUCTIONSHEAFTYPE", 2}};
                    connection.Server.CreateObject(connection.SessionID, null, "INSTRUCTIONSHEAF",
                        sourceReportID, createArgs);

                    return (int)ret;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RedirectReportAsInstruction. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RedirectReportAsInstruction. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Получить список объектов папки
        /// </summary>
        /// <param name="folderID">Идентификатор папки</param>
        /// <param name="itemType">Тип требуемых объектов, возможно и поручения, и отчеты</param>
        /// <param name="startPosition">Стартовая позиция от истока таблицы</param>
        /// <param name="itemCount">Определяет число возвращаемых объектов (0 означает все)</param>
        /// <param name="sortedFileds">Определяет поля, по которым нужно провести сортировку</param>
        /// <param name="filter">Фильтр выборочных параметров</param>
        [WebMethod(true)]
        InstructionListItem[] IInstructionsSOAP12.ReadFolderObjects(int folderID,
            int startPosition, int itemCount, ReadItemType itemType, SortedField[] sortedFileds, Constraints filter,
            bool disableLogging)
        {
            try
            {
                // The logged startPosition and itemCount are the values as received; they are
                // adjusted only on the next line.
                log.InfoFormat("ReadFolderObject вход. folderID={0}, itemType={1}, startPosition={2},  itemCount={3}, disableLogging={4}", folderID, itemType, startPosition, itemCount, disableLogging);
                // AdjustPagingSettings may change both values through ref before they reach the
                // facade.
                PagingHelper.AdjustPagingSettings(ref startPosition, ref itemCount);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Sorting, filtering and paging are applied by the facade; disableLogging is
                    // forwarded to it.
                    var ret = InstructionFacade.GetInstructionFolderItems(connection, folderID, itemType,
                        startPosition, itemCount, sortedFileds, filter, disableLogging);

                    // A null result is returned as null without tracing, while a non-null one,
                    // even an empty array, goes through DumpList first.
                    if (ret != null)
                    {
                        DumpList(ret);
                        return ret;
                    }
                    return null;
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("ReadFolderObject. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ReadFolderObject. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Отправить проект поручения на указанных получателей
        /// </summary>
        /// <param name="projectID">Идентификатор отправляемого проекта</param>
        /// <param name="signs">Данные по ЭЦП для операций с поручением</param>
        /// <returns>Перечень идентификаторов поручений, получившиеся в результате отправки поручения</returns>
        [WebMethod(true)]
        int[] IInstructionsSOAP12.SendInstruction(int projectID, SendInstructionSign[] signs)
        {
            try
            {
                // ArrayInfo logs only the number of signatures; each one is then traced separately
                // through DumpSign.
                log.InfoFormat("SendInstruction вход. projectID={0}, signs={1}", projectID, ArrayInfo(signs));
                if (signs != null)
                    foreach (SendInstructionSign sign in signs)
                        DumpSign(sign);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Сначала загружаем поручение
                    DataSet projectDataSet = InstructionFacade.LoadProject(connection, projectID);

                    // Проверим, что вытащили проекты (если нет, то скорее всего нет прав)
                    DataTable instructionTable = projectDataSet.Tables["INSTRUCTION"];
                    if (instructionTable == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор поручения {projectID}");
                    }

                    // A project with rows goes on to sending; an empty table leads to
                    // ObjectNotFoundFault at the end of the method.
                    if (!instructionTable.IsEmpty())
                    {
                        // Если поручение загрузилось, то кэшируем и проверяем обновить сможем или нет
                        int userID = BMHelper.GetCurrentUser(connection);
                        // The creator check runs on the loaded project table; on failure
                        // AccessDeniedFault names both the project and the user.
                        if (!Instruction.IsCreator(userID, instructionTable, true))
                        {
                            throw new AccessDeniedFault("Проект с идентификатором {0}, содержит поручения не принадлежащие пользователю {1}",
                                projectID, userID);
                        }

                        // Получаем исходную операцию, которая предшествовала отправке
                        int sourceOperID = BMHelper.GetOperTypeID(connection, "EDITMESSAGE");
                        InstructionDataSet source = Instruction.TransformInstruction(instructionTable, false, sourceOperID);

                        // Добавляем версии файлов из полученного набора данных
                        DataSet versionsDataSet = BMHelper.GetFileVersionDataSet(connection,
                            projectID, GroupAttributes.Fixed);
                        // File versions of the project are added only when the VERSION table
                        // exists and has rows; a missing table is only logged.
                        DataTable versionTable = versionsDataSet.Tables["VERSION"];
                        if (versionTable == null)
                        {
                            log.WarnFormat(
                                $"Полученный в результате запроса DataSet, не содержит нужной таблицы VERSION. Идентификатор поручения {projectID}");
                        }
                        else if (!versionTable.IsEmpty())
                        {
                            Instruction.AddFileVersions(source, versionTable);
                        }

                        // Добавляем полученные подписи
                        if (signs != null && signs.Length > 0)
                            Instruction.AddSign(source, signs);

                        // Вызываем отправку
                        SendMailResult res =
                            connection.Server.SendInstruction(connection.SessionID, source,
                                InstructionEditType.ProjectOperSend);
                        // Signatures are added only for a non-empty array before the data set is
                        // sent with ProjectOperSend. The server result carries an array of
                        // MailIDs, and each long is narrowed to int in the returned array.
                        return res.MailIDs.Select(i => (int) i).ToArray();
                    }
                    // Reached when the row check above found no rows.
                    throw new ObjectNotFoundFault("Проекта с идентификатором {0} не существует в БД", projectID);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("SendInstruction. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SendInstruction. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Взять в работу
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения</param>        
        [WebMethod(true)]
        void IInstructionsSOAP12.TakeInWork(int instructionID, SignInfo signInfo, InstructionSign instSign)
        {
            try
            {
                log.InfoFormat("TakeInWork вход. instructionID={0}", instructionID);
                DumpSign(signInfo);
                DumpSign(instSign);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Reads the instruction with the Minimal attribute group; its first row drives
                    // the access check.
                    DataSet projectDataSet = InstructionFacade.GetInstructionsDataSet(connection,
                        instructionID, GroupAttributes.Minimal, true);
                    DataTable instructionTable = projectDataSet.Tables["INSTRUCTION"];
                    if (instructionTable == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор поручения {instructionID}");
                    }

                    if (!instructionTable.IsEmpty())
                    {
                        int userID = BMHelper.GetCurrentUser(connection);
                        // CanTakeInWork decides from the first row whether the current user may
                        // take this instruction; otherwise AccessDeniedFault is raised.
                        if (!InstructionFacade.CanTakeInWork(connection, userID, instructionTable.Rows[0]))
                        {
                            throw new AccessDeniedFault("Поручение с идентификатором {0} не принадлежит пользователю {1}",
                                instructionID, userID);
                        }

                        int sourceOperID = BMHelper.GetOperTypeID(connection,
                            "TAKEMESSAGE"); // исходная операция (использовать операцию "Взять в работу")
                        // The row is converted under the TAKEMESSAGE operation type,
                        // ApplySignatures merges the signature into the data set, and only then is
                        // OperInstruction called with TakeInWork, so a signature mismatch stops
                        // the operation before the server call.
                        InstructionDataSet source = Instruction.TransformInstruction(instructionTable, false, sourceOperID);
                        ApplySignatures(instructionID, signInfo, instSign, source, "взять в работу");
                        connection.Server.OperInstruction(connection.SessionID, source, InstructionEditType.TakeInWork, InstructionEditTypeOptions.None);
                    }
                    else
                        throw new ObjectNotFoundFault("Поручения с идентификатором {0} не существует в БД", instructionID);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("TakeInWork. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("TakeInWork. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Отчитаться по поручению
        /// </summary>
        /// <param name="reportID">Идентификатор отчета, который можно отправить</param>
        /// <param name="completionTypeID">Способ отчета, по которому выполнено задание</param>                
        /// <param name="sign">Используемая подпись, учавствующая вместе с отчетом</param>
        /// <param name="documentOperation">Данные документа при требовании визирования</param>
        [WebMethod(true)]
        void IInstructionsSOAP12.SendReport(int reportID, int completionTypeID,
            InstructionSign sign, DocumentOperationData documentOperation)
        {
            try
            {
                log.InfoFormat("SendReport вход. reportID={0}, completionTypeID={1}", reportID, completionTypeID);
                // The report signature and the optional document operation are traced before the
                // connection opens.
                DumpSign(sign);
                DumpSign(documentOperation);

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Loads the report row; its ParentID column is used later to tie document
                    // operations to the report's parent.
                    DataSet projectDataSet = ReportHelper.GetReportDataSet(connection, reportID, GroupAttributes.Fixed);
                    DataTable instructionTable = projectDataSet.Tables["INSTRUCTION"];
                    if (instructionTable == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор отчета {reportID}");
                    }

                    if (!instructionTable.IsEmpty())
                    {
                        int userID = BMHelper.GetCurrentUser(connection);
                        // CanSendReport receives the report row as third argument and null as
                        // fourth, the opposite of RedirectReportAsReport.
                        if (!InstructionFacade.CanSendReport(connection, userID, instructionTable.Rows[0], null))
                        {
                            throw new AccessDeniedFault("Отчет с идентификатором {0} не может быть послан пользователем {1}",
                                reportID, userID);
                        }

                        // The report is converted under the EDITMESSAGE operation type, and its
                        // file versions are added when present, as in SendInstruction.
                        int sourceOperID = BMHelper.GetOperTypeID(connection, "EDITMESSAGE");
                        InstructionDataSet source =
                            Instruction.TransformInstruction(instructionTable, false, sourceOperID);

                        // Добавляем версии файлов из полученного набора данных
                        DataSet versionsDataSet = BMHelper.GetFileVersionDataSet(connection, reportID,
                            GroupAttributes.Fixed);
                        DataTable versionTable = versionsDataSet.Tables["VERSION"];
                        if (versionTable == null)
                        {
                            log.WarnFormat(
                                $"Полученный в результате запроса DataSet, не содержит нужной таблицы VERSION. Идентификатор отчета {reportID}");
                        }
                        else if (!versionTable.IsEmpty()) {
                                Instruction.AddFileVersions(source, versionTable);
                        }

                        // Unlike TakeInWork and AcceptReport, the InstructionSign is attached
                        // directly by AddSignatures at index 0, without ApplySignatures and
                        // without first adding an INSTRUCTIONESIGNS row.
                        if (sign != null)
                        {
                            log.InfoFormat("SendReport передана подпись. OperationTypeID={0}, Version={1}", 
                                sign.OperationTypeID, sign.Version);
                            Instruction.AddSignatures(source, sign, 0);
                        }
                            
                        // The completion type is written into the report state before ReportSend,
                        // so the report is sent already carrying it.
                        Instruction.ChangeReportState(source, completionTypeID);
                        connection.Server.OperInstruction(connection.SessionID, source, InstructionEditType.ReportSend, InstructionEditTypeOptions.None);

                        // The document operation is handled only after the report has been sent,
                        // so an exception here reaches the client even though the report send has
                        // already been issued.
                        if (documentOperation != null)
                        {
                            // The numeric OperationTypeID is turned into its name, which the
                            // server calls below take.
                            var operationTypeName = BMHelper.GetOperTypeName(connection, documentOperation.OperationTypeID);

                            // Approve with a signature saves the document signature; Approve
                            // without one, and Reject, go through LogAndUpdateDocOperation. Any
                            // other status leaves the document operation untouched.
                            if (documentOperation.OperationStatus == OperationStatus.Approve)
                            {
                                // завершить операцию

                                if (documentOperation.OperationSign != null)
                                {
                                    // с подписью
                                    var sigBody = documentOperation.OperationSign.Sign;
                                    // Child signatures are keyed by ObjectID; Dictionary.Add
                                    // throws ArgumentException on a repeated ObjectID.
                                    var childSigns = new Dictionary<long, byte[]>();
                                    if (documentOperation.OperationSign.ChildObjectSign != null)
                                        foreach (var childSign in documentOperation.OperationSign.ChildObjectSign)
                                            childSigns.Add(childSign.ObjectID, childSign.Sign);
                                    // Both attribute maps point at the report row's ParentID, once
                                    // as the parent operation and once as the history parent.
                                    IDictionary<OperationAttribute, object> operAttribute = new Dictionary<OperationAttribute, object>
                                    {{OperationAttribute.ParentOperID, instructionTable.Rows[0]["ParentID"]}};
                                    IDictionary<DocOperationAttribute, object> docOperationAttribute = new Dictionary<DocOperationAttribute, object>
                                    {{DocOperationAttribute.HistoryOperParentID, instructionTable.Rows[0]["ParentID"]}};
                                    // The signature is saved for the document under the operation
                                    // name, together with the child signatures and both attribute
                                    // maps.
                                    connection.Server.SaveDocumentSign(connection.SessionID, operationTypeName,
                                        documentOperation.DocumentID, sigBody, childSigns, false, operAttribute, docOperationAttribute);
                                }
                                else
                                    // без подписи
                                    LogAndUpdateDocOperation(connection, reportID, documentOperation,
                                        operationTypeName, instructionTable.Rows[0].AsInt("ParentID"), userID);
                            }
                            else if (documentOperation.OperationStatus == OperationStatus.Reject)
                            {
                                // отказать в выполнении операции
                                LogAndUpdateDocOperation(connection, reportID, documentOperation, operationTypeName,
                                    instructionTable.Rows[0].AsInt("ParentID"), userID);
                            }
                        }
                    }
                    else
                    {
                        throw new ObjectNotFoundFault("Отчета с идентификатором {0} не существует в БД", reportID);
                    }
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("SendReport. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SendReport. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Records an unsigned document operation in the operation history and updates the matching
        /// approval-sheet entry. SendReport passes the report row's ParentID as instructionId; that
        /// instruction's receiver selects the pending history record and the completion state.
        /// reportID is used only in the warning logged when the instruction is missing.
        /// </summary>
        private static void LogAndUpdateDocOperation(ITalbeViaConnection connection, int reportID,
            DocumentOperationData documentOperation, string operationTypeName, int instructionId, int userId)
        {
            // Stays null when no pending operation exists, and is passed to SaveOperToLog as it
            // is.
            int? pendingOperLogID = null;

            var dSet = InstructionFacade.LoadInstructions(connection, instructionId, true);
            if (dSet.Tables["INSTRUCTION"] != null
                && dSet.Tables["INSTRUCTION"].Rows.Count > 0)
            {
                // The receiver of the parent instruction, not the current user, identifies the
                // pending operation.
                int receiverId = dSet.Tables["INSTRUCTION"].Rows[0].AsInt("ReceiverID");
                DocOperationState docOperState;
                int operStateType;
                // Reject maps to Rejected with history state type 3; any other status maps to
                // Completed with type 2, or CompletedByFunctionaryHimself when the instruction's
                // receiver is the current user. Example: receiver 15 acting as user 15 gives
                // CompletedByFunctionaryHimself; user 20 gives Completed.
                if (documentOperation.OperationStatus == OperationStatus.Reject)
                {
                    docOperState = DocOperationState.Rejected;
                    operStateType = 3; /*HistoryOpsOperStateType.RejectedOperation*/
                }
                else
                {
                    docOperState = DocOperationState.Completed;
                    if (receiverId == userId)
                    {
                        docOperState = DocOperationState.CompletedByFunctionaryHimself;
                    }
                    operStateType = 2; /*HistoryOpsOperStateType.SuccesfullOperation*/
                }

                // Looks up the pending history entry for this receiver, operation type and
                // document; the result may be null.
                pendingOperLogID = InstructionFacade.GetPendingOperationID(connection, receiverId,
                    documentOperation.OperationTypeID, documentOperation.DocumentID);

                // Writes a history entry with the chosen state type, passing the pending ID along;
                // the returned ID is narrowed to int and used to find the approval-sheet entry.
                var operLogID = (int) connection.Server.SaveOperToLog(
                    connection.SessionID, pendingOperLogID, operStateType, operationTypeName, documentOperation.DocumentID, null, null);
                log.InfoFormat("UpdateDocOperation. Создана запись в истории операций OperationTypeID={0}, ID={1}", documentOperation.OperationTypeID, operLogID);

                var pendingDocOperationID = InstructionFacade.GetPendingDocOperationID(connection, operLogID);
                // Only an existing approval-sheet entry is updated, with its state set to
                // docOperState; the remaining arguments are passed as -1, null and an empty
                // string.
                if (pendingDocOperationID != null)
                {
                    // Есть таблица согласования, в ней была операция TST_DOCUMENTOPERS
                    var res = connection.Server.SaveDocumentOperation(connection.SessionID,
                        (long)pendingDocOperationID, documentOperation.DocumentID,
                        -1, -1, null, -1, (int)docOperState, String.Empty, null, -1);
                    // A result below 1 is only logged as a warning; no fault is raised.
                    if (res < 1)
                        log.WarnFormat("UpdateDocOperation. Не обновилась запись в листе согласования type={0}, docID={1}, receiverId={2}",
                            documentOperation.OperationTypeID, documentOperation.DocumentID, receiverId);
                    else
                        log.InfoFormat("UpdateDocOperation. Обновилась запись в листе согласования type={0}, docID={1}, receiverId={2}",
                             documentOperation.OperationTypeID, documentOperation.DocumentID, receiverId);
                }
                else
                {
                    // если нет, - нам не надо ничего делать
                    log.InfoFormat("UpdateDocOperation. Отсутствует запись в листе согласования type={0}, docID={1}, receiverId={2}",
                        documentOperation.OperationTypeID, documentOperation.DocumentID, receiverId);
                }
            }
            else
                log.WarnFormat("UpdateDocOperation. Отстутсвует исходное поручение для отчета: {0}", reportID);
        }

        /// <summary>
        /// Создать новую папку
        /// </summary>
        /// <param name="parentFolderID">Идентификатор родительской папки</param>
        /// <param name="name">Имя новой папки</param>
        /// <returns>Информация о созданной новой папке</returns>
        [WebMethod(true)]
        FolderInfo IInstructionsSOAP12.CreateFolder(int parentFolderID, string name)
        {
            try
            {
                log.InfoFormat("CreateFolder вход. parentFolderID={0}, name={1}", parentFolderID, name);
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    string operType = "INBOXVIEW";
                    bool isRoot;
                    InstructionType parentType;
                    // The parent's folder type decides which operation type the new folder gets; a
                    // parent whose type cannot be determined raises AccessDeniedFault.
                    bool gotParentType = FolderHelper.GetFolderType(connection, parentFolderID, out parentType, out isRoot);
                    if (gotParentType)
                    {
                        log.InfoFormat("CreateFolder родительская корневая папка. parentType={0}", parentType);
                        // InstructionType2OperationString turns the parent's instruction type into
                        // an operation name, which is later resolved to its numeric ID.
                        operType = TalbeVia.CommonTypes.Utils.InstructionFolderTypesHelper.InstructionType2OperationString(parentType);
                    }
                    else
                        throw new AccessDeniedFault(
                            "Невозможно создать папку с родительским идентификатором {0}, т.к. он не имеет предопределенных родительских папок",
                            parentFolderID);
                    // Names must be unique among the parent's subfolders; a clash raises
                    // InvalidOperationFault before anything is created.
                    if (FolderHelper.Exists(connection, parentFolderID, name))
                    {
                        throw new InvalidOperationFault("У пользователя уже существует папка с именем - {0}. Создание невозможно.", name);
                    }

                    int operID = BMHelper.GetOperTypeID(connection, operType);
                    // OwnerID is passed as the literal text "%UserID%" rather than a numeric ID,
                    // together with the name, the parent and the operation type ID.
                    var createArgs = new Dictionary<string, object>
                    {{"Name", name}, {"ParentID", parentFolderID}, {"OperTypes", operID}, {"OwnerID", "%UserID%"}};

                    // CreateObject with the NEWMAILFOLDER operation returns the new folder's ID.
                    long id = connection.Server.CreateObject(connection.SessionID,
                        "NEWMAILFOLDER", "INSTRUCTIONFOLDER",
                        parentFolderID, createArgs);

                    // Создание успешно, по node-идентификатору мы получаем свойства вновь созданной папки
                    DataSet dSet = FolderHelper.GetFoldersDataSet(connection, id, GroupAttributes.Fixed,
                         new[] { "Creator", "CreateDateTime" });
                    // The created folder is read back by that ID with the creator columns so the
                    // caller gets a full FolderInfo; if nothing comes back, ObjectNotFoundFault is
                    // raised even though CreateObject returned an ID.
                    var folderInfos = Adapters.GetFolder().GetObjectArray(dSet.Tables["INSTRUCTIONFOLDER"]);
                    if (folderInfos != null && folderInfos.Length > 0)
                        return folderInfos[0];
                    throw new ObjectNotFoundFault("Не удалось создать дочернюю папку для {0} и именем {1}", parentFolderID, name);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("CreateFolder. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CreateFolder. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Переименовать папку
        /// </summary>
        /// <param name="folderID">Идентификатор папки</param>
        /// <param name="name">Новое имя папки</param>
        /// <returns></returns>
        [WebMethod(true)]
        void IInstructionsSOAP12.RenameFolder(int folderID, string name)
        {
            try
            {
                log.InfoFormat("RenameFolder вход. folderID={0}, name={1}", folderID, name);
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Reads the folder with the columns the later checks need, including ParentID
                    // for the duplicate-name test.
                    DataSet projectDataSet = FolderHelper.GetFoldersDataSet(connection, folderID, GroupAttributes.Fixed,
                        new[] { "CreatorID", "Creator", "CreateDateTime", "ParentID" });// грузим папку для проверки в тех типа ли папка
                    DataTable folderTable = projectDataSet.Tables["INSTRUCTIONFOLDER"];
                    if (folderTable == null || folderTable.Rows.Count == 0)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTIONFOLDER. Идентификатор папки {folderID}");
                    }

                    if (!folderTable.IsEmpty())
                    {
                        int userID = BMHelper.GetCurrentUser(connection);
                        // Only the owner may rename, as decided by Folder.IsMyFolder on the loaded
                        // rows.
                        if (!Folder.IsMyFolder(userID, folderTable))
                        {
                            throw new AccessDeniedFault("Папка с идентификатором {0}  не принадлежит пользователю {1}",
                                folderID, userID);
                        }

                        // The new name must not already exist under the same parent.
                        if (FolderHelper.Exists(connection, folderTable.Rows[0].AsInt("ParentID"), name))
                        {
                            throw new InvalidOperationFault("У пользователя с идентификатором - {0}, уже существует папка с именем - {1}. Переименование невозможно.", userID, name);
                        }

                        // Both Name and ID go into the update map, which is applied with
                        // EDITMAILFOLDER and the default version option.
                        var updateFields = new Dictionary<string, object> { { "Name", name }, { "ID", folderID } };
                        connection.Server.UpdateObject(connection.SessionID,
                            "EDITMAILFOLDER", folderID, VersionOption.Default, updateFields);
                    }
                    else
                    {
                        throw new ObjectNotFoundFault("Папки с идентификатором {0} не существует в БД", folderID);
                    }
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RenameFolder. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RenameFolder. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Отозвать поручение
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения</param>        
        [WebMethod(true)]
        void IInstructionsSOAP12.RevokeInstruction(int instructionID)
        {
            try
            {
                log.InfoFormat("RevokeInstruction вход. instructionID={0}", instructionID);
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    DataSet projectDataSet = InstructionFacade.GetInstructionsDataSet(connection,
                        instructionID, GroupAttributes.Fixed, true);

                    DataTable instructionTable = projectDataSet.Tables["INSTRUCTION"];
                    if (instructionTable == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор поручения {instructionID}");
                    }

                    if (!instructionTable.IsEmpty())
                    {
                        int userID = BMHelper.GetCurrentUser(connection);
                        // Only the creator may revoke, and only while the instruction is Active;
                        // the checks run in that order, so an instruction of another user reports
                        // access denied even when its state is also wrong.
                        if (!Instruction.IsCreator(userID, instructionTable, true))
                        {
                            throw new AccessDeniedFault(
                                "Поручение с идентификатором {0},не принадлежит пользователю {1}, или содержит непринадлежащие ему дочерние поручения",
                                instructionID, userID);
                        }
                        if (!Instruction.IsState(instructionTable, MailState.Active))
                        {
                            throw new InvalidOperationFault(
                                "Поручение с идентификатором {0},не находится в состоянии Активно", instructionID);
                        }

                        // Revoking is a plain state change to MailState.Revoked through
                        // UpdateInstruction; no InstructionDataSet is built.
                        var updateArgs = new Dictionary<string, object> { { "State", (int)MailState.Revoked } };
                        connection.Server.UpdateInstruction(connection.SessionID, instructionID, updateArgs);
                    }
                    else
                        throw new ObjectNotFoundFault("Поручения с идентификатором {0} не существует в БД", instructionID);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RevokeInstruction. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RevokeInstruction. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Отозвать цепочку поручений
        /// </summary>
        /// <param name="instructionID">Идентификатор главного поручения цепочки</param>
        [WebMethod(true)]
        void IInstructionsSOAP12.RevokeChain(int instructionID)
        {
            try
            {
                log.InfoFormat("RevokeChain вход. instructionID={0}", instructionID);

                using (GetServerConnection(true))
                {
                    throw new NotImplementedException("Метод еще не реализован");
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RevokeChain. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RevokeChain. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }

        /// <summary>
        /// Удалить уведомление
        /// </summary>
        /// <param name="messageID">Идентификатор уведомления</param> 
        [WebMethod(true)]
        void IInstructionsSOAP12.MoveMessageToArchive(int messageID)
        {
            try
            {
                log.InfoFormat("MoveMessageToArchive вход. messageID={0}", messageID);
                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    DataSet projectDataSet = InstructionFacade.GetInstructionsDataSet(connection,
                        messageID, GroupAttributes.Fixed, true);
                    DataTable instructionTable = projectDataSet.Tables["INSTRUCTION"];
                    if (instructionTable == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор поручения {messageID}");
                    }

                    if (!instructionTable.IsEmpty())
                    {
                        // The type check comes before the access check: a row that is not a notice
                        // raises InvalidOperationFault whoever asks.
                        if (!Instruction.IsMessage(instructionTable.Rows[0]))
                        {
                            throw new InvalidOperationFault("Поручение с идентификатором {0} не является уведомлением",
                                messageID);
                        }
                        int userID = BMHelper.GetCurrentUser(connection);
                        // HasMoveMessageToArchiveAccess decides from the first row whether the
                        // current user may archive this notice.
                        if (!Instruction.HasMoveMessageToArchiveAccess(connection, userID, instructionTable.Rows[0]))
                        {
                            throw new AccessDeniedFault("уведомление с идентификатором {0},не принадлежит пользователю {1}",
                                messageID, userID);
                        }

                        // Archiving is done by the server's MoveNoticeToArchive, given only the
                        // ID.
                        connection.Server.MoveNoticeToArchive(connection.SessionID, messageID);
                    }
                    else
                        throw new ObjectNotFoundFault("Уведомления с идентификатором {0} не существует в БД", messageID);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("MoveMessageToArchive. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("MoveMessageToArchive. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Добавить соисполнителей в цепочку
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения, в чейку которого добавлям</param>
        /// <param name="instructionData">Данные поручений</param>
        [WebMethod(true)]
        void IInstructionsSOAP12.AppendCoExecutors(int instructionID, UpdateSingleInstructionData[] instructionData)
        {
            try
            {
                log.InfoFormat("AppendCoExecutors вход. messageID={0}, data={1}", instructionID, ArrayInfo(instructionData));
                // Each new co-executor is traced with its index starting at 0, unlike
                // DumpProjectData for a whole project, where co-executors start at 1.
                if (log.IsInfoEnabled && instructionData != null)
                {
                    for (int i = 0; i < instructionData.Length; ++i)
                    {
                        DumpProjectData(i, instructionData[i]);
                    }
                }


                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    DataSet projectDataSet = InstructionFacade.GetInstructionsDataSet(connection,
                        instructionID, GroupAttributes.Fixed, true);
                    DataTable instructionTable = projectDataSet.Tables["INSTRUCTION"];
                    if (instructionTable == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор поручения {instructionID}");
                    }

                    if (!instructionTable.IsEmpty())
                    {
                        int userID = BMHelper.GetCurrentUser(connection);
                        // Only the creator of the chain may add co-executors.
                        if (!Instruction.IsCreator(userID, instructionTable, true))
                        {
                            throw new AccessDeniedFault("Цепочка, содержащая поручение с идентификатором {0},не принадлежит пользователю {1}",
                                instructionID, userID);
                        }

                        // The loaded chain is converted under EDITMESSAGE and serves as the base
                        // from which the target data set for the new co-executors is built.
                        InstructionDataSet source = Instruction.TransformInstruction(instructionTable, false, 
                            BMHelper.GetOperTypeID(connection, "EDITMESSAGE"));                        
                        // Новый объект, только с вновь добавленными подчиненными поручениями
                        InstructionDataSet target = Instruction.GetSoExecutorsInstructions(source, instructionData);

                        // AddChildren saves the new subordinate instructions into the existing
                        // chain.
                        connection.Server.SaveInstruction(connection.SessionID, target, InstructionEditType.AddChildren);
                    }
                    else
                        throw new ObjectNotFoundFault("Поручения с идентификатором {0} не существует в БД", instructionID);
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("AppendCoExecutors. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("AppendCoExecutors. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Изменить порядок в подчиненных поручениях
        /// </summary>
        /// <param name="instructionOrder">Идентификатор поручения, на которое накладывются указанные физические параметры (порядок,состояние)</param>
        /// <returns>Полный перечнь объектов в заданном порядке</returns>
        [WebMethod(true)]
        OrderInfo[] IInstructionsSOAP12.ChangeExecutorOrder(OrderInfo instructionOrder)
        {
            try
            {
                log.InfoFormat("ChangeExecutorOrder вход. instructionOrder={0}", ObjectInfo(instructionOrder));

                // Both input checks run before any connection is opened.
                if (instructionOrder == null)
                    throw new InvalidOperationFault("Не передан новый порядковый номер nullreference, параметр instructionOrder");

                // Order numbers start at 1; 0 or a negative number raises InvalidOperationFault.
                if (instructionOrder.OrderNumber <= 0)
                    throw new InvalidOperationFault(String.Format("Новый порядковый номер  соисполнителя в цепочке должен быть больше 0, передано значение-{0}", instructionOrder.OrderNumber));

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Грузим цепочку поручений
                    var projectDataSet = InstructionFacade.GetInstructionChainDataSet(connection, instructionOrder.InstructionID, GroupAttributes.Fixed);
                    var dataSet = projectDataSet.Tables["INSTRUCTION"];
                    if (dataSet == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор поручения {instructionOrder.InstructionID}");
                    }

                    // An empty table means no chain holds the given instruction.
                    if (dataSet.IsEmpty())
                        throw new ObjectNotFoundFault("Цепочки содержащей поручение с идентификатором {0} не существует в БД", instructionOrder.InstructionID);
                    int userID = BMHelper.GetCurrentUser(connection);

                    if (!Instruction.IsCreator(userID, dataSet, true))
                    {
                        throw new AccessDeniedFault("Цепочка, содержащая поручение с идентификатором {0},не принадлежит пользователю {1}",
                                instructionOrder.InstructionID, userID);
                    }

                    // The chain is converted with the second argument true, as in RepeatChain,
                    // while the single-instruction methods pass false.
                    InstructionDataSet source = Instruction.TransformInstruction(dataSet, true,
                        BMHelper.GetOperTypeID(connection, "EDITMESSAGE"));

                    // Проверим, если это главное поручение, то обмануть нельзя 
                    if (Instruction.IsMainInstruction(instructionOrder.InstructionID, source))
                    {
                        // The main instruction's position is fixed; only co-executors can be
                        // reordered.
                        throw new InvalidOperationFault(
                            String.Format("Переданный идентификатор {0} является главным поручением. Порядок для главного поручения не может быть изменен.",
                                instructionOrder.InstructionID));
                    }
                    // Формируем дополнительную информацию об изменении позиции
                    log.InfoFormat("ChangeExecutorOrder изменение порядка соисполнителей. параметры instructionOrder.InstructionID={0} instructionOrder.OrderNumber={1}", instructionOrder.InstructionID, instructionOrder.OrderNumber);                    
                    // Builds the current order list, lets ChangeExecutionOrder apply the requested
                    // position, and sorts the list with OrderComparer.CompareTo; the sorted list
                    // is both what is saved and what is returned.
                    List<OrderInfo> orders = Instruction.GetCurrentOrderList(source);
                    OrderInfo[] modifiedInfo=Instruction.ChangeExecutionOrder(orders, instructionOrder);
                    orders.Sort(OrderComparer.CompareTo);
                    
                    // Применяем дополнительную информацию о порядке если необходимо
                    if (modifiedInfo != null)
                    {
                        // Runs only when ChangeExecutionOrder returned a non-null result; the full
                        // sorted list, not just the changed entries, is sent to the server as an
                        // InstructionID to OrderNumber map. With a null result no server call is
                        // made, but the list is still returned.
                        Dictionary<long, int> order = new Dictionary<long, int>();

                        for (int i = 0; i < orders.Count; ++i)
                        {
                            // Dictionary.Add throws ArgumentException if the list holds an
                            // InstructionID twice.
                            order.Add(orders[i].InstructionID, orders[i].OrderNumber);
                        }

                        connection.Server.UpdateInstructionsOrder(connection.SessionID, order);
                    }
                    return orders.ToArray();
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("ChangeExecutorOrder. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("ChangeExecutorOrder. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
        /// <summary>
        /// Повторить цепочку поручений
        /// </summary>
        /// <param name="sourceInstructionID">Источник (первое исполняемое поручение)</param>
        /// <param name="instructionData">Данные нового проекта</param>
        /// <returns>Идентификатор цепочки</returns>
        [WebMethod(true)]
        int IInstructionsSOAP12.RepeatChain(int sourceInstructionID, UpdateInstructionData instructionData)
        {
            try
            {
                // Only the source ID is logged here; the data is traced by DumpProjectData and
                // checked by ValidateProjectData before the connection opens.
                log.InfoFormat("RepeatChain вход. sourceInstructionID={0}", sourceInstructionID);
                DumpProjectData(instructionData); // трассировка
                ValidateProjectData(instructionData); // Входные данные корректны?

                using (IDisposableTalbeViaConnection connection = GetServerConnection(true))
                {
                    // Грузим цепочку поручения
                    var projectDataSet = InstructionFacade.LoadProject(connection, sourceInstructionID);
                    DataTable instructionTable =projectDataSet.Tables["INSTRUCTION"];
                    if (instructionTable == null)
                    {
                        log.WarnFormat(
                            $"Полученный в результате запроса DataSet, не содержит нужной таблицы INSTRUCTION. Идентификатор поручения {sourceInstructionID}");
                    }

                    // An empty table raises ObjectNotFoundFault; a non-empty one still has to pass
                    // the creator check.
                    if (instructionTable.IsEmpty())
                        throw new ObjectNotFoundFault("Цепочки содержащей поручение с идентификатором {0} не существует в БД", sourceInstructionID);
                    int userID = BMHelper.GetCurrentUser(connection);
                    if (!Instruction.IsCreator(userID, instructionTable, true))
                    {
                        throw new AccessDeniedFault("Цепочка, содержащая поручение с идентификатором {0},не принадлежит пользователю {1}",
                            sourceInstructionID, userID);
                    }

                    // Converted as a chain with the second argument true; UpdateInstructionTable
                    // then overlays the client data on the whole table, and AdjustInstructionFiles
                    // updates the files.
                    InstructionDataSet source = Instruction.TransformInstruction(instructionTable, true,
                        BMHelper.GetOperTypeID(connection, "EDITMESSAGE"));

                    Instruction.UpdateInstructionTable(source, instructionData);
                    Instruction.AdjustInstructionFiles(connection, instructionData, source);

                    // Создание нового (цепочки) поручения, как повторение заполнением параметров из source
                    SendMailResult res = connection.Server.SendInstruction(connection.SessionID,
                                source, InstructionEditType.Repeat);
                    // The repeated chain goes out through SendInstruction rather than
                    // SaveInstruction, and only the first returned MailID is given back; First
                    // throws InvalidOperationException if the server returns no IDs.
                    return (int)res.MailIDs.First();
                }
            }
            catch (SoapException ex)
            {
                log.WarnFormat("RepeatChain. Известная ошибка: {0}", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("RepeatChain. Неожиданная ошибка ({0}): {1}", PortalUtils.BuildVersion, ex);
                throw;
            }
        }
    }
}
