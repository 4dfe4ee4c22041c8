using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Xml;

using log4net;

using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Processing.Locking;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Exceptions;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.Writing
{
    /// <summary>
    /// Обсчёт запроса на добавления новой версии в файл
    /// </summary>
    [ProcessorActivator(typeof(Activator))]
    internal sealed class WriteDocVersionProcessor : WriteDocFileProcessor
    {
        /// <summary>
        /// Лог событий
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Row found by IsFile (DOCUMENTFILE) or IsNotExist (VERSION). CalculateNumberCurrentFile
        /// reads FileNumber from it when no new file is being added, so one of those lookups must
        /// have succeeded first; null means neither found a row.
        /// </summary>
        private DataRow rowWithInfo = null;
        /// <summary>
        /// State value that IsStateOk rejects when compared with StateID; UpdateObject then refuses
        /// a content change for such a version.
        /// </summary>
        private const int NoUpdateVersion = 4;
        /// <summary>
        /// State of the version, filled from the OBJECT row by CheckLastVersion. IsStateOk reads
        /// it, so CheckLastVersion must run first; before that it is 0, which IsStateOk accepts.
        /// </summary>
        private int StateID;

        /// <summary>
        /// Тип объекта - последняя версия файла
        /// </summary>
        private const int LastVersionObjectType = 53;

        /// <summary>
        /// Тип объекта - предыдущая версия файла
        /// </summary>
        private const int VersionObjectType = 21;

        /// <summary>
        /// Активизатор
        /// </summary>
        private class Activator : IProcessorActivator
        {
            /// <summary>
            /// Создаёт экземпляр класса WriteDocVersionProcessor
            /// </summary>
            /// <param name="processorClass"> Тип </param>
            /// <param name="parent"> Родительский процессор </param>
            /// <returns> Экземпляр </returns>
            IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
            {
                // Only the parent processor is handed on; the processor gets everything else from
                // the base class and the action it is given.
                return new WriteDocVersionProcessor(parent);
            }
        }

        /// <summary>
        /// Конструктор - создание нового процессора
        /// </summary>
        /// <param name="parentProcessor">родительский процессор</param>
        public WriteDocVersionProcessor(IProcessor parentProcessor)
            : base(parentProcessor)
        {
            // Nothing is set up here beyond the base constructor; all working state is filled
            // later by the hooks.
            log.Debug("Конструктор, вход");

            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Метод добавления новой версии
        /// </summary>
        /// <param name="request">запрос</param>
        private void Updating(RequestInfo request)
        {
            // Writes the update of an existing version. It needs the current file, version and
            // sub-version numbers already filled in, which IsNotExist does from the VERSION row
            // and CalculateFileVersionExtraAttributes may replace for a non-last version.
            log.Debug("Метод Updating, вход");

            // A zero number means the lookup that should have filled it found nothing or failed.
            // Each check records UnknownFailure before throwing, so the save result shows the
            // failure even though an exception is also raised.
            if (file.NumberCurrentFile == 0)
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                log.Debug("Метод Updating, выход");
                throw new ProcessingException(log, "не удалось вычислить номер файла, к которому принадлежит версия. У документа нет файлов");
            }

            if (file.NumberCurrentVersion == 0)
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                log.Debug("Метод Updating, выход");
                throw new ProcessingException(log, "не удалось вычислить номер файла, к которому принадлежит версия. У документа нет файлов");
            }

            // The sub-version number stored on the server must also be known, because it goes into
            // the SubVerN value that identifies the row to write.
            if (file.NumberCurrentVersionOnCD == 0)
            {
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                log.Debug("Метод Updating, выход");
                throw new ProcessingException(log, "Нет версии на сервере документов");
            }

            // The scope owns a stream taken from the multi-stream request and disposes it when the
            // block ends. It must stay open until writeRequest.Execute has run, because the reader
            // built below is given this stream.
            using (var scopedStream = new DisposableScope<Stream>())
            {
                try
                {
                    // Declared outside the try blocks so the lock calls and the catch that
                    // releases the lock can reach the entity it describes.
                    WriteRequest writeRequest = null;

                    IDictionary<String, Object> values;
                    long contentsLen;
                    try
                    {
                        // These values go to WriteRequest together with the reader. File number,
                        // version, sub-version and document ID identify the version row, and
                        // FileType comes from CalculateFileVersionExtraAttributes.
                        values = new Dictionary<String, Object>();
                        values.Add("FileNumber", file.NumberCurrentFile);
                        values.Add("VerN", file.NumberCurrentVersion);
                        values.Add("SubVerN", file.NumberCurrentVersionOnCD);
                        values.Add("DocumentID", file.DocumentID);
                        values.Add("FileType", file.typeOfFile);

                        contentsLen = 0;

                        // The content length is found in one of three ways: a stream ID gives the
                        // length of the extracted stream, other non-empty text is taken as Base64
                        // and decoded, and null or empty leaves 0. Example: Content "QUJD" decodes
                        // to 3 bytes, so Size becomes 3.
                        string content = request.RequestXml.GetAttribute("Content");
                        if (MultiStream.IsStreamId(content))
                        {
                            scopedStream.Object = MultiStream.ExtractMultiStream(request, content);
                            contentsLen = scopedStream.Object.Length;
                        }
                        else if (!String.IsNullOrEmpty(content))
                            contentsLen = Convert.FromBase64String(content).Length;

                        // Size is sent only when the Content attribute is present, so a request
                        // that changes only attributes leaves the stored size alone; an empty
                        // Content still sends Size 0.
                        if (content != null)
                            values.Add("Size", contentsLen);

                        // The reader built here, together with the optional stream and the values
                        // map, is what WriteRequest is constructed from.
                        XmlReader reader = MultiStream.AdjustXmlReader(request, scopedStream.Object, values);

                        writeRequest = new WriteRequest(Container, reader, this, values);
                    }
                    catch (Exception e)
                    {
                        log.Error("Ошибка при трансляции запроса :", e);

                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                        log.Debug("Метод Updating, выход");
                        throw new ProcessingException(log, "Ошибка при трансляции запроса");
                    }

                    // The version's own ID is put into ServerID before locking, because the lock
                    // check and the lock and unlock calls below all take file.ServerID.
                    file.ServerID = Action.ObjectID;

                    // Tracks whether this call holds the lock, so the catch below knows whether it
                    // must release it.
                    bool isLocked = false;
                    try
                    {
                        // The lock is needed when the entity is lockable, the request really
                        // changes something and the sub-action is "UPDATE", or when this user
                        // already holds it. In every other case isLocked stays false and the write
                        // is refused by the else branch.
                        bool isMyLock = LockingProcessor.IsMyLock(Container.DataManager, file.ServerID, request.User, writeRequest.Entity, Transaction);
                        if ((writeRequest.Entity.IsLockable && writeRequest.IsChanged && this.Action.SubActionName != null && this.Action.SubActionName == "UPDATE") || isMyLock)
                        {
                            // A lock this user already holds is reused rather than taken again.
                            // With keep-lock enabled the lock is taken without the request and is
                            // not released after the write.
                            if (isMyLock)
                                isLocked = true;
                            else
                                isLocked = LockingProcessor.Lock(Container.DataManager, file.ServerID, writeRequest.Entity, request.User, this.isKeepLockEnable ? null : request, Container.ProcessorManager.RightChecker, Transaction);
                        }

                        if (isLocked)
                        {
                            // Execute returns the ID of the written row, and that ID is what the
                            // unlock below and the final SetID in UpdateObject use.
                            file.ServerID = writeRequest.Execute(request, Transaction);
                            if (!this.isKeepLockEnable)
                            {
                                // isLocked becomes false once Unlock succeeds, so if anything
                                // later throws, the catch does not try to unlock a second time.
                                isLocked = !LockingProcessor.Unlock(Container.DataManager, file.ServerID, writeRequest.Entity, GuidHelper.GetGuid(request.User.ID), request, Transaction);
                            }
                        }
                        else
                        {
                            throw new ProcessingException(log, "Не удалось заблокировать версию");
                        }
                    }
                    catch (Exception e)
                    {
                        // Also catches the ProcessingException thrown for a failed lock. A lock
                        // still held is released unless keep-lock is on, and the error is then
                        // raised again under a general write message.
                        log.Error("Ошибка при обработке запроса :", e);

                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                        if (isLocked && !this.isKeepLockEnable)
                            LockingProcessor.Unlock(Container.DataManager, file.ServerID, writeRequest.Entity, GuidHelper.GetGuid(request.User.ID), request, Transaction);

                        log.Debug("Метод Updating, выход");
                        throw new ProcessingException(log, "Ошибка при обработке запроса на запись");
                    }
                }
                catch
                {
                    // Every exception from the inner blocks, including their own
                    // ProcessingException, is replaced here by one generic exception. The specific
                    // cause survives only in the log entries written by the inner catches.
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                    log.Debug("Метод Updating, выход");
                    throw new ProcessingException(log, "запрос не выполнен из-за возникших ошибок");
                }
            }//using

            // Reached only when the write succeeded; the success result itself is set by
            // UpdateObject.
            log.Debug("Метод Updating, выход");
        }


        /// <summary>
        /// Метод вычисления ID документа
        /// </summary>
        protected override void CalculateDocID()
        {
            log.Debug("Метод CalculateDocID, вход");
            // The document ID is the saved ID of the grandparent processor. That processor must
            // implement IWritingProcessor; if it does not, the as-cast yields null and this line
            // throws.
            file.DocumentID = (long)(ParentProcessor.ParentProcessor as IWritingProcessor).ProcessSaveObjectResult.ID;
            log.Debug("Метод CalculateDocID, выход");
        }

        /// <summary>
        /// Метод определения является ли ID файлом (А не версии)
        /// </summary>
        /// <returns>является (true)/не является (false)</returns>
        protected override bool IsFile()
        {
            //Файл ли это куда мы передаем версию? Или мы даем 
            //версию которая не последняя firstID

            if (string.IsNullOrEmpty(file.RestoreIDObject))
                SetActualFileID((Guid)Action.ParentAction.ObjectID, null);

            // If no restored ID is known yet, SetActualFileID first resolves the parent action's
            // file ID and may repoint the parent action. The DOCUMENTFILE query then looks for a
            // row with this document ID and the parent action's ID.
            string nameVersion = "DOCUMENTFILE";
            IServerEntity grand_DocumentFile = Action.Entity.Repository.GetEntity(nameVersion);
            // Unlike IsNotExist, this read and the one below run without the Transaction field.
            ReadQuery rQuery = new ReadQuery(grand_DocumentFile, null);

            IServerAttribute attr = grand_DocumentFile.GetAttribute("ID");
            rQuery.AddAttribute(attr, SortModes.None, true); //0 1

            attr = grand_DocumentFile.GetAttribute("FileNumber");
            rQuery.AddAttribute(attr, SortModes.None, true); //1 2

            GroupConstraint groupConstraint = new GroupConstraint(ConstraintGroups.And);

            IServerAttribute attr2 = grand_DocumentFile.GetAttribute("DocumentID");
            AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
            groupConstraint.AddSubConstraint(con2);

            attr = grand_DocumentFile.GetAttribute("ID");
            // The parent action's ID is converted to a number for the ID constraint and for the
            // warning below.
            long number = (long)Action.ParentAction.ObjectID;
            AttributeConstraint con3 = new AttributeConstraint(ConstraintOperations.Equal, attr, number, false, false);
            groupConstraint.AddSubConstraint(con3);


            rQuery.AddConstraint(groupConstraint);

            DataTable table = null;

            table = SimpleDataLoader.GetData(Container.DataManager, rQuery).DataTable;

            // A found row means the target is an existing file that gets a version, so false is
            // returned and the row is cached for CalculateNumberCurrentFile; CopyCutObject stores
            // the result in IsAddNewFile.
            if (table != null && table.Rows.Count != 0)
            {
                rowWithInfo = table.Rows[0];
                return false;
            }

            // No matching file means a new file has to be added, so true is returned.
            log.WarnFormat("IsFile,268: Файл {0} не найден", number);
            return true;

        } //IsFile()

        /// <summary>
        /// Метод обновления
        /// </summary>
        /// <param name="request">запрос</param>
        /// <returns>результат</returns>
        protected override bool UpdateObject(RequestInfo request)
        {
            // Updates an existing version. IsNotExist, CheckLastVersion, the state check,
            // signature cancelling, extra attributes, the write itself, markand dropping and child
            // processing all run in order inside one transaction, which is committed only if none
            // of them throws.
            log.Debug("Метод UpdateObject, вход");

            // The transaction is stored in the Transaction field so that IsNotExist,
            // CheckLastVersion and Updating, which read the field, run inside it.
            using (ITransactionEntry transaction = this.Container.DataManager.CreateTransaction())
            {
                Transaction = transaction;
                // Besides the existence check, IsNotExist fills rowWithInfo and the current file,
                // version and sub-version numbers that Updating later requires.
                if (IsNotExist())
                {
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                    log.Debug("Метод UpdateObject, выход");
                    throw new ProcessingException(log, "Нельзя обновить несуществующий объект");
                };

                long versionID = (long)Action.ObjectID;

                // CheckLastVersion also sets StateID, which IsStateOk reads next. A non-last
                // version is only logged here, but the flag changes how
                // CalculateFileVersionExtraAttributes fills the current numbers.
                bool isLastVersion = CheckLastVersion(versionID);
                if (!isLastVersion)
                {
                    log.Debug("Обновление не последней версии файла");
                };

                // A version in the NoUpdateVersion state may still get an attribute-only update;
                // only a request that carries a Content attribute is rejected.
                if (!IsStateOk())
                {
                    string pars = request.RequestXml.GetAttribute("Content");
                    if (pars != null)
                    {
                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                        log.Debug("Метод UpdateObject, выход");
                        throw new ProcessingException(log, "Нельзя обновить версию {0} c StateID=4", versionID);
                    }
                };

                try
                {
                    // Signatures on the version are cancelled before its content or attributes
                    // change.
                    CancelObjectSignaturesRequest cancelObjectSignaturesRequest = new CancelObjectSignaturesRequest(Container, request.User, versionID, "1");
                    cancelObjectSignaturesRequest.Execute(this);

                    //Создаём дополнительные объекты
                    CreateOperations(request, transaction, Action.ObjectID);

                    //Обсчитаваем атрибуты файла
                    const string nameVersion = "VERSION";
                    // The VERSION entity is taken from the data manager's current repository, and
                    // the next call loads the name, status, creator, dates and file type from it.
                    IServerEntity grand_DocumentFile = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(nameVersion);

                    // updating=true makes the lookup use the current file number. This must run
                    // before Updating, because Updating puts file.typeOfFile into its FileType
                    // value.
                    CalculateFileVersionExtraAttributes(request, transaction, grand_DocumentFile, true, isLastVersion);

                    // The version is written first, then markands are dropped, then child elements
                    // from the request are created, so the new markands replace the dropped ones.
                    Updating(request);
                    DropMarkands(request, transaction);

                    TryProcessChilds(request);

                    // The commit is reached only if every step above succeeded.
                    Container.DataManager.CommitTransaction(transaction);
                }//try
                catch (Exception e)
                {
                    // A LoggedException is rethrown unchanged so its original details are kept;
                    // any other exception is wrapped with the version ID.
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                    log.Debug("Метод UpdateObject, выход");
                    if (e is LoggedException)
                    {
                        log.ErrorFormat("UpdateObject: исключение при обновлении версии файла, ID={0}", versionID);
                        throw;
                    }
                    throw new ProcessingException(log, e, "Исключение при обновлении версии файла, ID={0}", versionID);
                }
            }//using

            // The reported ID is the one returned by writeRequest.Execute in Updating.
            ProcessSaveObjectResult.SetID(file.ServerID);
            ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);
            log.Debug("Метод UpdateObject, выход");
            return true;
        }//UpdateObject()

        /// <summary>
        /// Метод проверки КОНЕЧНОГО состояния версии.
        /// </summary>
        /// <param name="versionID">ID версии</param>
        /// <returns>результат</returns>
        private bool CheckLastVersion(long versionID)
        {
            log.Debug("CheckLastVersion, вход");

            // Reads the OBJECT row whose key equals the version ID and returns whether its
            // ObjectType equals LastVersionObjectType. Example: ObjectType 21 gives false, 53
            // gives true; a State of 4 later makes IsStateOk return false.
            string nameObject = "OBJECT";
            IServerEntity e = Action.Entity.Repository.GetEntity(nameObject);

            IServerAttribute attr = e.SingleModelKey;
            // Unlike the other constraints in this class, this one passes true for both final
            // flags.
            IConstraint con1 = new AttributeConstraint(ConstraintOperations.Equal, attr, versionID, true, true);
            ReadQuery rQuery = new ReadQuery(e, con1);

            attr = e.GetAttribute("ObjectType");
            rQuery.AddAttribute(attr);

            attr = e.GetAttribute("State");
            rQuery.AddAttribute(attr);

            DataTable table;
            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, rQuery, Transaction).DataTable;
            }
            catch (Exception exс)
            {
                if (exс is LoggedException)
                {
                    log.ErrorFormat("CheckLastVersion: исключение, ID={0}", versionID);
                    throw;
                }
                throw new ProcessingException(log, exс, "CheckLastVersion: исключение, ID={0}", versionID);
            }

            // A missing OBJECT row is an error here, not a false result, because StateID could not
            // be set.
            if ((table == null) || (table.Rows.Count == 0))
            {
                throw new ProcessingException(log, "Данные не пришли, ID={0}", versionID);
            }

            DataRow row = table.Rows[0];
            // StateID is set before returning so that UpdateObject can call IsStateOk right after.
            StateID = row.AsInt("State");
            int oType = row.AsInt("ObjectType");

            log.Debug("CheckLastVersion, выход");
            return oType == LastVersionObjectType;
        } //CheckLastVersion

        /// <summary>
        /// Метод проверки состояния версии.
        /// </summary>
        /// <returns>результат</returns>
        private bool IsStateOk()
        {
            // Any state other than NoUpdateVersion is accepted, including the initial 0 left when
            // CheckLastVersion has not run.
            if (StateID == NoUpdateVersion)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Метод определения отсутствия нашего объекта
        /// на сервере
        /// </summary>
        /// <returns>Не существует(true)/существует (false)</returns>
        protected override bool IsNotExist()
        {
            log.Debug("Метод IsNotExist, вход");

            // Looks for the VERSION row with this document ID and the resolved version ID, reading
            // the file, version and sub-version numbers the update needs.
            string nameVersion = "VERSION";
            IServerEntity grand_DocumentFile = Action.Entity.Repository.GetEntity(nameVersion);
            ReadQuery rQuery = new ReadQuery(grand_DocumentFile, null);

            IServerAttribute attr = grand_DocumentFile.GetAttribute("ID");
            rQuery.AddAttribute(attr, SortModes.None, true); //0 1

            attr = grand_DocumentFile.GetAttribute("FileNumber");
            rQuery.AddAttribute(attr, SortModes.None, true); //1 2

            attr = grand_DocumentFile.GetAttribute("SubVerN");
            rQuery.AddAttribute(attr, SortModes.None, true); //2 3

            attr = grand_DocumentFile.GetAttribute("VerN");
            rQuery.AddAttribute(attr, SortModes.None, true); //3 4

            GroupConstraint groupConstraint = new GroupConstraint(ConstraintGroups.And);

            IServerAttribute attr2 = grand_DocumentFile.GetAttribute("DocumentID");
            AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
            groupConstraint.AddSubConstraint(con2);

            attr = grand_DocumentFile.GetAttribute("ID");
            // This may replace the parent processor action's object ID with a restored file ID,
            // which is why the constraint below is built from the parent action's ID rather than
            // from Action.ObjectID; this call must come first.
            SetActualFileID((Guid)Action.ObjectID, Transaction);

            string hexId = GuidHelper.ConvertToBinHex(ParentProcessor.Action.ObjectID.ToString());
            AttributeConstraint con3 = new AttributeConstraint(ConstraintOperations.Equal, attr, hexId, false, false);
            groupConstraint.AddSubConstraint(con3);

            rQuery.AddConstraint(groupConstraint);

            DataTable table = null;

            // A failed query is logged at debug level and treated like an empty result, so the
            // method reports that the object does not exist.
            try
            {
                table = SimpleDataLoader.GetData(Container.DataManager, rQuery, Transaction).DataTable;
            }
            catch (Exception exс)
            {
                log.Debug("Метод IsNotExist, При попытке поиска заданной версии у файла произошло исключение. Исключение:", exс);
                table = null;
            }

            // Only the first matching row is used. int.Parse of each column's text throws if the
            // column is DBNull, because that becomes an empty string.
            if (table != null && table.Rows.Count != 0)
            {
                rowWithInfo = table.Rows[0];

                // These three numbers are the preconditions Updating checks for zero.
                file.NumberCurrentFile = int.Parse(rowWithInfo["FileNumber"].ToString());
                file.NumberCurrentVersion = int.Parse(rowWithInfo["VerN"].ToString());
                file.NumberCurrentVersionOnCD = int.Parse(rowWithInfo["SubVerN"].ToString());

                log.Debug("Метод IsNotExist, выход");
                return false;
            }

            // Returning true makes UpdateObject refuse the update.
            log.Debug("Метод IsNotExist, вход");
            return true;
        }//IsNotExist() 

        /// <summary>
        /// Метод вычисления номера файла старого
        /// </summary>
        /// <returns>результат выполнения</returns>
        protected override bool CalculateNumberCurrentFile()
        {
            // Sets the current file number. When a new file is being added it is the largest
            // FileNumber among the document's files; otherwise it is taken from the row cached by
            // IsFile or IsNotExist.
            log.Debug("Метод CalculateNumberCurrentFile, вход");

            // Example: file numbers 1, 3 and 2 give 3, and CalculateNumberNewFile then gives 4. If
            // the document has no files, NumberCurrentFile keeps its earlier value; if the query
            // fails it becomes 0.
            if (file.IsAddNewFile)
            {
                string nameVersion = "DOCUMENTFILE";
                IServerEntity grand_DocumentFile = Action.Entity.Repository.GetEntity(nameVersion);
                ReadQuery rQuery = new ReadQuery(grand_DocumentFile, null);

                IServerAttribute attr = grand_DocumentFile.GetAttribute("FileNumber");
                rQuery.AddAttribute(attr, SortModes.None, true);

                IServerAttribute attr2 = grand_DocumentFile.GetAttribute("DocumentID");
                AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
                rQuery.AddConstraint(con2);

                DataTable FileNumberTable = null;

                try
                {
                    FileNumberTable = SimpleDataLoader.GetData(Container.DataManager, rQuery).DataTable;
                }
                catch (Exception exс)
                {
                    log.Debug("Метод CalculateNumberCurrentFile, При попытке поиска всех файлов документа произошло исключение - .Исключение:", exс);
                    FileNumberTable = null;
                    file.NumberCurrentFile = 0;
                }

                if (FileNumberTable != null && FileNumberTable.Rows.Count != 0)
                {
                    // The maximum starts at 0, so only positive file numbers can raise it.
                    int max = 0;
                    int temp = 0;

                    foreach (DataRow row in FileNumberTable.Rows)
                    {
                        temp = int.Parse(row["FileNumber"].ToString());
                        max = temp > max ? temp : max;
                    }

                    file.NumberCurrentFile = max;
                }//if

            }
            else
            {
                // Without a cached row there is nothing to add a version to, so false is returned
                // instead of throwing.
                if (rowWithInfo != null && rowWithInfo.ItemArray.Length > 0)
                {
                    file.NumberCurrentFile = int.Parse(rowWithInfo["FileNumber"].ToString());
                }
                else
                {
                    log.Error("Ошибка при вычислении номера файла, к которому хотим добввить версию");

                    log.Debug("Метод CalculateNumberCurrentFile, выход");
                    return false;
                }
            }

            log.Debug("Метод CalculateNumberCurrentFile, выход");
            return true;
        } //CalculateNumberCurrentFile


        /// <summary>
        /// Метод вычисления номера файла нового
        /// </summary>
        /// <returns>результат выполнения</returns>
        protected override bool CalculateNumberNewFile()
        {
            log.Debug("Метод CalculateNumberNewFile, вход");

            // A new file takes the next number after the current maximum; a version added to an
            // existing file keeps that file's number.
            if (file.IsAddNewFile)
            {
                file.NumberNewFile = file.NumberCurrentFile + 1;
            }
            else
            {
                file.NumberNewFile = file.NumberCurrentFile;
            }

            log.Debug("Метод CalculateNumberNewFile, выход");
            return true;
        } //CalculateNumberNewFile

        /// <summary>
        /// Метод вычисления номера версии старой
        /// </summary>
        /// <returns>результат выполнения</returns>
        protected override bool CalculateCurrentVersion()
        {
            log.Debug("Метод CalculateCurrentVersion, вход");

            // A new file has no current version, so 0 is used. Otherwise VerN is read from the
            // first DOCUMENTFILE row for this document and the current file number, so
            // NumberCurrentFile must already be set.
            if (file.IsAddNewFile)
            {
                file.NumberCurrentVersion = 0;
            }
            else
            {
                string nameVersion = "DOCUMENTFILE";
                IServerEntity grand_DocumentFile = Action.Entity.Repository.GetEntity(nameVersion);
                ReadQuery rQuery = new ReadQuery(grand_DocumentFile, null);

                IServerAttribute attr = grand_DocumentFile.GetAttribute("VerN");
                rQuery.AddAttribute(attr, SortModes.None, true);

                GroupConstraint groupConstraint = new GroupConstraint(ConstraintGroups.And);

                IServerAttribute attr2 = grand_DocumentFile.GetAttribute("DocumentID");
                AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
                groupConstraint.AddSubConstraint(con2);


                IServerAttribute attr3 = grand_DocumentFile.GetAttribute("FileNumber");
                AttributeConstraint con3 = new AttributeConstraint(ConstraintOperations.Equal, attr3, file.NumberCurrentFile, false, false);
                groupConstraint.AddSubConstraint(con3);

                rQuery.AddConstraint(groupConstraint);

                DataTable FileNumberTable = null;

                try
                {
                    FileNumberTable = SimpleDataLoader.GetData(Container.DataManager, rQuery).DataTable;
                }
                catch (Exception exс)
                {
                    log.Debug("Метод Process, При попытке поиска версии файла документа произошло исключение - .Исключение:", exс);
                    FileNumberTable = null;
                    file.NumberCurrentVersion = 0;
                }

                // With no matching row the current version keeps its earlier value; a failed query
                // set it to 0 above.
                if (FileNumberTable != null && FileNumberTable.Rows.Count != 0)
                {
                    DataRow row = FileNumberTable.Rows[0];
                    file.NumberCurrentVersion = int.Parse(row["VerN"].ToString());
                } //if

            }


            log.Debug("Метод CalculateCurrentVersion, выход");
            return true;
        } //CalculateCurrentVersion

        /// <summary>
        /// Метод блокирования файла
        /// </summary>
        /// <param name="transaction">текущая транзакция</param>
        protected override void LockFile(ITransactionEntry transaction)
        {
            log.Debug("Метод LockFile, вход");

            // A new file has no number record to lock, so all lock flags are cleared and nothing
            // is written.
            if (file.IsAddNewFile)
            {
                file.IsLock = false;
                file.ISEverLock = false;
                file.FileIsLockedbyUs = false;
            }
            else
            {
                // Reads the FILEVERSIONNUMBER record for this document and file. A non-empty
                // LocSessionID means someone holds the file, a missing record marks an old-format
                // file, and otherwise this file is stamped with our lock session.
                string nameVersion = "FILEVERSIONNUMBER";
                IServerEntity grand_DocumentFile = Action.Entity.Repository.GetEntity(nameVersion);
                ReadQuery rQuery = new ReadQuery(grand_DocumentFile, null);

                IServerAttribute attr = grand_DocumentFile.GetAttribute("DSVerN");
                rQuery.AddAttribute(attr, SortModes.None, true); //0 1

                attr = grand_DocumentFile.GetAttribute("LocSessionID");
                rQuery.AddAttribute(attr, SortModes.None, true);

                attr = grand_DocumentFile.GetAttribute("VerN");
                rQuery.AddAttribute(attr, SortModes.None, true);

                GroupConstraint groupConstraint = new GroupConstraint(ConstraintGroups.And);

                IServerAttribute attr2 = grand_DocumentFile.GetAttribute("DocumentID");
                AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
                groupConstraint.AddSubConstraint(con2);

                IServerAttribute attr3 = grand_DocumentFile.GetAttribute("FileNumber");
                AttributeConstraint con3 = new AttributeConstraint(ConstraintOperations.Equal, attr3, file.NumberCurrentFile, false, false);
                groupConstraint.AddSubConstraint(con3);

                rQuery.AddConstraint(groupConstraint);

                DataTable FileNumberTable = null;

                // This read does not take the transaction, while the update further down does.
                try
                {
                    FileNumberTable = SimpleDataLoader.GetData(Container.DataManager, rQuery).DataTable;
                }
                catch (Exception e)
                {
                    log.Error("LockFile: При попытке поиска версии файла документа произошло исключение:", e);
                    FileNumberTable = null;
                    // A failed read counts as locked, so the check below refuses to continue
                    // rather than writing blindly.
                    file.IsLock = file.ISEverLock = true;
                }

                if (FileNumberTable != null && FileNumberTable.Rows.Count != 0)
                {
                    DataRow row = FileNumberTable.Rows[0];

                    string idSession = row["LocSessionID"].ToString();
                    // Any non-empty session ID counts as a lock, including one left by this same
                    // session.
                    if (!string.IsNullOrEmpty(idSession))
                    {
                        file.IsLock = true;
                        file.ISEverLock = true;
                    }
                    else
                    {
                        file.IsLock = false;
                        file.ISEverLock = false;
                    }
                }
                else
                {
                    // Only an empty result lands here; a failed query leaves the table null and
                    // already set the lock flags in the catch.
                    if (FileNumberTable != null && FileNumberTable.Rows.Count == 0)
                    {
                        file.IsLock = false;
                        file.ISEverLock = false;
                        file.IsOldBD = true;
                    }
                }

                // A locked file stops the whole operation with UnknownFailure recorded.
                if (file.IsLock)
                {
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                    log.Debug("Метод LockFile, выход");
                    throw new ProcessingException(log, "Файл кем-то блокирован - не можем разблокировать- не можем создать новый файл или версию");
                }

                // Files without a number record get no lock written, and WritoToLDVersionNumber
                // later creates or updates the record for them.
                if (file.IsOldBD)
                {
                    file.FileIsLockedbyUs = false;
                }
                else
                {
                    nameVersion = "FILEVERSIONNUMBER";
                    grand_DocumentFile = Action.Entity.Repository.GetEntity(nameVersion);
                    file.wrQuery = new WriteQuery(grand_DocumentFile, null);

                    attr = grand_DocumentFile.GetAttribute("LocSessionID");
                    // The lock is taken by writing this processor's LockSession into LocSessionID
                    // of the record for this document and file, inside the caller's transaction.
                    file.wrQuery.AddAttribute(attr, SortModes.None, true, file.LockSession);

                    groupConstraint = new GroupConstraint(ConstraintGroups.And);

                    attr2 = grand_DocumentFile.GetAttribute("DocumentID");
                    con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
                    groupConstraint.AddSubConstraint(con2);

                    attr3 = grand_DocumentFile.GetAttribute("FileNumber");
                    con3 = new AttributeConstraint(ConstraintOperations.Equal, attr3, file.NumberCurrentFile, false, false);
                    groupConstraint.AddSubConstraint(con3);

                    file.wrQuery.AddConstraint(groupConstraint);

                    try
                    {
                        // An exception from the update is logged and treated the same as a false
                        // result, which throws below.
                        file.result = SimpleDataLoader.UpdateData(Container.DataManager, file.wrQuery, transaction);
                    }
                    catch (Exception e)
                    {
                        log.Error("LockFile: ", e);
                        file.result = false;
                    }

                    if (!file.result)
                    {
                        log.Debug("Метод LockFile, выход");
                        throw new ProcessingException(log, "Ошибка при обработке запроса на запись");
                    }
                    // Reached only after the lock session was written successfully.
                    file.FileIsLockedbyUs = true;
                }
            }//else

            log.Debug("Метод LockFile, выход");
        }//LockFile()

        /// <summary>
        /// Метод вычисления нового номера версии в
        /// файловой системе сервера
        /// </summary>
        protected override void CalculateNewVersionOnCD()
        {
            log.Debug("Метод CalculateNewVersionOnCD, вход");

            // While ISEverLock is set the server sub-version stays the same; otherwise it is the
            // current one plus 1. Example: current 5 gives 6, so this must run after
            // CalculateCurrentVersionOnCD.
            if (file.ISEverLock)
            {
                file.NumberNewVersionOnCD = file.NumberCurrentVersionOnCD;
            }
            else
            {
                /*Указали новую версию.
                * Теперь нужно надо вычислить номер версии документа на сервере*/
                file.NumberNewVersionOnCD = file.NumberCurrentVersionOnCD + 1;
            }
            log.Debug("Метод CalculateNewVersionOnCD, выход");
        }//CalculateNewVersionOnCD()

        /// <summary>
        /// Метод записи информации о версии файла на сервере в БД
        /// </summary>
        /// <param name="transaction">транзакция</param>
        protected override void WritoToLDVersionNumber(ITransactionEntry transaction)
        {
            log.Debug("Метод WritoToLDVersionNumber, вход");

            // New files and old-format files may lack a number record, so its existence is checked
            // for the new file number before choosing update or create; an existing file that is
            // not old-format already has one.
            if (file.IsAddNewFile || file.IsOldBD)
            {
                if (AddFileToDocumentRequestBase.ExistVersionNumber(Container, transaction, file.DocumentID, file.NumberNewFile))
                {
                    UpdateVersionNumberRecord(transaction);
                }
                else
                {
                    CreateVersionNumberRecord(transaction);
                }
            }
            else
            {
                UpdateVersionNumberRecord(transaction);
            }
        } //WritoToLDVersionNumber() 


        protected override bool SetActualFileID(Guid objID, ITransactionEntry transaction)
        {
            // Asks the data manager for the current ID of the file identified by objID within this
            // document. An empty answer means the file is missing and nothing is changed.
            var docID = Container.DataManager.GetNewFileID(objID, file.DocumentID, transaction, Action.Entity.Repository);
            if (!string.IsNullOrEmpty(docID))
            {
                file.RestoreIDObject = docID;
                // The parent action's previous ID is saved before it is overwritten on the next
                // line, so the old ID stays available.
                file.OldIDObject = (ParentProcessor.Action.ObjectID).ToString();
                // Later code that reads ParentProcessor.Action.ObjectID, such as IsNotExist, sees
                // the restored ID from here on.
                ParentProcessor.Action.SetObjectID(file.RestoreIDObject);
                log.Debug("Метод SetActualFileID, выход");
                return true;
            }

            // Callers in this class do not check the false result, so a missing file shows up only
            // in this log entry and in later lookups.
            log.ErrorFormat("SetActualFileID: файл {0} отсутствует", GuidHelper.ConvertToLong(objID));
            return false;
        }

        /// <summary>
        /// Добавляет  версию в файл естественно в случае если добавляем не версию
        /// </summary>
        /// <param name="request">запрос</param>
        /// <param name="versionNumber">Номер версии предыдущей добавляемой</param>
        /// <param name="subVersionNumber">Номер версии добавляемой</param>
        /// <param name="parentFile"> Файл</param>
        /// <param name="transaction">транзакция</param>
        public void AddNotLastVersion(RequestInfo request, int versionNumber, int subVersionNumber, FileInfo parentFile, ITransactionEntry transaction)
        {
            // Writes a version with explicit version and sub-version numbers into parentFile's
            // file, marked with VersionObjectType, inside the caller's transaction. Afterwards it
            // creates the extra objects, copies rights and handles child elements for the new
            // version.
            WriteRequest writeRequest = null;

            using (var scopedStream = new DisposableScope<Stream>())
            {
                try
                {
                    // Order number, file number and defaults come from parentFile, while
                    // CreatorRef further down comes from this processor's own file.
                    IDictionary<String, Object> values = new Dictionary<String, Object>();
                    values.Add("OrdNum", parentFile.ordNum);
                    values.Add("FileNumber", parentFile.NumberNewFile);
                    values.Add("VerN", versionNumber);
                    values.Add("SubVerN", subVersionNumber);

                    // A non-blank StatusFile in the request overrides the parent file's status;
                    // the same rule applies to Name below.
                    string statusFile = request.RequestXml.GetAttribute("StatusFile");
                    if (string.IsNullOrWhiteSpace(statusFile))
                        values.Add("StatusFile", parentFile.statusFile);
                    else
                        values.Add("StatusFile", statusFile.ConvertTo<int>());

                    string content = request.RequestXml.GetAttribute("Content");
                    long contentLen;
                    if (MultiStream.IsStreamId(content))
                    {
                        scopedStream.Object = MultiStream.ExtractMultiStream(request, content);
                        contentLen = scopedStream.Object.Length;
                    }
                    else
                    {
                        // Without Content the size must be given in the Size attribute; if it is
                        // missing too, int.Parse throws and the request fails with a translation
                        // error. Empty Content decodes to length 0.
                        contentLen = (content == null) ? int.Parse(request.RequestXml.GetAttribute("Size")) : Convert.FromBase64String(content).Length;
                    }
                    values.Add("Size", contentLen);

                    // FileTypeID is a fallback used only when FileType is missing or empty.
                    string p = request.RequestXml.GetAttribute("FileType");
                    if (string.IsNullOrEmpty(p))
                    {
                        p = request.RequestXml.GetAttribute("FileTypeID");
                    }
                    values.Add("FileType", p);

                    string name = request.RequestXml.GetAttribute("Name");
                    if (string.IsNullOrWhiteSpace(name))
                        values.Add("Name", parentFile.nameFile);
                    else
                        values.Add("Name", name);

                    // VersionObjectType marks this row as an ordinary, non-last version, unlike
                    // CreateNewObject, which writes LastVersionObjectType.
                    values.Add("ObjectType", VersionObjectType);
                    values.Add("DocumentID", parentFile.DocumentID);
                    values.Add("CreatorRef", file.creatorID);
                    values.Add("CreateData", parentFile.CreateTime);

                    XmlReader reader = MultiStream.AdjustXmlReader(request, scopedStream.Object, values);
                    writeRequest = new WriteRequest(Container, reader, this, values);
                }
                catch (Exception e)
                {
                    log.Error("Ошибка при трансляции запроса :", e);

                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                    log.Debug("Метод AddNotLastVersion, выход");
                    throw new ProcessingException(log, "Ошибка при трансляции запроса");
                }

                // The stream scope is still open here, so the reader can consume the content while
                // Execute runs.
                try
                {
                    file.ServerID = writeRequest.Execute(request, transaction);
                    ProcessSaveObjectResult.SetID(file.ServerID);
                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.Success);
                    log.InfoFormat("AddNotLastVersion: Создана версия {0} для файла {1}", file.ServerID, (long)Action.ParentAction.ObjectID);
                }
                catch (Exception e)
                {
                    log.Error("Ошибка при обработке запроса :", e);

                    ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                    log.Debug("Метод AddNotLastVersion, выход");
                    throw new ProcessingException(log, "Ошибка при обработке запроса на запись");
                }
            }

            //Создаём дополнительные объекты
            CreateOperations(request, transaction, file.ServerID);

            // награждаем всех- исходя из FILECREATED
            CopyRightsOnFile(transaction);

            // Child elements are handled after the rights copy, for the version just written.
            TryProcessChilds(request);
        }


        void TryProcessChilds(RequestInfo request)
        {
            // The request reader must be an XmlRestrictedReader; with any other reader xr is null
            // and the next line throws.
            XmlRestrictedReader xr = request.RequestXml as XmlRestrictedReader;
            int savedFixedDepth = xr.FixedDepth;
            {
                // FixedDepth is pinned to the current element's depth while its children are
                // walked and set back to the saved value afterwards.
                xr.FixedDepth = request.RequestXml.Depth;
                if (!xr.IsEmptyElement)
                {
                    // Only OBJECTESIGN and MARKAND children are acted on; any other element is
                    // passed over.
                    while (CommonUtils.MoveToNextElement(xr))
                    {
                        // A signature element is handled on the shared request reader, in place.
                        if (request.RequestXml.Name == "OBJECTESIGN")
                        {
                            CreateESignature(request);
                        }
                        else if (request.RequestXml.Name == "MARKAND")
                        {
                            // A markand element is copied out with ReadOuterXml, which also moves
                            // xr past it. It is re-read through a new restricted reader so
                            // CreateMarkand gets its own RequestInfo positioned on that element.
                            var reader = new XmlRestrictedReader(new System.Xml.XmlTextReader(new StringReader(xr.ReadOuterXml())));
                            CommonUtils.MoveToNextElement(reader);

                            var newRequest = new RequestInfo(requestData, reader);

                            CreateMarkand(newRequest);
                        }
                    }
                }
                xr.FixedDepth = savedFixedDepth;
            }
        }

        /// <summary>
        /// Создает новый объект на сервере
        /// </summary>
        /// <param name="request">запрос</param>
        /// <param name="transaction">транзакция</param>
        protected override void CreateNewObject(RequestInfo request, ITransactionEntry transaction)
        {
            // Creates a version. The size is checked first; after that, either a new last-version
            // file is written or the current last version of the parent file is demoted and a new
            // last version is written after it. Rights are then copied from the previous ID.
            log.Debug("Метод CreateNewObject, вход");
            IServerRepository repository = Action.Entity.Repository;

            using (var scopedStream = new DisposableScope<Stream>())
            {
                // Size follows the same three-way rule as AddNotLastVersion: stream length,
                // decoded Base64 length, or the Size attribute when Content is null.
                string content = request.RequestXml.GetAttribute("Content");
                long contentLen;
                if (MultiStream.IsStreamId(content))
                {
                    scopedStream.Object = MultiStream.ExtractMultiStream(request, content);
                    contentLen = scopedStream.Object.Length;
                }
                else
                {
                    contentLen = (content == null) ? int.Parse(request.RequestXml.GetAttribute("Size")) : Convert.FromBase64String(content).Length;
                }
                // The size limit is checked before any lock or write takes place.
                CheckFileSize(contentLen);

                // This branch is not expected for this processor and is logged as an error, but it
                // still writes a complete last-version row with the new numbers.
                if (file.IsAddNewFile)
                {
                    log.ErrorFormat("CreateNewObject,944: IsAddNewFile - странно, почему WriteDocVersionProcessor создаёт новый файл? file.DocumentID={0}, latestFileID(?): ParentProcessor.Action.ObjectID={1}, Action.ParentAction.ObjectID={2}", file.DocumentID, (long)ParentProcessor.Action.ObjectID, (long)Action.ParentAction.ObjectID);

                    WriteRequest writeRequest_File = null;

                    try
                    {
                        IDictionary<String, Object> values = new Dictionary<String, Object>();
                        values.Add("OrdNum", file.ordNum);
                        values.Add("FileNumber", file.NumberNewFile);
                        values.Add("VerN", file.NumberNewVersion);
                        values.Add("SubVerN", file.NumberNewVersionOnCD);
                        values.Add("StatusFile", file.statusFile);
                        values.Add("Size", contentLen);
                        string fileType = request.RequestXml.GetAttribute("FileType");
                        if (string.IsNullOrEmpty(fileType))
                        {
                            fileType = request.RequestXml.GetAttribute("FileTypeID");
                        }
                        values.Add("FileType", fileType);
                        // The row written in this branch is marked as the last version.
                        values.Add("ObjectType", LastVersionObjectType);
                        values.Add("DocumentID", file.DocumentID);
                        values.Add("CreatorRef", file.creatorID);

                        XmlReader reader = MultiStream.AdjustXmlReader(request, scopedStream.Object, values);

                        writeRequest_File = new WriteRequest(Container, reader, this, values);
                    }
                    catch (Exception e)
                    {
                        log.Error("Ошибка при трансляции запроса :", e);

                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                        log.Debug("Метод CreateNewObject, выход");
                        throw new ProcessingException(log, "Ошибка при трансляции запроса");
                    }

                    // ServerID holds the action's ID only until Execute returns the real ID of the
                    // new row.
                    file.ServerID = Action.ObjectID;

                    try
                    {
                        file.ServerID = writeRequest_File.Execute(request, transaction);
                    }
                    catch (Exception e)
                    {
                        log.Error("Ошибка при обработке запроса :", e);

                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                        log.Debug("Метод CreateNewObject, выход");
                        throw new ProcessingException(log, "Ошибка при обработке запроса на запись");
                    }
                }
                else
                {
                    WriteRequest writeRequest_Version = null;   //Запроса на добавление новой версии

                    // The parent action's object is the file's current last version. Its ID is
                    // kept in parentID because ServerID is overwritten once the new version has
                    // been written.
                    file.ServerID = Action.ParentAction.ObjectID;    //Файл, к которому добавляется новая версия
                    CommonTypes.CompoundKey parentID = file.ServerID;     //Id файла к которому добавляется новая версия

                    // These flags let the catch and the finally below release only a lock that
                    // this call actually holds.
                    bool isLocked = false;
                    bool isMyLock = false;

                    string nameFile = "DOCUMENTFILE";
                    IServerEntity grand_DocumentFile = repository.GetEntity(nameFile);

                    try
                    {
                        /*Блокируем файл перед созданием в нём новой версии.*/
                        //Пробуем залочиться
                        isMyLock = LockingProcessor.IsMyLock(Container.DataManager, file.ServerID, request.User, grand_DocumentFile, transaction);

                        // The file is locked only for the "CREATE" sub-action. Under any other
                        // sub-action the new version is written without a lock, and isLocked stays
                        // false so nothing is unlocked later.
                        bool isLockAction = this.Action.SubActionName != null && this.Action.SubActionName.Equals("CREATE");
                        if (isLockAction)
                        {
                            //	если мне не удалось залочится, но у меня хранится результат блокировки, то возможно я только что вызвал LockingProcessor.Lock и когда его вызвал там внутри я залочил объект и записал соответствующий результат в результат выполнения, 
                            // но он не попал еще в БД.Получается что результат блокировки  указывает мне "что мною залочено, но эти данные еще не записаны в БД (не успели записаться) 
                            // -считаю что результат правильный правд только у меня в памяти,
                            // поэтому я ненадо его заново перезаписывать, поэтому выдаю ответ что результат уже был ранее получен. 
                            if (isMyLock)
                                isLocked = true;
                            else
                                isLocked = LockingProcessor.Lock(Container.DataManager, file.ServerID, grand_DocumentFile, request.User, this.isKeepLockEnable ? null : request, Container.ProcessorManager.RightChecker, transaction);

                            // Failing to lock aborts before anything is written.
                            if (!isLocked)
                            {
                                throw new ProcessingException(log, "Не удалось заблокировать версию");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A lock taken just above is released unless keep-lock is on, and the
                        // original exception is rethrown unchanged.
                        log.Error("Ошибка при обработке запроса :", e);

                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                        if (isLocked && !this.isKeepLockEnable)
                            LockingProcessor.Unlock(Container.DataManager, file.ServerID, grand_DocumentFile, GuidHelper.GetGuid(request.User.ID), request, transaction);


                        log.Debug("CreateNewObject, rethrow");
                        throw;
                    }

                    #region Создание последующей версии

                    IServerEntity grand_DocumentVersion = repository.GetEntity("VERSION");
                    // updating=false makes the attribute lookup use the new file number, and
                    // isLastVersion=true keeps the current numbers unchanged.
                    CalculateFileVersionExtraAttributes(request, transaction, grand_DocumentVersion, false, true);

                    string nameObj = "OBJECT";
                    IServerEntity grand_DocumentObject = repository.GetEntity(nameObj);

                    // The previous last version is demoted by setting its OBJECT row's ObjectType
                    // to VersionObjectType. This happens before the new row is written, so at no
                    // point are there two last versions for the file.
                    file.wrQuery = new WriteQuery(grand_DocumentObject, null);

                    IServerAttribute attr = grand_DocumentObject.GetAttribute("ObjectType");
                    file.wrQuery.AddAttribute(attr, SortModes.None, true, VersionObjectType);

                    attr = grand_DocumentObject.GetAttribute("ID");
                    AttributeConstraint con = AttributeConstraint.Equal(attr, parentID);
                    file.wrQuery.AddConstraint(con);

                    try
                    {
                        file.result = SimpleDataLoader.UpdateData(Container.DataManager, file.wrQuery, transaction);
                    }
                    catch (Exception e)
                    {
                        log.Error("CreateNewObject: ", e);
                        file.result = false;
                    }

                    // An exception from the demotion update is treated like a false result, so the
                    // new version is not written.
                    if (!file.result)
                    {
                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                        log.Debug("Метод CreateNewObject, выход");
                        throw new ProcessingException(log, "Ошибка при обработке запроса на запись");
                    }

                    try
                    {
                        IDictionary<String, Object> values = new Dictionary<String, Object>();
                        values.Add("OrdNum", file.ordNum);
                        values.Add("FileNumber", file.NumberNewFile);
                        values.Add("VerN", file.NumberNewVersion);
                        values.Add("SubVerN", file.NumberNewVersionOnCD);
                        // A StatusFile given in the request replaces the status loaded from the
                        // existing versions; without it, the loaded status is kept.
                        string statusFile = request.RequestXml.GetAttribute("StatusFile");
                        if (statusFile != null) //задан
                        {
                            file.statusFile = statusFile.ConvertTo<int>();
                        }
                        values.Add("StatusFile", file.statusFile);
                        values.Add("Size", contentLen);
                        // File type, name, creator and creation date are those loaded by
                        // CalculateFileVersionExtraAttributes, so the new version inherits them
                        // from the file.
                        values.Add("FileType", file.typeOfFile);
                        values.Add("Name", file.nameFile);
                        values.Add("ObjectType", LastVersionObjectType);
                        values.Add("DocumentID", file.DocumentID);
                        values.Add("CreatorRef", file.creatorID);
                        values.Add("CreateData", file.CreateTime);

                        XmlReader reader = MultiStream.AdjustXmlReader(request, scopedStream.Object, values);

                        writeRequest_Version = new WriteRequest(Container, reader, this, values);
                    }
                    catch (Exception e)
                    {
                        log.Error("Ошибка при трансляции запроса :", e);

                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                        log.Debug("Метод CreateNewObject, выход");
                        throw new ProcessingException(log, "Ошибка при трансляции запроса");
                    }
                    file.ServerID = Action.ParentAction.ObjectID;

                    try
                    {
                        file.ServerID = writeRequest_Version.Execute(request, Transaction);
                        log.InfoFormat("CreateNewObject,1254: Создана версия {0} для файла {1}", (long)file.ServerID, (long)parentID);
                    }
                    catch (Exception e)
                    {
                        log.Error("Ошибка при обработке запроса :", e);
                        ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);

                        log.Debug("Метод Updating, выход");
                        throw new ProcessingException(log, "Ошибка при обработке запроса на запись");
                    }
                    finally
                    {
                        /*Снимаем блокировку файла и создание новой версии*/
                        bool unlocked = false;
                        // The unlock runs whether or not the write succeeded, but only if this
                        // call took the lock and keep-lock is off.
                        if (isLocked && !this.isKeepLockEnable)
                        {
                            unlocked = LockingProcessor.Unlock(Container.DataManager, parentID, grand_DocumentVersion, GuidHelper.GetGuid(request.User.ID), request, transaction);
                            log.Debug("разблокирование старой версии = " + unlocked);
                        }
                    }
                    #endregion Создание последующей версии
                }
            }//using

            // награждаем всех- исходя из FILECREATED
            CopyRightsOnFile(transaction);

            log.Debug("Метод CreateNewObject, выход");
        } //CreateNewObject


        /// <summary>
        /// Метод вычисления дополнительных атрибутов
        /// </summary>
        /// <param name="request">запрос</param>
        /// <param name="transaction">текущая транзакция</param>
        private void CalculateFileVersionExtraAttributes(RequestInfo request, ITransactionEntry transaction, IServerEntity documentVersionEntity, bool updating, bool isLastVersion)
        {
            // Loads the file-level attributes from the version rows of this document and file. The
            // row with the smallest VerN supplies them; when no row exists the values come from
            // the request.
            ReadQuery rQuery = new ReadQuery(documentVersionEntity);

            IServerAttribute attr = documentVersionEntity.GetAttribute("Name");
            rQuery.AddAttribute(attr, SortModes.None, true);

            attr = documentVersionEntity.GetAttribute("StatusFile");
            rQuery.AddAttribute(attr, SortModes.None, true);

            attr = documentVersionEntity.GetAttribute("CreatorRef");
            rQuery.AddAttribute(attr, SortModes.None, true);

            attr = documentVersionEntity.GetAttribute("CreateData");
            rQuery.AddAttribute(attr, SortModes.None, true);

            attr = documentVersionEntity.GetAttribute("OrdNum");
            rQuery.AddAttribute(attr, SortModes.None, true);

            attr = documentVersionEntity.GetAttribute("FileType");
            rQuery.AddAttribute(attr, SortModes.None, true); //0 1

            attr = documentVersionEntity.GetAttribute("VerN");
            rQuery.AddAttribute(attr, SortModes.None, true); //1 2

            attr = documentVersionEntity.GetAttribute("SubVerN");
            rQuery.AddAttribute(attr, SortModes.None, true); //2 3

            attr = documentVersionEntity.GetAttribute("FileNumber");
            rQuery.AddAttribute(attr, SortModes.None, true); //3 4

            GroupConstraint groupConstraint = new GroupConstraint(ConstraintGroups.And);

            IServerAttribute attr2 = documentVersionEntity.GetAttribute("DocumentID");
            AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
            groupConstraint.AddSubConstraint(con2);

            IServerAttribute attr3 = documentVersionEntity.GetAttribute("FileNumber");
            // An update looks at the current file number, while a creation looks at the new file
            // number computed earlier.
            AttributeConstraint con3 = new AttributeConstraint(ConstraintOperations.Equal, attr3, updating ? file.NumberCurrentFile : file.NumberNewFile, false, false);
            groupConstraint.AddSubConstraint(con3);

            rQuery.AddConstraint(groupConstraint);

            DataTable FileNumberTable = null;

            try
            {
                // A failed query is handled like an empty one, so the values are taken from the
                // request.
                FileNumberTable = SimpleDataLoader.GetData(Container.DataManager, rQuery, transaction).DataTable;
            }
            catch (Exception exс)
            {
                log.Debug("Метод Process, При попытке поиска заданного файла у документа произошло исключение - добавлять будем новый файл.Исключение:", exс);
                FileNumberTable = null;
            }

            if (FileNumberTable != null && FileNumberTable.Rows.Count != 0)
            {
                DataRow row = FileNumberTable.Rows[0]; //если несколько - то с минимальной версией

                // Finds the row with the smallest VerN; on a tie the earlier row wins. Example:
                // VerN 3, 1, 2 gives index 1.
                int versiongMin = int.Parse(row["VerN"].ToString());
                int index = 0;
                int indexOfMinVersion = 0;

                foreach (DataRow rowMin in FileNumberTable.Rows)
                {
                    int versiongTemp = int.Parse(rowMin["VerN"].ToString());
                    if (versiongTemp < versiongMin)
                    {
                        versiongMin = versiongTemp;
                        indexOfMinVersion = index;
                    }

                    index++;
                }

                row = FileNumberTable.Rows[indexOfMinVersion];
                file.nameFile = row["Name"].ToString();
                file.statusFile = row.AsInt("StatusFile");
                file.creatorID = row.AsLong("CreatorRef");

                // If that row has no creation date, the first non-null date found among the rows
                // is used, in table order. If there is none, the current time is used.
                if (row["CreateData"] != DBNull.Value)
                {
                    file.CreateTime = (DateTime)row["CreateData"];
                }
                else
                {
                    log.WarnFormat("у файла {0} документа {1} дата создания null", file.NumberNewFile, file.DocumentID);

                    file.CreateTime = DateTime.Now;
                    foreach (DataRow r in FileNumberTable.Rows)
                    {
                        if (r["CreateData"] != DBNull.Value)
                            {
                                file.CreateTime = (DateTime)r["CreateData"];
                                break;
                            }
                    }
                }

                file.ordNum = row.AsInt("OrdNum");
                file.typeOfFile = row.AsInt("FileType");

                // When a non-last version is updated, the current file, version and sub-version
                // numbers are replaced with those of the smallest-version row, and Updating then
                // writes with these numbers.
                if (updating && !isLastVersion)
                {
                    file.NumberCurrentFile = row.AsInt("FileNumber");
                    file.NumberCurrentVersion = row.AsInt("VerN");
                    file.NumberCurrentVersionOnCD = row.AsInt("SubVerN");
                }
            }
            else //данные не найдены - добавлять будем новый файл
            {
                // Only Name is taken unconditionally from the request. Status and file type change
                // only when given, so otherwise they keep their earlier values; order number
                // resets to 0.
                file.nameFile = request.RequestXml.GetAttribute("Name");
                {
                    if (!String.IsNullOrEmpty(request.RequestXml.GetAttribute("StatusFile"))) //задан
                        file.statusFile = request.RequestXml.GetAttribute("StatusFile").ConvertTo<int>();
                }
                file.CreateTime = DateTime.Now;
                file.ordNum = 0;
                {
                    if (!String.IsNullOrEmpty(request.RequestXml.GetAttribute("FileType"))) //задан
                        file.typeOfFile = request.RequestXml.GetAttribute("FileType").ConvertTo<int>();
                }
            }

        }//CalculateFileVersionExtraAttributes
    
        /// <summary>
        /// Метод копирования прав из версии в версию
        /// </summary>
        protected override void CopyRightsOnFile(ITransactionEntry transaction)
        {
            // Rights go from the previous ID, the parent processor's saved ID, to the newly
            // written ID in file.ServerID. Both IDs are turned into BinHex text and parsed as
            // decimals for the data manager.
            var newuidFileId = decimal.Parse(GuidHelper.ConvertToBinHex(((file.ServerID).ToString())));
            var prevuidFileId = decimal.Parse(GuidHelper.ConvertToBinHex(((ParentProcessor as IWritingProcessor).ProcessSaveObjectResult.ID).ToString()));

            log.Debug("NewFileID=" + GuidHelper.ConvertToBinHex((file.ServerID).ToString()));
            log.Debug("PrevFileID=" + GuidHelper.ConvertToBinHex(((ParentProcessor as IWritingProcessor).ProcessSaveObjectResult.ID).ToString()));

            var ret = Container.DataManager.CopyRightsOnFile(newuidFileId, prevuidFileId, transaction);
            // A failed rights copy is only logged; the write is neither rolled back nor reported
            // as failed here.
            if (ret)
            {
                log.Debug("Права успешно скопированы или назначены");
            }
            else
            {
                log.Error("Не удалось скопировать или выдать права");
            }
        }

        /// <summary>
        /// Метод вычисления последней(текущей) версии на CD файла документа
        /// </summary>
        protected override void CalculateCurrentVersionOnCD()
        {
            log.Debug("Метод CalculateCurrentVersionOnCD, вход");
            /*получаем тот самый файл с таким же документом*/
            string nameVersion = "DOCUMENTFILE";
            // The current server sub-version is the largest SubVerN over all files of the
            // document, not just the current file. Example: 2, 7 and 4 give 7, and
            // CalculateNewVersionOnCD then gives 8.
            IServerEntity grand_DocumentFile = Action.Entity.Repository.GetEntity(nameVersion);
            ReadQuery rQuery = new ReadQuery(grand_DocumentFile, null);

            IServerAttribute attr = grand_DocumentFile.GetAttribute("SubVerN");
            rQuery.AddAttribute(attr, SortModes.None, true);

            IServerAttribute attr2 = grand_DocumentFile.GetAttribute("DocumentID");
            AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, file.DocumentID, false, false);
            rQuery.AddConstraint(con2);

            DataTable FileNumberTable = null;

            try
            {
                FileNumberTable = SimpleDataLoader.GetData(Container.DataManager, rQuery).DataTable;
            }
            catch (Exception exс)
            {
                log.Debug("Метод Process, При попытке поиска всех файлов документа произошло исключение - .Исключение:", exс);
                FileNumberTable = null;
                file.NumberCurrentVersionOnCD = 0;
            }

            if (FileNumberTable != null && FileNumberTable.Rows.Count != 0)
            {
                // With no rows the current sub-version keeps its earlier value; a failed query set
                // it to 0 above.
                int max = 0;
                int temp = 0;

                foreach (DataRow row in FileNumberTable.Rows)
                {
                    temp = int.Parse(row["SubVerN"].ToString());
                    max = temp > max ? temp : max;
                }

                file.NumberCurrentVersionOnCD = max;
            }
            log.Debug("Метод CalculateCurrentVersionOnCD, выход");
        } //CalculateCurrentVersionOnCD


        /// <summary>
        /// Метод копирования/перемещении в файл с указанным именем
        /// </summary>        
        /// <param name="request">запрос</param>        
        /// <returns>результат</returns>       
        protected override bool CopyCutObject(RequestInfo request)
        {
            // IsFile runs before the transaction is created, and it may repoint the parent action
            // through SetActualFileID.
            file.IsAddNewFile = IsFile();
            using (ITransactionEntry transaction = Container.DataManager.CreateTransaction())
            {
                Transaction = transaction;

                string parentType = request.RequestXml.GetAttribute("parentObjectType");
                string parentId = request.RequestXml.GetAttribute("parentObjectID");
                // Only a parent that is neither a VERSION nor a DOCUMENTFILE is copied; for those
                // two types nothing is done and true is returned.
                if (parentType != "VERSION" && parentType != "DOCUMENTFILE")
                {
                    string nameVersion = "VERSION";
                    IServerEntity grand_DocumentVersion = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(nameVersion);
                    ReadQuery rQuery = new ReadQuery(grand_DocumentVersion);
                    rQuery.AddAttribute("ID");
                    rQuery.AddAttribute("VerN");
                    rQuery.AddAttribute("Name");
                    rQuery.AddAttribute("FileType");
                    rQuery.AddAttribute("FileNumber");
                    rQuery.AddAttribute("FILE");
                    IServerAttribute attr2 = grand_DocumentVersion.GetAttribute("DocumentID");
                    AttributeConstraint con2 = new AttributeConstraint(ConstraintOperations.Equal, attr2, parentId, false, false);
                    rQuery.AddConstraint(con2);
                    // Reads every version of the document named by parentObjectID, and GetFileBody
                    // then supplies their contents, matched by ID.
                    DataTable table = SimpleDataLoader.GetData(Container.DataManager, rQuery).DataTable;

                    //Получаем тело файла.
                    DataTable tableBody = GetFileBody(table, request);

                    //Версии, отсортированные по номеру версии файла
                    DataView dv = new DataView(table, null, "VerN", DataViewRowState.CurrentRows);

                    // The target document is the parent processor's saved ID.
                    int documentId = (int)(ParentProcessor as IWritingProcessor).ProcessSaveObjectResult.ID;
                    int fileNumber = -1;
                    // Maps each source FileNumber to the new file number created for it. Example:
                    // versions VerN 1 (file 1), 2 (file 2) and 3 (file 1) create new files N and
                    // M, and VerN 3 is then added as a version of N.
                    Dictionary<String, int> numerate = new Dictionary<String, int>();
                    foreach (DataRowView view in dv)
                    {
                        try
                        {
                            // Versions without a matching body row are skipped.
                            DataRow[] rows = tableBody.Select("ID = '" + GuidHelper.GetGuid(view["ID"]) + "'");
                            if (rows.Length != 0)
                            {
                                // The first version seen for a source file, which is the one with
                                // the lowest VerN because of the sort, creates the new file; later
                                // versions of that file are added to it as versions.
                                if (!numerate.ContainsKey(view["FileNumber"].ToString()))
                                {
                                    AddFileToDocumentRequest addFileRequest = new AddFileToDocumentRequest(Container, request.User, documentId, Convert.ToInt32(view["FileType"]), view["Name"].ToString(), rows[0]["Content"] as byte[]);
                                    addFileRequest.Execute(this);
                                    fileNumber = Convert.ToInt32(addFileRequest.Response);
                                    numerate.Add(view["FileNumber"].ToString(), fileNumber);
                                }
                                else
                                {
                                    fileNumber = numerate[view["FileNumber"].ToString()];
                                    AddVersionToFileRequest versionToFileRequest = new AddVersionToFileRequest(Container, request.User, fileNumber, rows[0]["Content"] as byte[]);
                                    versionToFileRequest.Execute(this);
                                }

                                // Если кат то удалить версию
                                if (IsCutAction())
                                {
                                    // For a cut, each source version is deleted right after it has
                                    // been copied.
                                    DeleteVersionRequest deleteRequest = new DeleteVersionRequest(Container, request.User, GuidHelper.ConvertToInt(GuidHelper.GetGuid(view["ID"])));
                                    deleteRequest.Execute(this);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // The first failure stops the loop and returns false. Versions copied
                            // or deleted before it are not undone here.
                            log.Error("При обработке запроса AddFileToDocument возникли ошибки.", exception);
                            return false;
                        }
                    }
                }
            }
            // Reached both after a full copy and when the parent type meant there was nothing to
            // copy.
            return true;
        }

    }//class WriteDocVersionProcessor
}//namespace
