/*
 * Loads the processor factories once, in the constructor, from an XML file under the application's
 * base directory, and keeps them in file order. Execute queues Process on the thread pool and
 * returns at once. Process opens one transaction and hands each child element of the request root
 * to a processor: ProcessAction builds the action from the element, and CreateProcessor gives it
 * to the first factory that takes it. A cancellation is checked before each action. The receiver
 * hears Completed after the transaction completes, or Canceled after a cancel or any exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server
{
    /// <summary>
    /// Runs XML requests: each action element of the REQUEST (READ, UPDATE, DELETE...) goes to the
    /// processor that the factories of the FACTORIES file (appSetting FactoriesList) name for the
    /// action and object type. A request runs in the thread pool, in one transaction, and tells its
    /// receiver when it is completed or cancelled.
    /// </summary>
    internal sealed class ProcessorManager : IProcessorManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IObjectContainer _container;
        private readonly IRightChecker _rightChecker;
        private readonly List<IProcessorFactory> _factories = new List<IProcessorFactory>();
        /// <summary>
        /// Holds the IDs of requests asked to stop; it is locked on itself because Cancel and
        /// Process run on different threads. An ID stays here until a Process for it consumes it.
        /// </summary>
        private readonly HashSet<long> _cancelled = new HashSet<long>();

        public ProcessorManager(IObjectContainer container, IRightChecker rightChecker)
        {
            _container = container;
            _rightChecker = rightChecker;
            // If the setting is missing, LoadFactories logs and returns with no factories. Every
            // CreateProcessor then returns null.
            LoadFactories(AppSettingsHelper.GetAppSettingsString(Constants.Configuration.FactoriesList, null));
        }

        private void LoadFactories(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                log.Error("Не задан список фабрик процессоров (FactoriesList)");
                return;
            }
            // A relative name resolves against the base directory; Path.Combine returns a rooted
            // name unchanged.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            var document = new XmlDocument();
            try
            {
                document.Load(path);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Список фабрик процессоров {0} не прочитан", path), ex);
                return;
            }
            // Empty assembly or class attributes fall back to the defaults. The assembly name
            // loses its extension, so "X.dll" loads "X". Failures here are not caught, unlike a
            // failure to read the file.
            foreach (XmlElement node in document.GetElementsByTagName(FactoriesXmlConstants.Factory))
            {
                var assembly = node.GetAttribute(FactoriesXmlConstants.FactoryAssembly);
                var className = node.GetAttribute(FactoriesXmlConstants.FactoryClass);
                var factory = (IProcessorFactory)Assembly.Load(Path.GetFileNameWithoutExtension(
                        string.IsNullOrEmpty(assembly) ? FactoriesXmlConstants.DefaultAssembly : assembly))
                    .CreateInstance(string.IsNullOrEmpty(className) ? FactoriesXmlConstants.DefaultClass : className, false);
                factory.LoadConfiguration(node);
                // List order is file order, and CreateProcessor takes the first match.
                _factories.Add(factory);
                log.InfoFormat("Фабрика процессоров для действия {0} загружена", factory.ActionType);
            }
        }

        public IRightChecker RightChecker
        {
            get { return _rightChecker; }
        }

        public IProcessor CreateProcessor(ActionInfo action, RequestInfo request, ITransactionEntry transaction, IProcessor parentProcessor)
        {
            // Both the action name and the factory's acceptance of the entity must match. For
            // example, two READ factories are tried in file order until one accepts the entity.
            var factory = _factories.FirstOrDefault(f => f.ActionType == action.MainActionName && f.AcceptObject(action.Entity));
            if (factory == null)
            {
                log.ErrorFormat("Нет фабрики процессоров для действия {0} над {1}", action.MainActionName, action.Entity.Name);
                return null;
            }
            var processor = factory.CreateProcessor(action.Entity, parentProcessor);
            // A null processor from the factory is returned as it is, without setup.
            if (processor != null)
            {
                processor.Action = action;
                processor.Transaction = transaction;
                processor.Container = _container;
            }
            return processor;
        }

        public void Cancel(long ID)
        {
            lock (_cancelled)
                _cancelled.Add(ID);
        }

        private bool IsCancelled(long ID)
        {
            // Remove both tests the flag and clears it, so each Cancel stops at most one check.
            lock (_cancelled)
                return _cancelled.Remove(ID);
        }

        public void Execute(RequestInfo request)
        {
            // Nothing is returned or awaited. The result reaches the caller only through
            // request.DataReceiver, and Process catches its own exceptions.
            Task.Factory.StartNew(() => Process(request));
        }

        private void Process(RequestInfo request)
        {
            try
            {
                using (var transaction = _container.DataManager.CreateTransaction())
                {
                    var reader = request.RequestXml;
                    // MoveToContent places the reader on the REQUEST root at depth 0. Read then
                    // descends, and only depth-1 elements are actions.
                    reader.MoveToContent();
                    // The actions are the child elements of the REQUEST root.
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element || reader.Depth != 1)
                            continue;
                        // Cancellation is seen only between actions; an action already running
                        // finishes first.
                        if (IsCancelled(request.ID))
                        {
                            transaction.Rollback();
                            request.DataReceiver.Canceled(request.ID);
                            return;
                        }
                        ProcessAction(request, reader, transaction);
                    }
                    // This is reached only when every action succeeded. If an action throws, the
                    // transaction is disposed without completing.
                    transaction.Complete();
                }
                // Completed is sent after the using block, so after the transaction is disposed.
                request.DataReceiver.Completed(request.ID);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Запрос {0} не выполнен", request.ID), ex);
                // Any failure is reported as Canceled, the same as a requested cancel.
                request.DataReceiver.Canceled(request.ID);
            }
        }

        private void ProcessAction(RequestInfo request, XmlReader reader, ITransactionEntry transaction)
        {
            var actionName = reader.Name;
            var objectType = reader.GetAttribute("objectType");
            var objectID = reader.GetAttribute("objectID");
            IServerEntity entity = _container.DataManager.RepositoryManager.CurrentRepository.GetEntity(objectType);
            // Without an objectID attribute the action's key is null; otherwise the attribute is
            // parsed as a compound key.
            var action = new ActionInfo(actionName, entity, objectID == null ? null : CompoundKey.Parse(objectID));

            // The subtree reader limits the processor to this action element. Closing it moves the
            // outer reader to the element's end, so the loop continues with the next sibling.
            var actionReader = reader.ReadSubtree();
            actionReader.Read();
            var actionRequest = new RequestInfo(request, actionReader);
            var processor = CreateProcessor(action, actionRequest, transaction, null);
            if (processor == null)
                throw new InvalidOperationException(string.Format("Не удалось создать процессор для действия {0} над {1}", actionName, objectType));
            processor.ProcessRequest(actionRequest);
            actionReader.Close();
        }
    }
}
