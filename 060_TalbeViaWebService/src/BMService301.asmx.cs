/*
 * Exposes SOAP web methods that hide same-named members of BMService with new and keep older call
 * signatures working. Each method logs its arguments and then calls CheckAllowance, which throws
 * unless the BMService301 app setting is true, so the whole set is off by default. Two methods
 * pass straight through to base-class operations. The others open a disposable server connection
 * from the ASP.NET session, call the application server with that connection's session ID, and
 * reshape the arguments or results. Errors raised during the server work are logged and rethrown
 * unchanged.
 */
using System;
using System.Web.Services;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.Client.Core;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Web.BusinessLogic.Exceptions.Instructions;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.WebService
{
    /// <summary>
    /// Methods below redeclare base members with new, so calls bound to this class reach these
    /// versions rather than the base ones.
    /// </summary>
    [WebService(Namespace = "http://talbevia.ru/webservice", Description = "Веб-сервис предоставляет методы, для выполнения базовых функций в системе документооборота TalbeVia. Данный сервис поддерживает клиентов ориентированных на работу с версиями сервера приложений до 3.0.1 включительно. Исправленная версия сервисов доступна через BMService.asmx")]
    [WebServiceBinding(ConformsTo = WsiProfiles.None, EmitConformanceClaims = true)]
    [System.ComponentModel.ToolboxItem(false)]
    public class BMService301 : BMService
    {
        /// <summary>
        /// One logger for the class, named after the declaring type found by reflection and shared
        /// by all requests.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// MessageName gives this three-argument overload its own SOAP operation name, because web
        /// service methods cannot share a message name.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Авторизоваться и открыть сессию на сервере приложений для определенной версии клиента", MessageName = "OpenVersionServerSession")]
        public new bool OpenServerSession(string login, string password, string Version)
        {
            log.InfoFormat("OpenServerSession [obsolete]. login=[{0}]", login);

            // Checked after logging, so a refused call still leaves its login in the log.
            CheckAllowance();

            // Authentication and version handling happen entirely in OpenVersionedServerSession;
            // this method only renames the operation.
            return base.OpenVersionedServerSession(login, password, Version);
        }

        /// <summary>
        /// Сохранить ЭЦП.
        /// </summary>
        /// <param name="filesIDs">список Id файлов</param>
        /// <param name="filesSigns">ЭЦП для каждого из файлов</param>
        [WebMethod(EnableSession = true, Description = "Сохранить ЭЦП.")]
        public new string SaveSignDocument(int operationTypeID, int objectID, string operationESign, int[] filesIDs, string[] filesSigns)
        {
            log.InfoFormat("SaveSignDocument [obsolete]. operationTypeID={0}, objectID={1}, operationESign={2}, filesIDs={3}, filesSigns={4}",
                operationTypeID, objectID, operationESign, filesIDs.GetText(), filesSigns.GetText());

            CheckAllowance();

            // No length check happens here; both arrays reach SaveDocumentSign exactly as
            // received.
            return base.SaveDocumentSign(operationTypeID, objectID, operationESign, filesIDs, filesSigns);
        }

        /// <summary>
        /// Получить коллекцию с именами и контрольными суммами модулей репозитория.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Получить коллекцию с именами и контрольными суммами модулей репозитория. Метод устаревший, используйте GetRepositoryModuleVersions")]
        public new string GetRepositoryCRC(out string[] moduleNames, out string[] moduleCRCs)
        {
            log.InfoFormat("GetRepositoryCRC");

            CheckAllowance();

            try
            {
                IDictionary<string, Guid> repVersions;
                // The connection is disposed as soon as the versions are read, before the out
                // arrays are built.
                using (IDisposableTalbeViaConnection conn = BMWebSession.GetServerConnection(Session))
                {
                    Guid sessionId = conn.SessionID;
                    repVersions = conn.Server.GetRepositoryVersion(sessionId);
                }

                // Both arrays take the dictionary's size and are filled in its enumeration order,
                // so moduleNames[i] pairs with moduleCRCs[i]. An empty repository yields two empty
                // arrays.
                moduleNames = new string[repVersions.Count];
                moduleCRCs = new string[repVersions.Count];

                int i = 0;
                foreach (KeyValuePair<string, Guid> item in repVersions)
                {
                    moduleNames[i] = item.Key;
                    // The checksum is the Guid's 32-bit hash code written as a decimal string, not
                    // the Guid itself, so it can be negative.
                    moduleCRCs[i] = Convert.ToString(item.Value.GetHashCode());
                    i++;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("GetRepositoryCRC. Ошибка получения коллекции с именами и контрольными суммами модулей репозитория: {0}", ex);
                throw;
            }
            // The return value is always an empty string; the results travel only in the out
            // parameters.
            return "";
        }

        /// <summary>
        /// Изменить поручение.
        /// </summary>
        [WebMethod(EnableSession = true, Description = "Изменить поручение.")]
        public new void UpdateInstruction(int instructionID, string[] names, string[] values)
        {
            log.InfoFormat("UpdateInstruction. instructionID={0}, names={1}, values={2}",
               instructionID, names.GetText(), values.GetText());

            CheckAllowance();

            // Names and values are paired by index, so unequal lengths are rejected before any
            // server call.
            if (names.Length != values.Length)
            {
                throw new InvalidArgumentFault(log, "Не совпадает длина параметров-массивов");
            }

            try
            {
                // Добавляем поля
                Dictionary<string, object> updatingFields = new Dictionary<string, object>(names.Length);
                for (int i = 0; i < names.Length; i++)
                {
                    // Normalises line breaks to CRLF. For example, "a\nb\r\nc" first becomes
                    // "a\nb\nc" and then "a\r\nb\r\nc". Collapsing CRLF first keeps an existing
                    // CRLF from turning into "\r\r\n". A null value throws here, and the catch
                    // logs and rethrows it.
                    values[i] = values[i].Replace("\r\n", "\n").Replace("\n", "\r\n");

                    // Add throws on a repeated field name, so a duplicate fails the whole update
                    // before the server is contacted.
                    updatingFields.Add(names[i], values[i]);
                }

                using (IDisposableTalbeViaConnection conn = BMWebSession.GetServerConnection(Session))
                {
                    // Sends the whole field map in one call, using the session ID from the same
                    // connection.
                    conn.Server.UpdateInstruction(conn.SessionID, instructionID, updatingFields);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UpdateInstruction. Ошибка: {0}", ex);
                throw;
            }
        }

        /// <summary>
        /// Сохранить поручение.
        /// </summary>
        /// <param name="valuesFiles">Формат: FileId,CheckSum,FileName</param>
        /// <param name="editType">Тип редактирования поручения</param>
        [WebMethod(EnableSession = true, Description = "Сохранить поручение.")]
        public new void SaveInstruction(string[] namesInstr, string[] valuesInstr, string[] namesFiles, string[] valuesFiles,
                                string[] namesEds, string[] valuesEds, InstructionEditType editType)
        {
            log.InfoFormat("SaveInstruction. namesInstr={0}, valuesInstr={1}, namesFiles={2}, valuesFiles={3}, namesEds={4}, valuesEds={5}, editType={6}",
                namesInstr.GetText(), valuesInstr.GetText(), namesFiles.GetText(), valuesFiles.GetText(), namesEds.GetText(), valuesEds.GetText(), editType);

            CheckAllowance();

            // Each of the three name/value array pairs must match in length.
            if (namesInstr.Length != valuesInstr.Length || namesFiles.Length != valuesFiles.Length || namesEds.Length != valuesEds.Length)
            {
                throw new InvalidArgumentFault(log, "Не совпадает длина параметров-массивов");
            }

            try
            {
                InstructionDataSet ds = new InstructionDataSet();

                // Добавляем поля
                InstructionDataSet.InstructionsDataTable instructionsTbl = ds.Instructions;
                // Exactly one row goes into each of the three tables, even when its arrays are
                // empty; such a row keeps its column defaults.
                InstructionDataSet.InstructionsRow instructionsRow = instructionsTbl.NewInstructionsRow();
                for (int i = 0; i < namesInstr.Length; i++)
                {
                    valuesInstr[i] = valuesInstr[i].Replace("\r\n", "\n").Replace("\n", "\r\n");
                    // Field names map to typed dataset columns by adding an F_ prefix, so X
                    // becomes F_X. A name with no such column makes the indexer throw, which the
                    // catch logs and rethrows.
                    instructionsRow["F_" + namesInstr[i]] = valuesInstr[i];
                }
                // The row is added to its table only after all of its fields are set.
                instructionsTbl.Rows.Add(instructionsRow);

                // Добавляем на подпись
                InstructionDataSet.INSTRUCTIONESIGNSDataTable instructionesignsTbl = ds.INSTRUCTIONESIGNS;
                InstructionDataSet.INSTRUCTIONESIGNSRow instructionesignsRow = instructionesignsTbl.NewINSTRUCTIONESIGNSRow();
                for (int i = 0; i < namesEds.Length; i++)
                {
                    valuesEds[i] = valuesEds[i].Replace("\r\n", "\n").Replace("\n", "\r\n");
                    instructionesignsRow["F_" + namesEds[i]] = valuesEds[i];
                }
                instructionesignsTbl.Rows.Add(instructionesignsRow);

                // Добавляем файлы
                InstructionDataSet.FILESDataTable filesTbl = ds.FILES;
                InstructionDataSet.FILESRow filesRow = filesTbl.NewFILESRow();
                for (int i = 0; i < namesFiles.Length; i++)
                {
                    // Each file value is stored as one text field without being split into its
                    // parts.
                    valuesFiles[i] = valuesFiles[i].Replace("\r\n", "\n").Replace("\n", "\r\n");
                    filesRow["F_" + namesFiles[i]] = valuesFiles[i];
                }
                filesTbl.Rows.Add(filesRow);

                using (IDisposableTalbeViaConnection conn = BMWebSession.GetServerConnection(Session))
                {
                    // The filled dataset and editType go to the server in a single call.
                    conn.Server.SaveInstruction(conn.SessionID, ds, editType);
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("SaveInstruction. Ошибка: {0}", ex);
                throw;
            }
        }

        private void CheckAllowance()
        {
            // Returns early, letting the calling method continue, only when the helper reports
            // true for BMService301; false is passed as the default.
            if (AppSettingsHelper.GetAppSettingsBool("BMService301", false))
                return;

            log.ErrorFormat("Доступ к устаревшим методам запрещен конфигурацией сервиса. Для разрешения, установите параметр {0} в секции appSettings равным true", "BMService301");

            // Thrown after the error is logged, this stops the calling method before any server
            // connection is opened.
            throw new InvalidOperationFault("Доступ к устаревшим методам запрещен. Для разрешения установите параметр конфигурации {0} в секции appSettings в true", "BMService301");
        }
    }
}
