/*
 * Builds processors for server entities from an XML configuration. LoadConfiguration reads the
 * factory's action and, for each PROCESSOR element, creates a ProcessorEntry keyed by entity type
 * name. That entry loads the assembly, finds the class and instantiates the activator named by its
 * ProcessorActivator attribute at configuration time. CreateProcessor and AcceptObject later look
 * entities up by Name in that dictionary, so they only succeed for types registered by an earlier
 * LoadConfiguration call. The entry then either builds a fresh processor per request or hands out
 * one cached instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using log4net;

namespace TalbeVia.Server.Processing
{
    public class ProcessorFactory : IProcessorFactory
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Вложенные типы

        /// <summary>
        /// Holds what is needed to produce processors of one configured class: the resolved Type,
        /// the activator taken from its attribute and, in shared mode, the cached instance.
        /// </summary>
        protected class ProcessorEntry
        {
            private readonly string className;
            /// <summary>
            /// True gives a new processor on every Processor call; false gives one instance,
            /// created lazily and then reused.
            /// </summary>
            private readonly bool contextBounded;
            private IProcessor processorRef;
            private IProcessorActivator activator;
            private Type processorType;

            /// <summary>
            /// Конструктор класса
            /// </summary>
            /// <param name="assembly">Путь к сборке или название сборки</param>
            /// <param name="implementation">Полное имя класса</param>
            /// <param name="bounded">Создавать один объект</param>
            public ProcessorEntry(string assembly, string implementation, bool bounded)
            {
                string assemblyName;
                bool loadLocally = true;
                // A value without a colon is treated as an assembly name: directory and extension
                // are stripped and the name is loaded by identity, e.g. "bin\Foo.Processors.dll"
                // becomes "Foo.Processors". A value with a colon, such as a drive-qualified path,
                // is passed whole to Assembly.LoadFrom.
                if (assembly.IndexOf(':') < 0)
                {
                    assemblyName = Path.GetFileNameWithoutExtension(assembly);
                }
                else
                {
                    assemblyName = assembly;
                    loadLocally = false;
                }
                className = implementation;
                contextBounded = bounded;
                processorRef = null;
                // Loading happens in the constructor, so a missing assembly, class or attribute
                // throws here and no entry is created.
                LoadAssembly(assemblyName, loadLocally);
            }

            /// <summary>
            /// Возвращает ссылку на объект, который может быть создан заново или кэширован
            /// </summary>
            /// <param name="parentProcessor">Процессор, который будет передан в качестве
            /// параметра конструктора перед вызовом Initialize</param>
            public IProcessor Processor(IProcessor parentProcessor)
            {
                if (contextBounded)
                {
                    return CreateProcessorRef(parentProcessor);
                }
                // The lock makes concurrent first calls create only one instance. If creation
                // fails, CreateProcessorRef returns null, processorRef stays null and the next
                // call tries again.
                lock (this) // сериализуем обращения, если требуется единственный экземпляр
                {
                    if (processorRef == null)
                    {
                        processorRef = CreateProcessorRef(parentProcessor);
                    }
                    return processorRef;
                }
            }

            /// <summary>
            /// Asks the activator to build an instance of processorType for the given parent. Any
            /// exception is logged and turned into a null result, so callers of Processor and
            /// CreateProcessor must handle null.
            /// </summary>
            protected virtual IProcessor CreateProcessorRef(IProcessor parentProcessor)
            {
                log.Debug("Метод CreateProcessorRef(), вход");
                IProcessor processor = null;
                try
                {
                    processor = activator.CreateProcessorInstance(processorType, parentProcessor);
                }
                catch (Exception reason)
                {
                    log.Error("Не удалось создать объект-процессор '" + className + "'. Ошибка:", reason);
                    log.Debug("Метод CreateProcessorRef(), выход");
                    return null;
                }
                log.Debug("Метод CreateProcessorRef(), выход");
                return processor;
            }

            private void LoadAssembly(string assemblyName, bool loadLocally)
            {
                Assembly assembly;
                try
                {
                    if (loadLocally)
                    {
                        assembly = Assembly.Load(assemblyName);
                    }
                    else
                    {
                        assembly = Assembly.LoadFrom(assemblyName);
                    }
                }
                catch (Exception reason)
                {
                    log.Error("Не удалось загрузить сборку '" + assemblyName + "' . Ошибка:", reason);
                    throw;
                }

                // className must be the full type name. Passing false suppresses the exception, so
                // a missing type can be reported through LoggedException instead.
                processorType = assembly.GetType(className, false);
                if (processorType == null)
                {
                    throw new LoggedException(string.Format("Не удалось найти тип {0} в {1}", className, assemblyName),
                                              log);
                }

                // inherit is true, so an attribute on a base class also counts; when several are
                // present, only the first element returned is used.
                var attr =
                    (ProcessorActivatorAttribute[])
                    processorType.GetCustomAttributes(typeof (ProcessorActivatorAttribute), true);

                if (attr.Length == 0)
                {
                    throw new LoggedException(string.Format("Не задан ProcessorActivator аттрибут для {0}", className),
                                              log);
                }

                // The true argument lets CreateInstance use a non-public parameterless
                // constructor. The attribute's own check already guarantees the type implements
                // IProcessorActivator, so the cast matches.
                activator = (IProcessorActivator) Activator.CreateInstance(attr[0].ActivatorType, true);
            }
        }

        #endregion

        #region Данные

        private string actionType;
        /// <summary>
        /// Keyed by entity type name, taken from the objectType attribute. Filled only by
        /// LoadConfiguration; when a type is listed twice, the first entry wins.
        /// </summary>
        private Dictionary<String, ProcessorEntry> _processors;

        #endregion

        #region Конструкторы

        public ProcessorFactory()
        {
            log.Debug("Конструктор, вход");
            // ActionType stays empty until LoadConfiguration finds an action attribute.
            actionType = "";
            _processors = new Dictionary<string, ProcessorEntry>();
            log.Debug("Конструктор, выход");
        }

        #endregion

        #region IProcessorFactory

        public virtual string ActionType
        {
          get
          {
            log.Debug("Свойство ActionType, get");
            return actionType;
          }
        }

        public virtual IProcessor CreateProcessor(IServerEntity entity, IProcessor parentProcessor)
        {
            log.Debug("Метод CreateProcessor, вход");
            if (entity == null)
            {
                log.Error("Метод CreateProcessor: входной параметр 'entity' не определен.");
                log.Debug("Метод CreateProcessor, выход");
                return null;
            }

            log.DebugFormat("Метод CreateProcessor: тип объекта [{0}]", entity.Name);
            ProcessorEntry processorEntry;
            // On a miss, TryGetValue leaves processorEntry null, which the check below reports. A
            // found entry may still yield null if the processor could not be created.
            _processors.TryGetValue(entity.Name, out processorEntry);
            if (processorEntry == null)
            {
                log.Error("Информация о процессоре для объектов типа '" + entity.Name + "' не найдена");
                log.Debug("Метод CreateProcessor, выход");
                return null;
            }
            log.Debug("Метод CreateProcessor(), выход");
            return processorEntry.Processor(parentProcessor);
        }

        public virtual bool AcceptObject(IServerEntity entity)
        {
            log.Debug("Метод AcceptObject, вход");
            if (entity == null)
            {
                log.Error("Метод AcceptObject: входной параметр 'entity' не определен.");
                log.Debug("Метод AcceptObject, выход");
                return false;
            }
            log.DebugFormat("Метод AcceptObject: тип объекта [{0}]", entity.Name);
            log.Debug("Метод AcceptObject, выход");
            // This only checks registration and does not try to create a processor, so true here
            // does not guarantee that CreateProcessor returns non-null.
            return _processors.ContainsKey(entity.Name);
        }

        /// <summary>
        /// Expects a node with an action attribute whose first child is PROCESSORS, holding
        /// PROCESSOR elements with objectType, assembly, class and optional contextBounded
        /// attributes. A missing action or list stops the load after logging; bad items are skipped
        /// with a warning.
        /// </summary>
        public virtual void LoadConfiguration(XmlNode xmlConfiguration)
        {
            log.Debug("Метод LoadConfiguration, вход");
            XmlAttribute attr = xmlConfiguration.Attributes["action"];
            if (attr == null)
            {
                log.Error("Не удалось прочитать действие для фабрики!");
                log.Debug("Метод LoadConfiguration(XmlNode), выход");
                return;
            }
            actionType = attr.Value;
            // FirstChild is taken as is, so a comment node (or preserved whitespace) before
            // PROCESSORS makes the list look absent.
            XmlNode node = xmlConfiguration.FirstChild;
            if (node == null || node.Name != "PROCESSORS")
            {
                log.Error("Не удалось найти список процессоров!");
                log.Debug("Метод LoadConfiguration(XmlNode), выход");
                return;
            }
            foreach (XmlNode procNode in node.ChildNodes)
            {
                if (procNode != null && procNode.Name == "PROCESSOR")
                {
                    XmlAttribute objTypeAttr = procNode.Attributes["objectType"];
                    if (objTypeAttr == null)
                    {
                        log.Warn("Обнаруженна запись о процессоре, без указания типа объекта!");
                        continue;
                    }
                    // Duplicates are detected before LoadProcessor, so the later element's
                    // assembly is never loaded and the first registration stays.
                    if (_processors.ContainsKey(objTypeAttr.Value))
                    {
                        log.Warn("Процессор для типа объектов '" + objTypeAttr.Value + "' уже был добавлен!");
                        continue;
                    }
                    log.DebugFormat("Тип объектов: [{0}]", objTypeAttr.Value);
                    // LoadProcessor returns null only when the assembly or class attribute is
                    // missing. Load failures inside ProcessorEntry throw out of this loop, and
                    // entries already added stay registered.
                    ProcessorEntry proc = LoadProcessor(procNode);
                    if (proc == null)
                    {
                        log.Warn("Не удалось создать процессор для типа объектов '" + objTypeAttr.Value + "'!");
                        continue;
                    }
                    _processors.Add(objTypeAttr.Value, proc);
                    log.Info("Добавлена запись о процессоре объектов '" + objTypeAttr.Value + "'. Действие '" +
                             ActionType + "'.");
                    continue;
                }
                // Any child that is not a PROCESSOR element, including comments and text, ends up
                // here.
                log.WarnFormat("Обнаружен некорректный элемент списка процессоров! NodeType {0}",
                               procNode != null ? procNode.NodeType.ToString() : "(null)");
            }
            log.Debug("Метод LoadConfiguration(XmlNode), выход");
        }

        #endregion

        #region Внутренние функции

        protected virtual ProcessorEntry LoadProcessor(XmlNode xmlProcessor)
        {
            log.Debug("Метод LoadProcessor(XmlNode), вход");
            XmlAttribute assemblyAttr = xmlProcessor.Attributes["assembly"];
            XmlAttribute implNameAttr = xmlProcessor.Attributes["class"];
            if (assemblyAttr == null || implNameAttr == null)
            {
                log.Warn("Не указана сборка или класс с реализацией процессора!");
                log.Debug("Метод LoadProcessor(XmlNode), выход");
                return null;
            }
            XmlAttribute contextBoundAttr = xmlProcessor.Attributes["contextBounded"];
            // Only the exact, case-sensitive value "false" selects the shared instance. An absent
            // attribute, "False" or any other value gives a new processor per call.
            bool contextBound = (contextBoundAttr == null) || (contextBoundAttr.Value != "false");
            log.DebugFormat("Сборка: [{0}], Класс: [{1}] Привязка: [{2}]",
                                assemblyAttr.Value, implNameAttr.Value, contextBound);
            log.Debug("Метод LoadProcessor(XmlNode), выход");
            return new ProcessorEntry(assemblyAttr.Value, implNameAttr.Value, contextBound);
        }

        #endregion
    }
}
