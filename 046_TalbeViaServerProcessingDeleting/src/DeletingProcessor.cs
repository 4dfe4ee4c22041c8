/*
 * Handles a client request to delete an object and the objects nested under it in the request XML.
 * ProcessRequest needs Action and Container set beforehand, since it reads the repository from
 * Action.Entity first. When there is no parent processor it builds the ActionInfo from the request
 * itself. It then holds a lock on the object ID while FindProcessor runs. FindProcessor prepares
 * the parent delete through ProcessParReq, walks the nested elements, and runs the parent delete
 * either at the first element back at the saved outer depth or after the walk. Each nested element
 * goes to CreateChildProcessor, which either removes a many-to-many link row or starts a nested
 * DeletingProcessor for the child object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.Processing.Deleting
{
    /// <summary>
    /// Класс, отвечающий за обработку запросов удаления объектов
    /// </summary>
    internal class DeletingProcessor : IWritingProcessor
    {
        /// <summary>
        /// Current action. A top-level processor overwrites it in ProcessRequest, and
        /// CreateChildProcessor reads its ObjectID as the parent's key.
        /// </summary>
        private ActionInfo action;
        private IObjectContainer businessLogic;
        private ITransactionEntry transact;

        private RequestInfo requestData;

        /// <summary>
        /// Null for a top-level processor. FindProcessor falls back to it as the processor for
        /// elements that appear before any child relation of the root entity.
        /// </summary>
        private readonly IProcessor parentProcessor;

        // true - если не надо удалять лок по завершению
        protected bool isKeepLockEnable;

        /// <summary>
        /// One logger shared by every instance, named after the declaring type.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by ProcessParReq and reused by FindProcessor to execute the prepared parent delete,
        /// so ProcessParReq must run first.
        /// </summary>
        private DeleteRequest delParRequest;
        /// <summary>
        /// Backing list for AdditionalActions, created on first read.
        /// </summary>
        private IList<Action> _additionalActions;

        public IProcessor ParentProcessor
        {
            get
            {
                return parentProcessor;
            }
        }

        protected RequestInfo Request
        {
            get
            {
                return requestData;
            }
            set
            {
                requestData = value;
            }
        }

        public DeletingProcessor(IProcessor parentProcessor)
        {
            this.parentProcessor = parentProcessor;
        }

        #region IWritingProcessor

        #region IProcessor Members

        public TalbeVia.Server.IObjectContainer Container
        {
            set { businessLogic = value; }
            get { return businessLogic; }
        }

        /// <summary>
        /// Генерируемый в результате работы ActionInfo
        /// </summary>
        public ActionInfo Action
        {
            get
            {
                return action;
            }
            set
            {
                action = value;
            }
        }

        /// <summary>
        /// Транзакция
        /// </summary>
        public ITransactionEntry Transaction
        {
            set { transact = value; }
            get { return transact; }
        }

        /// <summary>
        /// Формирование пакета SQL-запросов
        /// </summary>
        /// <param name="request">Запрос от клиента</param>
        /// <returns>Пакет, содержащий SQL-запросы</returns>
        public virtual DataRequest ProcessParReq(RequestInfo request)
        {
            // Failures in translating or preparing the request are rethrown. The receiver is
            // told the request was canceled first.
            try
            {
                // Translating the request XML into a DeleteRequest is the first of two stages.
                // Each stage has its own message so the log shows which one failed.
                delParRequest = new DeleteRequest(request.RequestXml, this, Container.DataManager);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при трансляции запроса на удаления объекта :", ex);
                request.DataReceiver.Canceled(request.ID);
                log.Debug("Метод ProcessParReq(RequestInfo), выход");
                throw new ProcessingException("Ошибка при трансляции запроса на удаления объекта", ex, log);
            }
            try
            {
                // The DataRequest returned here is what FindProcessor later hands back to
                // delParRequest.ExecuteParent.
                return delParRequest.PrepareExecuteParent(request);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при обработке запроса на удаления объекта :", ex);
                request.DataReceiver.Canceled(request.ID);
                log.Debug("Метод ProcessParReq(RequestInfo), выход");
                throw new ProcessingException("Ошибка при обработке запроса на удаления объекта", ex, log);
            }
        }

        /// <summary>
        /// Обработка запроса
        /// </summary>
        /// <remarks>
        /// Обработка запроса ведется в три шага: 
        /// 1. Разбор запроса на отдельные запросы
        /// 2. Создание и выполнение запросов,
        /// 3. Создание и возвращени клиенту ответа.
        /// </remarks>
        /// <param name="request">Объект, содержащий запрос</param>
        public virtual void ProcessRequest(RequestInfo request)
        {
            log.Debug("Метод ProcessRequest, вход");

            // Read before the top-level branch below, so Action must already hold an entity even
            // when this processor has no parent.
            IServerRepository repository = Action.Entity.Repository;

            // Only a top-level processor parses the object ID and target element from the request.
            // A nested processor gets its Action and Request assigned by CreateChildProcessor.
            if (ParentProcessor == null)
            {
                string procedure = request.RequestXml.Name;
                // XmlReader.GetAttribute returns null when the attribute is missing, which is the
                // only failure checked here. An empty value passes through to CompoundKey.Parse.
                string ID = request.RequestXml.GetAttribute("objectID");
                if (ID == null)
                {
                    log.Error("Не удалось прочитать идентификатор объекта!");
                    log.Debug("Метод ProcessRequest(RequestInfo), выход");
                    throw new ProcessingException("Не удалось прочитать идентификатор объекта!", log);
                }
                // Only the presence of keepLock counts, so keepLock="" also sets the flag, and the
                // flag is copied to every child processor.
                isKeepLockEnable = request.RequestXml.GetAttribute("keepLock") != null;
                if (!CommonUtils.MoveToNextElement(request.RequestXml))
                {
                    log.Error("Не удалось найти элемент с описанием объекта");
                    log.Debug("Метод ProcessRequest(RequestInfo), выход");
                    throw new ProcessingException("Не удалось найти элемент с описанием объекта!", log);
                }
                // A DELETE wrapper element is skipped once, so objectName becomes the name of the
                // element describing the object.
                if (request.RequestXml.Name == "DELETE" )
                {
                    CommonUtils.MoveToNextElement(request.RequestXml);
                }
                string objectName = request.RequestXml.Name;
                // The element name before the move is kept as the procedure name, and the entity
                // is looked up by the object element's name.
                action = new ActionInfo(procedure, repository.GetEntity(objectName), CompoundKey.Parse(ID));
            }

            // The lock type is chosen from the current action and applies to Action.ObjectID.
            Server.DataLayer.Interfaces.Locks.LockType lockType = this.GetDefaultLockTypeByAction();

            ILockServiceClient sl = Container.DataManager.LockService;

            // Whatever Lock returns is disposed when the using block exits, whether FindProcessor
            // returns or throws.
            using (sl.Lock(Action.ObjectID, lockType))
            {
                try
                {
                    FindProcessor(request, repository);
                }
                catch (Exception ex)
                {
                    log.Error("Не удалось закончить обработку запроса успешно, посылаем клиенту то, что успели обработать");
                    // Any failure inside FindProcessor reaches the caller as a ProcessingException
                    // with the original as its inner exception.
                    throw new ProcessingException("Запрос прошел с ошибками - вернем клиенту то, что выполнилось", ex, log);

                }
                finally
                {
                    log.Debug("Метод ProcessRequest, выход");
                }
            }

            log.Debug("Метод ProcessRequest(RequestInfo), выход");
        }

        /// <summary>
        /// Создание объекта - обработчика запроса для дочернего объекта
        /// </summary>
        /// <returns>Метод возвращает false, если нельзя было создать процессор из-за разрешений </returns>
        public bool CreateChildProcessor(RequestInfo request, TalbeVia.Repository.IChild parentChild, IServerRepository repository)
        {
            log.Debug("Метод CreateChildProcessor(), вход");
            // Every child element must carry an action attribute. Without one, nothing is unlinked
            // or processed.
            string action = request.RequestXml.GetAttribute("action");
            if (action == null)
            {
                log.Error("не удалось определить действие");
                log.Debug("Метод CreateChildProcessor(), выход");
                throw new ProcessingException("не удалось определить действие", log);
            }
            // For a many-to-many relation, DELETE only removes the link row between the two
            // objects. No nested processor is created and nothing more under this element is
            // processed here.
            if (action == "DELETE" && parentChild is IServerMany2ManyChild)
            {
                UnLink(request, (IServerMany2ManyChild)parentChild);
                return true;
            }
            string name = request.RequestXml.Name;
            IServerEntity ent = repository.GetEntity(name);
            string id = request.RequestXml.GetAttribute("ID");
            // With no ID attribute, the child reuses this object's ID. It is converted to BinHex
            // so GetGuid can parse it the same way as a supplied ID.
            if (id == null)
            {
                id = GuidHelper.ConvertToBinHex(Action.ObjectID.ToString());
            }
            Guid guid = GuidHelper.GetGuid(id);
            // The child action keeps the main action name and references this Action as its
            // parent, the relation, and the element's own action value.
            ActionInfo parInfo = new ActionInfo(Action.MainActionName, ent, (CompoundKey)guid, Action, parentChild, action);

            IProcessor processor = businessLogic.ProcessorManager.CreateProcessor(parInfo, request, null, this);
            // Only a DeletingProcessor is accepted, because Request and isKeepLockEnable are set
            // through that concrete type below.
            if (processor == null || !(processor is DeletingProcessor))
            {
                log.Error("Не удалось создать объект процессор для удаления над объектом '" + name + "'!");
                log.Debug("Метод CreateChildProcessor(), выход");
                throw new ProcessingException("Не удалось создать объект процессор.", log);
            }
            // Action and Container are set explicitly because the nested ProcessRequest reads both
            // before anything else.
            processor.Action = parInfo;
            processor.Container = businessLogic;
            (processor as DeletingProcessor).Request = request;
            (processor as DeletingProcessor).isKeepLockEnable = isKeepLockEnable;

            try
            {
                // инициализация и выполнение запросов для дочернего объекта
                processor.ProcessRequest(new RequestInfo(request));
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении действия '" + action + "' над объектом '" + name + "':", ex);
                log.Debug("Метод CreateChildProcessor(), выход");
                throw new ProcessingException("Ошибка при выполнении действия.", ex, log);
            }

            // The method has no path that returns false: every failure throws.
            log.Debug("Метод CreateChildProcessor(), выход");
            return true;
        }

        /// <summary>
        /// Deletes rows of the link entity that match both references: ParentRef equal to this
        /// object's ID and ToRef equal to the element's ID attribute.
        /// </summary>
        private void UnLink(RequestInfo request, IServerMany2ManyChild parentChild)
        {

            // The parent key goes through BinHex and GetGuid, the same path as the child ID, so
            // both search values are built alike.
            string parentID = GuidHelper.ConvertToBinHex(Action.ObjectID.ToString());
            string id = request.RequestXml.GetAttribute("ID");
            WriteQuery wq = new WriteQuery(parentChild.LinkEntity, null);
            wq.AddAttribute(parentChild.ParentRef, SortModes.Ascending, true, GuidHelper.GetSearchValue(GuidHelper.GetGuid(parentID)));
            wq.AddAttribute(parentChild.ToRef, SortModes.Ascending, true, GuidHelper.GetSearchValue(GuidHelper.GetGuid(id)));
            // The delete runs under the requesting user taken from the request.
            SimpleDataLoader.DeleteData(Container.DataManager, wq, request.User);
        }

        #endregion

        #endregion

        #region IProcessor Members


        /// <summary>
        /// Plain auto-property. Nothing in this class reads or writes it.
        /// </summary>
        public CommonTypes.SaveObjectResult ProcessSaveObjectResult
        {
            get;
            set;
        }

        #endregion


        #region IProcessor Members


        public void AddInResult()
        {
            
        }

        #endregion

        /// <summary>
        /// Метод осуществляет обработку запроса на удаление
        /// </summary>
        /// <param name="request"> запрос </param>
        /// <param name="repository"> репозиторий </param>
        private void FindProcessor(RequestInfo request, IServerRepository repository)
        {
            log.Debug("Метод FindProcessor, вход");
            // Entity of the element the reader is on now. Its child relations decide which nested
            // elements switch the current child.
            IEntity rootEnt = repository.GetEntity(request.RequestXml.Name);

            // Built before any nested element is read. If this throws, no child is processed and
            // no parent delete runs.
            DataRequest superlad = ProcessParReq(request);

            XmlRestrictedReader xmlr = request.RequestXml as XmlRestrictedReader;
            // запоминаем текущий fixed depth
            int fixedDepth = xmlr.FixedDepth;
            // фиксируем
            xmlr.FixedDepth = request.RequestXml.Depth;
            IChild currChild = null;
            IWritingProcessor currProcessor = null;
            try
            {
                // Non-element nodes such as text, whitespace and end tags are skipped. Only
                // elements drive the processing.
                while (xmlr.Read())
                {
                    if (xmlr.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    // An element at the saved outer depth ends this object's nested content, so
                    // the prepared parent delete runs here. Setting superlad to null stops the
                    // call after the loop from running it a second time.
                    if (fixedDepth == xmlr.Depth)
                    {
                        //обработка запроса на удаление объекта
                        delParRequest.ExecuteParent(superlad, request);
                        superlad = null;
                    }
                    // An element named like one of the root entity's child relations only selects
                    // that relation and makes this processor handle the elements that follow. It
                    // is not processed itself.
                    IChild childByName = rootEnt.GetChild(xmlr.Name);
                    if (childByName != null)
                    {
                        // устанавливаем текущего ребенка и (текущий процессор)
                        currChild = childByName;
                        currProcessor = this;
                    }
                    else
                    {
                        // An object element can come before any relation element. In that case the
                        // relation comes from the action's own child link, looked up on the parent
                        // action's entity.
                        if (currChild == null)
                        {
                            // возможно на момент создания объекта ребенок еще не был задан определен 
                            if (Action.Child != null)
                            {
                                currChild = Action.ParentAction.Entity.GetChild(Action.Child.Name);
                            }
                            else
                            {
                                throw new ProcessingException("Некорректный запрос",log);
                            }
                        }

                        // Without a relation element, the object belongs to the relation handled
                        // by the parent processor, so that processor creates the child.
                        if (currProcessor == null)
                        {
                            // устанавливаем процессор для генерации действия, объект для которого обрабатывает родительский процессор
                            currProcessor = ParentProcessor as IWritingProcessor;
                        }

                        if (currProcessor != null)
                        {
                            // на момент создания объекта процессор еще не был определен и в качестве Entity ему указываем родителя, 
                            // тогда мы действие для данного объекта генерим непосредственно текущем процессором
                            // Проверяем есть ли ребенок дочерний для родителя
                            // Проверяем есть ли запрашиваемый ребенок в табличке дочерних связей для текущего эл-та
                            string procedureName = currProcessor.Action.Entity.Name;
                            if (procedureName == null)
                            {
                                throw new ProcessingException("Некорректный запрос", log);
                            }
                            IServerEntity parEn = repository.GetEntity(procedureName);
                            if (parEn == null)
                            {
                                throw new ProcessingException("Некорректный запрос", log);
                            }
                            if (currChild == null)
                            {
                                throw new ProcessingException("Некорректный запрос", log);
                            }

                            IServerEntity ent = repository.GetEntity(xmlr.Name);
                            if (ent == null)
                            {
                                throw new ProcessingException("Некорректный запрос", log);
                            }

                            IList<IEntity> childEntList = repository.GetChilds(currChild.Entity);

                            if (!childEntList.Contains(ent) && currChild.Entity.Name != xmlr.Name)
                            {
                                throw new ProcessingException("Некорректный запрос", log);
                            }
                        }
                        else
                        {
                            // With no processor available, only the existence of the element's
                            // entity is checked.
                            IEntity ent = repository.GetEntity(xmlr.Name);

                            if (ent == null)
                            {
                                throw new ProcessingException("Некорректный запрос", log);
                            }
                        }
                        // Fixing the depth at this element while its child processor reads keeps
                        // the nested pass tied to this element. The outer value is restored once
                        // the nested pass returns.
                        int oldDepth = xmlr.FixedDepth;
                        xmlr.FixedDepth = xmlr.Depth;

                        // для действия-ребенка создаем процессор и запускаем его на обработку
                        try
                        {
                            // Each child gets its own RequestInfo built on the same reader, so the
                            // nested pass advances the position that this loop continues from.
                            currProcessor.CreateChildProcessor(new RequestInfo(request, xmlr), currChild, repository);
                        }
                        catch (Exception ex)
                        {
                            throw new ProcessingException("Некорректный запрос", ex, log);
                        }

                        xmlr.FixedDepth = oldDepth;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in the loop, including the ProcessingExceptions thrown above, is
                // logged and wrapped once more as an invalid request.
                log.Error("Ошибка при чтении запроса", ex);
                log.Debug("FindProcessor, выход");
                throw new ProcessingException("Некорректный запрос!!!", ex, log);
            }

            // возвращаем старый фиксированный depth
            xmlr.FixedDepth = fixedDepth;

            // If no element at the outer depth was met, the parent delete runs here, after all
            // child elements have been handled. When ProcessParReq fails, it throws before any
            // child element is handled.
            if (superlad != null)
            {
                delParRequest.ExecuteParent(superlad, request);
            }

            log.Debug("Метод FindProcessor, выход");
        }

        #region IProcessor Members

        public System.Collections.Generic.IList<Action> AdditionalActions
        {
            get
            {
                // Created on first access, so callers always get a list, never null, and may add
                // to it directly.
                if (_additionalActions == null)
                {
                    _additionalActions = new System.Collections.Generic.List<Action>();
                }
                return _additionalActions;
            }
            private set
            {
                _additionalActions = value;
            }
        }

        #endregion
    }
}
