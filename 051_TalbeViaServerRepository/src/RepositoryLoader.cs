/*
 * Builds an in-memory server repository from XML metadata files. Each call to LoadXML, LoadModule
 * or AddModule parses one REPOSITORY document into a RepositoryModule. Its OBJECTS content becomes
 * entities with fields, references, joins, children, constraints, methods and overlays, and its
 * GROUPS content goes into the shared global group tree. Entity UPDATE nodes met during this first
 * pass are queued in _postponedNodes and applied only in Complete, after the modules added so far
 * are loaded, so an update can target an entity declared in any of them. Complete hands the
 * accumulated RepositoryClass to the caller, drops the loader's reference to it and runs
 * UpdateData, so every module must be added before that call. Static helpers locate and read the
 * XML files, optionally passing the raw text through a client filter first.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants.System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using Constraint = TalbeVia.Repository.Constraint;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;
using log4net;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// Класс, отвечающий за загрузку XML-файла репозитария
    /// </summary>
    public sealed class RepositoryLoader
    {
        /// <summary>
        /// One logger shared by static and instance methods alike; it is also passed into the
        /// XmlUtils helpers and into the exception constructors, which take it as an argument.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Repository under construction: created in the constructor, filled by AddModule and set
        /// to null by CompleteInternal once it is handed over, so after Complete the loader no
        /// longer refers to it.
        /// </summary>
        private RepositoryClass repository;
        /// <summary>
        /// UPDATE entity nodes deferred during the first pass, kept in arrival order;
        /// ProcessPostponedNodes replays them in that order and then clears the list.
        /// </summary>
        private readonly List<PostponedNode> _postponedNodes = new List<PostponedNode>();

        /// <summary>
        /// A deferred XML node paired with the kind of processing it needs and the module it was
        /// read from, so the second pass can replay it with the same module context it would have
        /// had in the first pass.
        /// </summary>
        private class PostponedNode
        {
            /// <summary>
            /// Kind of deferred work; Entity is the only member, and ProcessPostponedNodes throws
            /// for any other value.
            /// </summary>
            public enum NodeType
            {
                Entity,
            }

            private readonly NodeType _type;
            private readonly XmlNode _node;
            private readonly RepositoryModule _module;

            public PostponedNode(NodeType type, XmlNode node, RepositoryModule module)
            {
                _type = type;
                _node = node;
                _module = module;
            }

            public NodeType Type
            {
                get
                {
                    return _type;
                }
            }

            public XmlNode Node
            {
                get
                {
                    return _node;
                }
            }

            public RepositoryModule Module
            {
                get
                {
                    return _module;
                }
            }
        }

        /// <summary>
        /// Each loader starts with its own empty RepositoryClass, so one loader instance builds
        /// exactly one repository.
        /// </summary>
        public RepositoryLoader()
        {
            repository = new RepositoryClass();
        }

        /// <summary>
        /// Reads the XML chosen by the name prefix in ReadModule and passes its root to AddModule;
        /// exceptions from reading, filtering or parsing propagate to the caller unchanged.
        /// </summary>
        public void LoadXML(string moduleName, string modulePath, bool filterXml)
        {
            log.Debug("Метод LoadXML(), вход");
            XmlNode module = ReadModule(moduleName, modulePath, filterXml);
            AddModule(moduleName, module);
            log.Debug("Метод LoadXML(), выход");
        }

        /// <summary>
        /// Unlike LoadXML, modulePath here is the file itself rather than a directory; moduleName
        /// is used only as the title in log lines and error messages of the reader, then as the
        /// module name in AddModule.
        /// </summary>
        public void LoadModule(string moduleName, string modulePath, bool filterXml)
        {
            log.Debug("LoadModule");
            XmlNode module;
            if (filterXml)
            {
                module = LoadXmlFiltered(modulePath, moduleName);
            }
            else
            {
                module = XmlUtils.LoadXml(modulePath, moduleName, log);
            }
            AddModule(moduleName, module);
            log.Debug("LoadModule, return");
        }

        /// <summary>
        /// Parses one REPOSITORY root into a new module. Every direct child must be OBJECTS or
        /// GROUPS; any other name throws RepositoryLoadingException. Both kinds read the root's
        /// version attribute: OBJECTS stores it on the module, GROUPS on the repository. Groups are
        /// merged into repository.GlobalGroup, not into the module. The module is returned even
        /// when it is not registered in the repository.
        /// </summary>
        public RepositoryModule AddModule(string moduleName, XmlNode moduleXml)
        {
            RepositoryModule module = CreateModule(moduleName);
            // The root element must be named REPOSITORY before any of its children are examined.
            XmlUtils.CheckNode(log, moduleXml, "REPOSITORY");
            // The module is linked to the repository only while its children are parsed; the link
            // is dropped again right after the loop.
            module.Repository = repository;
            foreach (XmlNode rootNode in moduleXml.ChildNodes)
            {
                switch (rootNode.Name)
                {
                    // Entity definitions: OBJECT nodes are added to this module now, UPDATE nodes
                    // are queued for the second pass.
                    case "OBJECTS":
                        LoadXmlEntities(rootNode, module);
                        // The version comes from the root element, not from the OBJECTS node, so
                        // several OBJECTS nodes under one root all store the same value.
                        Guid entitiesGuid = GetModuleVersion(moduleXml);
                        module.VersionID = entitiesGuid;                      
                        // continue skips the throw below, which is reached by any child whose name
                        // matches no case, including text or comment nodes that are still present.
                        continue;
                    case "GROUPS":
                        // Groups from every file go into the single repository-wide global group,
                        // so group definitions from several documents accumulate in one tree.
                        LoadXmlGroups(rootNode, repository.GlobalGroup);
                        var groupsGuid = GetModuleVersion(moduleXml);
                        // Group version is kept on the repository, not on the module, since groups
                        // are repository-wide.
                        repository.GroupsVersionID = groupsGuid;
                        continue;
                }
                throw new RepositoryLoadingException("Неожиданный узел '" + rootNode.Name + "'в репозитории - ожидались сущности и группы", log);
            }
            module.Repository = null;
            // Конец анализа XML-файла;

            if (!moduleName.StartsWith("Groups"))
            {
                // Добавление модуля в коллекцию;
                GenerationRepositoryEnum generationRepositoryEnum;
                // Modules whose name starts with Groups are not registered. For others the
                // GenerationRepository attribute picks the generation: missing gives
                // newgeneration; "both" or "oldgeneration" are matched case-insensitively by
                // upper-casing both sides, so "Both" or "OLDGENERATION" work; any other text, such
                // as "old", also falls back to newgeneration.
                var attGenerationRepository = moduleXml.Attributes["GenerationRepository"];
                if (attGenerationRepository == null)
                {
                    generationRepositoryEnum = GenerationRepositoryEnum.newgeneration;
                }
                else if (attGenerationRepository.InnerText.ToUpper() == GenerationRepositoryEnum.both.ToString().ToUpper())
                {
                    generationRepositoryEnum = GenerationRepositoryEnum.both;
                }
                else if (attGenerationRepository.InnerText.ToUpper() ==
                         GenerationRepositoryEnum.oldgeneration.ToString().ToUpper())
                {
                    generationRepositoryEnum = GenerationRepositoryEnum.oldgeneration;
                }
                else
                {
                    generationRepositoryEnum = GenerationRepositoryEnum.newgeneration;
                }
                // Registers the module with its generation; only modules that reach this line
                // become part of the repository's module set.
                repository.AddModule(module, generationRepositoryEnum);

            }
            // Возврат загруженного модуля;
            return module;
        }

        /// <summary>
        /// Reads the version attribute of the REPOSITORY root and converts it through
        /// GuidHelper.GetGuid; the same root-level value serves both entity and group versions.
        /// </summary>
        private static Guid GetModuleVersion(XmlNode repositoryRoot)
        {
            return TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(XmlUtils.GetAttribute(repositoryRoot, "version", log));
        }

        /// <summary>
        /// Finishing step of loading; returns the built repository as IServerRepository and leaves
        /// the loader without one.
        /// </summary>
        public IServerRepository Complete(bool forServer)
        {
            return CompleteInternal(forServer);
        }

        /// <summary>
        /// Order matters: postponed UPDATE nodes are applied first, then the field is cleared, then
        /// UpdateData runs on the returned object. On a second call the postponed list is already
        /// empty, repository is null, UpdateData is skipped and null is returned.
        /// </summary>
        internal RepositoryClass CompleteInternal(bool forServer)
        {
            ProcessPostponedNodes();
            RepositoryClass result = repository;
            repository = null;
            // Update metadata
            if(result != null)
                result.UpdateData(forServer);
            return result;
        }

        /// <summary>
        /// Replays each queued node with firstPass false, so UPDATE elements are now applied to
        /// existing entities instead of being queued again; the list is cleared only after the
        /// whole loop finishes.
        /// </summary>
        private void ProcessPostponedNodes()
        {
            foreach (var postponedNode in _postponedNodes)
            {
                var type = postponedNode.Type;
                switch (type)
                {
                    case PostponedNode.NodeType.Entity:
                        LoadXmlEntity(postponedNode.Node, postponedNode.Module, false);
                        break;
                    default:
                        // Reached only by a NodeType value without a case; the enum currently has
                        // just Entity.
                        throw new LoggedArgumentOutOfRangeException(log, "Unexpected type {0}", postponedNode.Type);
                }
            }
            _postponedNodes.Clear();
        }

        /// <summary>
        /// Получение списка XML-файлов, из которых загружались описания модулей;
        /// </summary>
        /// <param name="path">путь к исходным XML-файлам</param>
        /// <returns>коллекция загруженных XML-файлов</returns>
        public static IDictionary<string, XmlDocument> LoadXmlModules(string path)
        {
            // Collects the groups file and every module file in path into a map sorted by key,
            // groups under the key "Groups" and modules under their bare names. Documents are
            // loaded but not parsed into the repository here.
            log.InfoFormat("LoadXmlModules: {0}", path);
            // Using a local map with module-file pairs to be able to sort modules as needed;
            var moduleFilesMap = new SortedList<string, XmlDocument>();

            // Base file suffix from application settings, defaulting to NewRepository.xml, so the
            // groups file becomes GroupsNewRepository.xml and module files match
            // ModuleXNewRepository.xml.
            string localPath = AppSettingsHelper.GetAppSettingsString("NewRepository", "NewRepository.xml");

            // 1. Загружаем репозитарий для Групп модулей; Файл "GroupsNewRepository.xml";
            string groupsFile = "Groups" + localPath;
            log.InfoFormat("groups file name: {0}", groupsFile);
            var currentFile = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // during Load.
            currentFile.XmlResolver = null;
            // All module documents reuse this name table, so identical element and attribute names
            // are stored once across the documents.
            XmlNameTable nameTable = currentFile.NameTable;
            // The groups file is mandatory: XmlDocument.Load throws if it is missing or malformed,
            // before any module file is read.
            currentFile.Load(Path.Combine(path, groupsFile));
            moduleFilesMap.Add("Groups", currentFile);

            // перебираем докуменкты, соответствующие модулям
            string sourceFileOne = "Module*" + localPath;
            // Directory.GetFiles gives no ordering guarantee; the SortedList puts modules in key
            // order whatever order the files arrive in.
            foreach (string fileOne in Directory.GetFiles(path, sourceFileOne))
            {
                string fileName = Path.GetFileName(fileOne);
                // Strips the "Module" prefix and the suffix: "ModuleSalesNewRepository.xml" is 28
                // characters and the suffix 17, so Substring(6, 28 - 17 - 6 = 5) gives "Sales". A
                // file whose middle part is "Groups" would clash with the groups key, and
                // SortedList.Add throws ArgumentException on a duplicate key.
                string moduleName = fileName.Substring("Module".Length, fileName.Length - localPath.Length - "Module".Length);
                log.InfoFormat("module name: {0}, file name: {1}", moduleName, fileName);
                currentFile = new XmlDocument(nameTable);
                currentFile.XmlResolver = null;
                currentFile.Load(fileOne);
                moduleFilesMap.Add(moduleName, currentFile);
            }
            log.Debug("LoadXmlModules, return");
            return moduleFilesMap;
        } 

        /// <summary>
        /// Загрузка xml-нод, соответствующей требуемому модулю
        /// </summary>
        private static XmlNode ReadModule(string moduleName, string modulePath, bool filterXml)
        {
            string moduleTagName;

            // The name prefix selects the source. "Module..." reads modulePath plus name plus the
            // NewRepository setting, for example ModuleSales with NewRepository.xml gives
            // ModuleSalesNewRepository.xml, filtered when requested. "Groups..." reads Groups plus
            // that setting. Any other name reads the old-generation file named by the Repository
            // setting.
            if (moduleName.StartsWith("Module"))   // modules
            {
                string fileName = Path.Combine(modulePath, moduleName + ConfigurationManager.AppSettings["NewRepository"]);

                if (filterXml)
                    return LoadXmlFiltered(fileName, "модули");

                return XmlUtils.LoadXml(fileName, "модули", log);
            }

            // The groups file is read with XmlUtils.LoadXml in both cases; filterXml does not
            // apply to it.
            if (moduleName.StartsWith("Groups"))  // groups
                return XmlUtils.LoadXml(Path.Combine(modulePath, "Groups" + ConfigurationManager.AppSettings["NewRepository"]),
                    "группы", log); 

            // old generation repository

            string newFile = Path.Combine(modulePath, ConfigurationManager.AppSettings["Repository"]);
            // Old-generation repository: one file from the Repository setting, independent of
            // moduleName except for the prefix test above.
            if (filterXml)
                return LoadXmlFiltered(newFile, "старый репозиторий");

            return XmlUtils.LoadXml(newFile, "старый репозиторий", log);
        }

        /// <summary>
        /// Чтение XML из файла, если его использование было запрошено
        /// </summary>
        /// <param name="file">Имя XML-файла для загрузки</param>
        /// <param name="title">Заголовок для сообщений об ошибках</param>
        /// <returns>Прочитанный XML</returns>
        private static XmlNode LoadXmlFiltered(string file, string title)
        {
            // Reads the file as text, runs the client filter over it and only then parses it. A
            // relative path is resolved against the application base, any failure is rethrown as
            // XmlLoadingException, comments are stripped and the root element is returned.
            log.Debug("Метод LoadXml(), вход file='" + file + "' title='" + title + "'");
            // A null or empty file name throws before any disk access, with the title in the
            // message.
            if (string.IsNullOrEmpty(file))
                throw new XmlLoadingException("Не указан XML-файл " + title + "!", log);

            // A path without a colon is taken as relative and prefixed by plain string
            // concatenation, so "repo\x.xml" becomes ApplicationBase + "repo\x.xml"; a path with a
            // drive letter such as C:\ is used as given.
            if (file.IndexOf(':') < 0)
            {
                log.Debug("Путь к файлу приложения: '" + AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "'");
                file = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + file;
            }
            log.Debug("Имя файла  " + title + ": '" + file + "'");
            XmlDocument doc = new XmlDocument();
            // External resources are not resolved when the filtered text is parsed.
            doc.XmlResolver = null;

            try
            {
                //Репозитарий считывается не с помощью XmlDocument.Load(), а через StreamReader, после чего фильтруется RepositoryFilter'ом,
                //и только затем подаётся на вход метода XmlDocument.LoadXml()
                //Это позволяет вырезать теги и атрибуты, которые не нужны для клиента
                string xml;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(file))
                {
                    // The whole file is read into memory because the filter works on the complete
                    // text, not on a stream.
                    xml = sr.ReadToEnd();
                    sr.Close();
                }

                // Filtering works on raw text, so it must run before LoadXml; after parsing, the
                // elements it removed are simply absent from the document.
                xml = ClientRepositoryFilter.FilterClientXml(xml);

                doc.LoadXml(xml);
            }
            catch (Exception ex)
            {
                throw new XmlLoadingException("Не удалось прочитать XML-файл  " + title + "!", ex, log);
            }

            // Comment nodes are removed after parsing; without this their "#comment" name would
            // reach the switch statements that throw on unexpected child names.
            XmlUtils.RemoveComments(doc);
            log.Debug("Метод LoadXml(), выход");
            // The document element is what AddModule then checks to be REPOSITORY.
            return doc.DocumentElement;
        }

        /// <summary>
        /// Создание нового модуля в зависимости от его назначения
        /// </summary>
        /// <param name="moduleName">имя модуля по умолчанию</param>
        private static RepositoryModule CreateModule(string moduleName)
        {
            // For example "ModuleSales" becomes a module named "Sales".
            if (moduleName.StartsWith("Module"))
            {
                return new RepositoryModule(moduleName.Remove(0, "Module".Length));
            }
            if (moduleName.StartsWith("Groups"))
            {
                // Any name starting with Groups yields a module named MAIN; AddModule does not
                // register such a module in the repository.
                return new RepositoryModule("MAIN");
            }
            // Names with neither prefix, such as the old-generation repository, keep the given
            // name unchanged.
            return new RepositoryModule(moduleName);
        }

        /// <summary>
        /// Получение иерархии групп
        /// </summary>
        /// <param name="parent">XML-элемент, соответствующий данной группе</param>
        /// <param name="groups">текущая коллекция групп</param>
        private void LoadXmlGroups(XmlNode parent, Groups groups)
        {
            // Every child is handed to LoadXmlGroup, which requires it to be GROUP;
            // UpdateStructure runs once, after all groups of this node have been added.
            log.Debug("Метод LoadXmlGroups(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlGroup(node, groups);
            }
            groups.UpdateStructure();
            log.Debug("Метод LoadXmlGroups(), выход");
        }

        /// <summary>
        /// Adds one named group; the name attribute is required and is passed to Groups.AddGroup
        /// before any children are read.
        /// </summary>
        private void LoadXmlGroup(XmlNode parent, Groups groups)
        {
            log.Debug("Метод LoadXmlGroup(), вход");
            XmlUtils.CheckNode(log, parent, "GROUP");
            // Добавление требуемой группы;
            Group group = groups.AddGroup(XmlUtils.GetRequiredAttribute(parent, "name", log));

            // Only INCLUDES and DEFAULTMEMBERTYPES are accepted under a group; any other child
            // name throws.
            foreach (XmlNode subParent in parent.ChildNodes)
            {
                switch (subParent.Name)
                {
                    case "INCLUDES":
                        // Загрузка вложенных подчиненных групп;
                        LoadXmlIncludes(subParent, group);
                        continue;
                    case "DEFAULTMEMBERTYPES":
                        // Загрузка узлов DEFAULTATTRIBUTE и DEFAULTCHILD для группы
                        LoadXmlDefaultMembertypes(subParent, group);
                        continue;
                }
                throw new RepositoryLoadingException("Неожиданный узел '" + subParent.Name + "'под узлом группы в репозитории", log);
            }
            log.Debug("Метод LoadXmlGroup(), выход");
        }

        /// <summary>
        /// Every child must be INCLUDE; its required subgroup attribute is added to the group by
        /// name, in document order.
        /// </summary>
        private void LoadXmlIncludes(XmlNode parent, Group group)
        {
            log.Debug("Метод LoadXmlIncludes(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
				XmlUtils.CheckNode(log, node, "INCLUDE");
                log.Debug("Добавляется подгруппа");
                group.AddSubGroup(XmlUtils.GetRequiredAttribute(node, "subgroup", log));
            }
            log.Debug("Метод LoadXmlIncludes(), выход");
        }

        /// <summary>
        /// Загрузка XML-элементов DEFAULTATTRIBUTE и DEFAULTCHILD, подчиненных группе
        /// </summary>
        /// <param name="parent">родительский элемент</param>
        /// <param name="group">группа для присоединения дочерних типов к группе</param>
        private void LoadXmlDefaultMembertypes(XmlNode parent, Group group)
        {
            // Every child must be DEFAULTMEMBERTYPE; its required name is passed together with the
            // repository being built.
            log.Debug("Метод LoadXmlDefaultMembertypes(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
				XmlUtils.CheckNode(log, node, "DEFAULTMEMBERTYPE");
                log.Debug("Добавляется DefaultMemberType");
                group.AddDefaultMemberType(XmlUtils.GetRequiredAttribute(node, "name", log), repository);
            }
            log.Debug("Метод LoadXmlDefaultMembertypes(), выход");
        }

        /// <summary>
        /// Загрузка сущностей для модуля
        /// </summary>
        /// <param name="parent">родительский XML-элемент</param>
        /// <param name="module">модуль, в который будет сделана загрузка</param>
        private void LoadXmlEntities(XmlNode parent, RepositoryModule module)
        {
            // firstPass true: OBJECT nodes become entities now, while UPDATE nodes are only queued
            // for Complete.
            log.Debug("Метод LoadXmlEntities(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlEntity(node, module, true);
            }
            log.Debug("Метод LoadXmlEntities(), выход");
        }

        /// <summary>
        /// Загрузка сущностей
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="module"></param>
        /// <param name="firstPass">если <code>true</code> то UPDATE не должны встречаться</param>
        private void LoadXmlEntity(XmlNode parent, RepositoryModule module, bool firstPass)
        {
            // Handles both OBJECT and UPDATE. OBJECT creates a new entity in module. UPDATE
            // returns immediately in the first pass after queuing itself; in the second pass it
            // finds an existing entity by name across the repository's modules. In both cases the
            // child nodes are then loaded into that entity, so an UPDATE adds members to an entity
            // defined elsewhere.
            log.Debug("Метод LoadXmlEntity(), вход");
            XmlUtils.CheckNode(log, parent, "OBJECT", "UPDATE");

            Entity entity;
            if (parent.LocalName == "UPDATE")
            {
                if (firstPass)
                {
                    // The module is stored with the node so the second pass can reach the same
                    // module and, through it, the repository's module list.
                    _postponedNodes.Add(new PostponedNode(PostponedNode.NodeType.Entity, parent, module));
                    return;
                }

                string entityName = XmlUtils.GetRequiredAttribute(parent, "name", log);
                entity = null;
                // Modules are searched in the order module.Repository.Modules yields them, and the
                // first module that returns a non-null entity for the name wins.
                foreach (var m in module.Repository.Modules)
                {
                    entity = CommonTools.Cast<Entity>(m.GetEntity(entityName), true);
                    if (entity != null)
                        break;
                }
                // An UPDATE naming an entity absent from every module throws, quoting the entity
                // name.
                if (entity == null)
                {
                    throw new RepositoryLoadingException(log, "Entity [{0}] is not found for UPDATE", entityName);
                }
            }
            else
            {
                // New entity: name is required; abstract, locable, tableOwner and limitLists are
                // boolean attributes; usage defaults to MemberUsage.Full; the remaining values are
                // optional strings.
                entity = module.AddEntity(
                    // name и abstract
                    XmlUtils.GetRequiredAttribute(parent, "name", log),
                    XmlUtils.GetBoolAttribute(parent, "abstract", log),
                    // table и alias
                    XmlUtils.GetAttribute(parent, "table", log),
                    XmlUtils.GetAttribute(parent, "alias", log),
                    XmlUtils.GetAttribute(parent, "view", log),
                    // parent и optionalParent
                    XmlUtils.GetAttribute(parent, "parent", log),
                    XmlUtils.GetAttribute(parent, "optionalParent", log),
                    // caption
                    XmlUtils.GetAttribute(parent, "caption", log),
                    // typeCategory и type
                    XmlUtils.GetAttribute(parent, "typeCategory", log),
                    XmlUtils.GetAttribute(parent, "type", log),
                    // Атрибуты locable и tableOwner
                    XmlUtils.GetBoolAttribute(parent, "locable", log),
                    XmlUtils.GetBoolAttribute(parent, "tableOwner", log),
                    XmlUtils.GetEnumAttribute<MemberUsage>(parent, "usage", MemberUsage.Full, log),
                    XmlUtils.GetBoolAttribute(parent, "limitLists", log)
                    );
            }

            // Child nodes are processed the same way for a new entity and for an updated one; any
            // name without a case throws.
            foreach (XmlNode sub_parent in parent.ChildNodes)
            {
                switch (sub_parent.Name)
                {
                    case "FIELDS":
                        // The FIELDS node is scanned twice, first for FIELD nodes and then for
                        // VIEWFIELD nodes, so all plain attributes exist before any view attribute
                        // whatever the element order. Other element names inside FIELDS are
                        // ignored by both scans.
                        LoadXmlFields(sub_parent, entity);
                        LoadXmlViewFields(sub_parent, entity);
                        continue;
                    case "REFERENCES":
                        LoadXmlReferences(sub_parent, entity);
                        continue;
                    case "JOINS":
                        LoadXmlJoins(sub_parent, entity);
                        continue;
                    case "CHILDS":
                        LoadXmlChilds(sub_parent, entity);
                        continue;
                    case "CONSTRAINTS":
                        // Загрузка проверок для создания видов и карточек
                        entity.Constraint = LoadXmlConstraintTree(sub_parent);
                        continue;
                    case "RIGHTCONSTRAINTS":
                        // An empty RIGHTCONSTRAINTS node is mapped directly to
                        // Constraint.EmptyConstraint instead of being passed to the constraint
                        // loader.
                        if (sub_parent.ChildNodes.Count == 0)
                        {
                            entity.RightConstraint = Constraint.EmptyConstraint;
                            continue;
                        }
                        entity.RightConstraint = LoadXmlConstraintTree(sub_parent);
                        continue;
                    case "METHODS":
                        // Загрузка методов
                        LoadXmlMethods(sub_parent, entity);
                        continue;
                    case "OVERLAYS":
                        // Overlays are read from FIELD children of OVERLAYS, separately from the
                        // FIELDS section.
                        LoadXmlOverlays(sub_parent, entity);
                        continue;
                }
                throw new RepositoryLoadingException("Неожиданный узел '" + sub_parent.Name + "'под узлом сущности в репозитории", log);
            }
            log.Debug("Метод LoadXmlEntity(), выход");
        }

        /// <summary>
        /// Only METHOD children are accepted. Each method is fully built, then given its caption,
        /// then checked for a duplicate name on the entity before being added. The check also
        /// covers methods added earlier for the same entity by its OBJECT node or another UPDATE,
        /// so such a duplicate fails loading.
        /// </summary>
        private void LoadXmlMethods(XmlNode methodsNode, Entity entity)
        {
            log.Debug("Метод LoadXmlMethods(), вход");

            EntityMethod method;
            foreach (XmlNode node in methodsNode.ChildNodes)
            {
                // Reset on each iteration; the default branch throws, so method is always set when
                // execution reaches the caption line.
                method = null;
                switch (node.Name)
                {
                    case "METHOD":
                        method = LoadXmlMethod(node, entity);
                        break;
                    default:
                        throw new RepositoryLoadingException(log, "Неожиданный узел [{0}] в репозитории - ожидался метод", node.Name);
                }
                method.SetCaption(XmlUtils.GetAttribute(node, "caption", log));
                if(entity.GetMethod(method.Name) != null)
                {
                    throw new RepositoryLoadingException(log, "Дубликат метода [{0}] в репозитории", method.Name);
                }
                entity.AddMethod(method);
            }
            log.Debug("Метод LoadXmlMethods(), выход");
        }

        /// <summary>
        /// Dispatches on the type attribute: "SP" builds a database method, "Native" is rejected,
        /// and a missing or any other value throws with the value in the message.
        /// </summary>
        private EntityMethod LoadXmlMethod(XmlNode methodNode, Entity entity)
        {
            string type = XmlUtils.GetAttribute(methodNode, "type");
            switch (type)
            {
                case "SP":
                    return LoadXmlSPMethod(methodNode, entity);

                case "Native":
                    throw new RepositoryLoadingException("Загрузка .NET методов не реализованна", log);
            }
            throw new RepositoryLoadingException(log, "Неизвестный тип загрузки [{0}]", type);
        }

        /// <summary>
        /// Builds a DatabaseMethod from a METHOD node: name is required, returnType defaults to
        /// "VOID" before ExtendedDataType.Parse, usage defaults to Full. An SP child is mandatory,
        /// and the only children accepted are SP and PARAMETERS. Method parameters are loaded
        /// before the SP database data because mappings resolve method parameters by name.
        /// </summary>
        private EntityMethod LoadXmlSPMethod(XmlNode methodNode, Entity entity)
        {
            string methodName = XmlUtils.GetRequiredAttribute(methodNode, "name", log);
            var returnType = ExtendedDataType.Parse(XmlUtils.GetDefaultAttribute(methodNode, "returnType", "VOID", log));
            MemberUsage methodUsage = XmlUtils.GetEnumAttribute(methodNode, "usage", MemberUsage.Full, log);
            // Only the first SP child supplies the database data; any later SP children pass the
            // loop below without being read.
            XmlNode db_label = methodNode.ChildNodes.Cast<XmlNode>().Where(x => x.LocalName == "SP").FirstOrDefault();
            if (db_label == null)
                throw new XmlLoadingException(log, "SP элемент обязательный для DB метода в сущности {0}", entity.Name);
            // The SP element's name attribute is required; listColumn is optional.
            string dbMethodName = XmlUtils.GetRequiredAttribute(db_label, "name", log);
            string listColumn = XmlUtils.GetAttribute(db_label, "listColumn", log);
            DatabaseMethod method = new DatabaseMethod(entity, methodName, returnType, methodUsage, null, dbMethodName, listColumn);
            
            foreach (XmlNode node in methodNode.ChildNodes)
            {
                switch (node.LocalName)
                {
                    case "SP":
                        continue;
                    case "PARAMETERS":
                        LoadXmlMethodParameters(node, method);
                        continue;
                }
                throw new RepositoryLoadingException(log, "Неожиданный узел [{0}] в репозитории - ожидался SP или PARAMETERS", node.Name);
            }
            // Must follow the parameter loop: LoadXmlDatabaseMapItem looks up method parameters by
            // name, and they exist only after PARAMETERS has been processed.
            LoadXmlSPDatabaseData(db_label, method);
            return method;
        }

        /// <summary>
        /// Every child must be PARAMETER; each is added to the method in document order.
        /// </summary>
        private void LoadXmlMethodParameters(XmlNode methodNode, EntityMethod method)
        {
            foreach (XmlNode node in methodNode.ChildNodes)
            {
                switch (node.LocalName)
                {
                    case "PARAMETER":
                        LoadXmlMethodParameter(node, method);
                        continue;
                }
                throw new RepositoryLoadingException(log, "Неожиданный узел [{0}] в репозитории - ожидался PARAMETER", node.Name);
            }
        }

        /// <summary>
        /// One method parameter: name and type are required, direction defaults to Input and
        /// required is a boolean attribute.
        /// </summary>
        private void LoadXmlMethodParameter(XmlNode parameterNode, EntityMethod method)
        {
            bool required = XmlUtils.GetBoolAttribute(parameterNode, "required", log);
            string name = XmlUtils.GetRequiredAttribute(parameterNode, "name", log);
            ParameterDirection direction = XmlUtils.GetEnumAttribute<ParameterDirection>(parameterNode, "direction", ParameterDirection.Input, log);
            var dataType = ExtendedDataType.Parse(XmlUtils.GetRequiredAttribute(parameterNode, "type", log));
            MethodParameter parameter = new MethodParameter(name, direction, dataType, required);
            method.AddParameter(parameter);
        }

        /// <summary>
        /// Two passes over the SP element's children. The first validates names and loads
        /// DBPARAMETERS while skipping MAPPING; the second loads MAPPING only. Because of this,
        /// MAPPING may come before DBPARAMETERS in the XML and its database parameter names still
        /// resolve.
        /// </summary>
        private void LoadXmlSPDatabaseData(XmlNode spNode, DatabaseMethod method)
        {
            foreach (XmlNode node in spNode.ChildNodes)
            {
                switch (node.LocalName)
                {
                    case "MAPPING":
                        continue;
                    case "DBPARAMETERS":
                        LoadXmlDatabaseParameters(node, method);
                        continue;
                }
                throw new RepositoryLoadingException(log, "Неожиданный узел [{0}] в репозитории - ожидался DBPARAMETERS или MAPPING", node.Name);
            }
            // Second pass: by now every database parameter from DBPARAMETERS is on the method.
            foreach (XmlNode node in spNode.ChildNodes)
            {
                switch (node.LocalName)
                {
                    case "MAPPING":
                        LoadXmlDatabaseMapping(node, method);
                        break;
                }
            }
        }

        /// <summary>
        /// Every child must be MAP; each links one method parameter to one database parameter.
        /// </summary>
        private void LoadXmlDatabaseMapping(XmlNode mappingNode, DatabaseMethod method)
        {
            foreach (XmlNode node in mappingNode.ChildNodes)
            {
                switch (node.LocalName)
                {
                    case "MAP":
                        LoadXmlDatabaseMapItem(node, method);
                        continue;
                }
                throw new RepositoryLoadingException(log, "Неожиданный узел [{0}] в репозитории - ожидался {1}", node.Name, "MAP");
            }
        }

        /// <summary>
        /// Both names are required. Each is resolved on the method, and a name that does not
        /// resolve throws, naming the method and the missing parameter, before any mapping is
        /// added.
        /// </summary>
        private void LoadXmlDatabaseMapItem(XmlNode mapNode, DatabaseMethod method)
        {
            string parameterName = XmlUtils.GetRequiredAttribute(mapNode, "parameter", log);
            string dataParameterName = XmlUtils.GetRequiredAttribute(mapNode, "dbParameter", log);
            IParameter parameter = method.GetParameter(parameterName);
            if (parameter == null)
            {
                throw new RepositoryLoadingException(log, "В методе [{0}] не найден параметр [{1}]", method.Name, parameterName);
            }
            IDatabaseParameter dataParameter = method.GetDatabaseParameter(dataParameterName);
            if (dataParameter == null)
            {
                throw new RepositoryLoadingException(log, "В методе [{0}] не найден параметр БД [{1}]", method.Name, dataParameterName);
            }
            method.AddMapping(parameter, dataParameter);
        }
        
        /// <summary>
        /// One database parameter: name and type are required, direction defaults to Input, order
        /// defaults to 0 and isResult is a boolean attribute.
        /// </summary>
        private void LoadXmlDatabaseParameter(XmlNode paramNode, DatabaseMethod method)
        {
            string paramName = XmlUtils.GetRequiredAttribute(paramNode, "name", log);
            var direction = XmlUtils.GetEnumAttribute<ParameterDirection>(paramNode, "direction", ParameterDirection.Input, log);
            var dataType = ExtendedDataType.Parse(XmlUtils.GetRequiredAttribute(paramNode, "type", log));
            // defaultValue is read from the attribute collection directly, so a missing attribute
            // gives null while a present but empty one gives an empty string.
            XmlAttribute default_atr = paramNode.Attributes["defaultValue"];
            string defaultValue = default_atr == null ? null : default_atr.Value; 
            bool isResult = XmlUtils.GetBoolAttribute(paramNode, "isResult", log);
            int order = XmlUtils.GetIntAttribute(paramNode, "order", 0, log);
            DatabaseParameter param = new DatabaseParameter(paramName, direction, dataType, order, defaultValue, isResult);
            method.AddDatabaseParameter(param);
        }

        /// <summary>
        /// Every child must be DBPARAMETER; each is added to the method in document order.
        /// </summary>
        private void LoadXmlDatabaseParameters(XmlNode paramsNode, DatabaseMethod method)
        {
            foreach (XmlNode node in paramsNode.ChildNodes)
            {
                switch (node.LocalName)
                {
                    case "DBPARAMETER":
                        LoadXmlDatabaseParameter(node, method);
                        continue;
                }
                throw new RepositoryLoadingException(log, "Неожиданный узел [{0}] в репозитории - ожидался {1}", node.Name, "DBPARAMETER");
            }
        }
        /// <summary>
        /// Resolves a member's group from its optional group attribute. When
        /// repository.Groups.TypeDefaultGroup has an entry for the element type, such as FIELD, the
        /// global group's default member type for that type is the fallback handed to
        /// StringUtils.GetValue; otherwise the fallback is an empty string.
        /// </summary>
        private string GetGroup(XmlNode node, string typeName)
        {
            if (repository.Groups.TypeDefaultGroup.ContainsKey(typeName))
            {
                return TalbeVia.CommonTypes.Utils.StringUtils.GetValue(XmlUtils.GetAttribute(node, "group", log), repository.GlobalGroup.GetDefaultMemberType(typeName));
            }
            return TalbeVia.CommonTypes.Utils.StringUtils.GetValue(XmlUtils.GetAttribute(node, "group", log), "");
        }

        /// <summary>
        /// Загрузка XML-узлов с полями (FIELD) сущности
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlFields(XmlNode parent, Entity entity)
        {
            // Only FIELD children are handled here; VIEWFIELD and any other names under FIELDS are
            // skipped without error.
            log.Debug("Метод LoadXmlFields(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (XmlUtils.CheckNode(node, "FIELD"))
                {
                    log.Debug("Добавляется атрибут");
    
                    // Загрузка текущего атрибута из репозитория
                    SortModes sortMode = getSortMode(node, true);
                    string type = XmlUtils.GetRequiredAttribute(node, "type", log);
                    // type is required and parsed strictly; physType is optional, and the result
                    // of TryParse is ignored, so t is passed on as TryParse left it.
                    var attrType = DataTypesConverter.Parse(type);
                    string physType = XmlUtils.GetAttribute(node, "physType", log);
                    DataTypes t;
                    DataTypesConverter.TryParse(physType, out t);
                    Attribute attr = entity.AddAttribute(
                                                         XmlUtils.GetRequiredAttribute(node, "fieldName", log),
                                                         attrType,
                                                         GetGroup(node, "FIELD"),
                                                         XmlUtils.GetAttribute(node, "column", log),
                                                         XmlUtils.GetAttribute(node, "join", log),
                                                         XmlUtils.GetBoolAttribute(node, "modelPK", log),
                                                         XmlUtils.GetBoolAttribute(node, "databasePK", log),
                                                         XmlUtils.GetBoolAttribute(node, "required", log),
                                                         XmlUtils.GetAttribute(node, "calculatedExpression",
                                                                                log),
                                                         XmlUtils.GetAttribute(node, "expressionForCreation",
                                                                                log),
                                                         XmlUtils.GetAttribute(node, "expressionForUpdate",
                                                                                log),
                                                         XmlUtils.GetAttribute(node, "createRole", log),
                                                         XmlUtils.GetAttribute(node, "updateRole", log),
                                                         sortMode,
                                                         XmlUtils.GetAttribute(node, "caption", log),
                                                         XmlUtils.GetAttribute(node, "format", log),
                                                         XmlUtils.GetIntAttribute(node, "width", 0, log),
                                                         XmlUtils.GetAttribute(node, "sqlFormat", log),
                                                         XmlUtils.GetAttribute(node, "visibleIndex", log),
                                                         // BLOB - достигать не корректным запросом
                                                         XmlUtils.GetAttribute(node, "length", log),
                                                         // Обязательные поля
                                                         XmlUtils.GetIntAttribute(node, "keyNumber", 0, log),
                                                         XmlUtils.GetAttribute(node, "parentFieldName", log),
                                                         t,
                                                         XmlUtils.GetAttribute(node, "autoSearchIndex", log)
                                               );
                    // ENUM values are read into attr, so this must follow its creation.
                    LoadXmlEnumForAttribute(node, attr);
                    // autoIncrement is not an AddAttribute argument and is set on the attribute
                    // after construction.
                    attr.IsAutoIncrement = XmlUtils.GetBoolAttribute(node, "autoIncrement", log);
                }
            }
            log.Debug("Метод LoadXmlFields(), выход");
        }

        /// <summary>
        /// Загрузка XML-узлов с полями отображения (VIEWFIELD) сущности
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlViewFields(XmlNode parent, Entity entity)
        {
            // Only VIEWFIELD children are handled. kind "switch" builds a conditional view field;
            // every other kind, including none, builds an ordinary view field.
            log.Debug("Метод LoadXmlViewFields(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (XmlUtils.CheckNode(node, "VIEWFIELD"))
                {
                    log.Debug("Добавляется атрибут представления сущности");
                    string kind = XmlUtils.GetAttribute(node, "kind", log);
                    switch (kind)
                    {
                        case "switch":
                            LoadViewSwitchAttribute(node, entity);
                            break;
                        default:
                            // A non-empty unrecognised kind only produces a warning and falls
                            // through to an ordinary view field; an empty or missing kind loads
                            // silently.
                            if (!string.IsNullOrEmpty(kind))
                                log.WarnFormat("Неизвестный тип {0}", "VIEWFIELD");
                            LoadViewDefaultAttribute(node, entity);
                            break;
                    }
                }
            }
            log.Debug("Метод LoadXmlViewFields(), выход");
        }

        /// <summary>
        /// Загружает условное поле представления
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadViewSwitchAttribute(XmlNode parent, Entity entity)
        {
            // Conditional view field. The VIEWFIELD must have a SWITCH as its first child, whose
            // VALUE children define data-to-value pairs. Type, fieldName, column, visibleIndex,
            // width and caption come from VIEWFIELD, while switchField, join and the default value
            // come from SWITCH.
            log.Debug("Метод LoadViewSwitchAttribute(), вход");

            if (!parent.HasChildNodes)
                throw new RepositoryLoadingException(log, "Ожидался элемент типа {0}", "SWITCH");

            // Only the first child is examined; nodes after the SWITCH element are not read.
            XmlNode switchNode = parent.FirstChild;
            if (!XmlUtils.CheckNode(switchNode, "SWITCH"))
                throw new RepositoryLoadingException(log, "Ожидался элемент типа {0}", "SWITCH");

            //--- Основные поля
            string type = XmlUtils.GetRequiredAttribute(parent, "type", log);
            // The data type is parsed from the VIEWFIELD's required type attribute, not from
            // SWITCH.
            var dataType = DataTypesConverter.Parse(type);

            //-- Значение по умолчанию и регистр атрибутов в XML не важны
            string defVal = null;
            // The default value attribute is matched case-insensitively, so DefaultValue or
            // DEFAULTVALUE also work; without it the default stays null.
            XmlAttribute defValAlt = switchNode.Attributes.Cast<XmlAttribute>().FirstOrDefault(x => string.Compare(x.Name, "defaultValue", StringComparison.InvariantCultureIgnoreCase) == 0);
            if (defValAlt != null)
                defVal = defValAlt.Value;

            // visibleIndex defaults to -1 and width to 0 when absent.
            var attribute = new ViewSwitchAttribute(
                                                    entity,
                                                    XmlUtils.GetRequiredAttribute(parent, "fieldName", log),
                                                    dataType,
                                                    XmlUtils.GetRequiredAttribute(switchNode, "switchField", log),
                                                    defVal,
                                                    GetGroup(parent, "VIEWFIELD"),
                                                    XmlUtils.GetAttribute(parent, "column", log),
                                                    XmlUtils.GetAttribute(switchNode, "join", log),
                                                    XmlUtils.GetIntAttribute(parent, "visibleIndex", -1, log),
                                                    XmlUtils.GetIntAttribute(parent, "width", 0, log),
                                                    XmlUtils.GetAttribute(parent, "caption", log)
                                                    );
            log.Debug("LoadViewSwitchAttribute, загружаем пары ключ-значение");
            // Every SWITCH child must be VALUE; its data and value attributes are added as one
            // pair, in document order.
            foreach (XmlNode switchCaseNode in switchNode.ChildNodes)
            {
                if (!XmlUtils.CheckNode(switchCaseNode, "VALUE"))
                    throw new RepositoryLoadingException(log, "Ожидался элемент типа {0}", "VALUE");

                string data = XmlUtils.GetAttribute(switchCaseNode, "data");
                string value = XmlUtils.GetAttribute(switchCaseNode, "value");
                attribute.AddSwitchPair(data, value);
            }

            // The view attribute is added to the entity only after all its pairs are loaded.
            entity.AddViewAttribute(attribute);
            log.Debug("Метод LoadViewSwitchAttribute(), выход");
        }

        /// <summary>
        /// Загружает обычное поле представления
        /// </summary>
        /// <param name="node"></param>
        /// <param name="entity"></param>
        private void LoadViewDefaultAttribute(XmlNode node, Entity entity)
        {
            log.Debug("Метод LoadViewDefaultAttribute(), вход");

            string type = XmlUtils.GetRequiredAttribute(node, "type", log);
            var dataType = DataTypesConverter.Parse(type);

            // Ordinary view field: type and fieldName are required, visibleIndex defaults to -1
            // and width to 0.
            var attribute = new ViewAttribute(
                                                entity,
                                                XmlUtils.GetRequiredAttribute(node, "fieldName", log),
                                                dataType,
                                                GetGroup(node, "VIEWFIELD"),
                                                XmlUtils.GetAttribute(node, "column", log),
                                                XmlUtils.GetAttribute(node, "join", log),
                                                XmlUtils.GetIntAttribute(node, "visibleIndex", -1, log),
                                                XmlUtils.GetIntAttribute(node, "width", 0, log),
                                                XmlUtils.GetAttribute(node, "caption", log)
                                                );

            entity.AddViewAttribute(attribute);
            log.Debug("Метод LoadViewDefaultAttribute(), выход");
        }

        /// <summary>
        /// Читает дополнительные параметры для типа данных ENUM
        /// </summary>
        /// <param name="parent">Разбираемый XML-узел, включающий описание перечисления</param>
        /// <param name="attribute">Заполняемый объект атрибута со значениями-перечислениями</param>
        private void LoadXmlEnumForAttribute(XmlNode parent, Attribute attribute)
        {
            // An ENUM-typed attribute needs exactly one child, which must be ENUM; any other type
            // may not have an ENUM child at all.
            log.Debug("Метод LoadXmlEnumForAttribute(), вход");
            if (attribute.Type == DataTypes.ENUM)
            {
                // Count covers every child node, so an ENUM attribute with an ENUM element plus
                // any other child also fails here.
                if (parent.ChildNodes.Count != 1)
                {
                    throw new XmlLoadingException("Ожидался ровно один узел ENUM", log);
                }
                foreach (XmlNode node in parent.ChildNodes)
                {
                	XmlUtils.CheckNode(log, node, "ENUM");
                    LoadXmlValiesFromEnum(node, attribute);
                }
            }
            else
            {
                foreach (XmlNode node in parent.ChildNodes)
                {
                    // A non-ENUM attribute carrying an ENUM child throws, naming the actual type;
                    // other children are ignored.
                    if (XmlUtils.CheckNode(node, "ENUM"))
                    {
                        throw new XmlLoadingException("Тип атрибута должен быть ENUM;  Тип данного атрибута : " + attribute.Type,
                                                      log);
                    }
                }
            }
            log.Debug("Метод LoadXmlEnumForAttribute(), выход");
        }

        /// <summary>
        /// Загружает описания значений типа данных ENUM из XML-узла
        /// </summary>
        /// <param name="parent">Разбираемый XML-узел, включающий описание перечисления</param>
        /// <param name="attribute">Заполняемый объект атрибута со значениями-перечислениями</param>
        private void LoadXmlValiesFromEnum(XmlNode parent, Attribute attribute)
        {
            log.Debug("Метод LoadXmlValiesFromEnum(), вход");
            // An ENUM element with no children throws; otherwise every child is loaded as a VALUE.
            if (parent.ChildNodes.Count < 1)
            {
                throw new XmlLoadingException("Ожидалось один или больше узлов VALUE", log);
            }
            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlValue(node, attribute);
            }
            log.Debug("Метод LoadXmlValiesFromEnum(), выход");
        }

        /// <summary>
        /// Загружает описание одного значения ENUM из XML-узла
        /// </summary>
        /// <param name="parent">Разбираемый XML-узел, включающий описание перечисления</param>
        /// <param name="attribute">Заполняемый объект атрибута со значениями-перечислениями</param>
        private void LoadXmlValue(XmlNode parent, Attribute attribute)
        {
            log.Debug("Метод LoadXmlValue(), вход");
        	XmlUtils.CheckNode(log, parent, "VALUE");
            // intValue is required and passed on as a string; stringValue and resName are
            // optional.
            string intResValue = XmlUtils.GetRequiredAttribute(parent, "intValue", log);
            attribute.AddEnumValue(
                intResValue, XmlUtils.GetAttribute(parent, "stringValue", log), XmlUtils.GetAttribute(parent, "resName", log));
            log.Debug("Метод LoadXmlValue(), выход");
        }

        /// <summary>
        /// Maps the sort attribute: "+" gives Ascending and "-" gives Descending. An empty value
        /// gives None only when enableNone is true and throws otherwise; any other text, such as
        /// "asc", throws with the value in the message.
        /// </summary>
        private SortModes getSortMode(XmlNode node, bool enableNone)
        {
            string type = XmlUtils.GetAttribute(node, "sort", log);
            switch (type)
            {
                case "":
                    if (enableNone)
                    {
                        return SortModes.None;
                    }
                    throw new RepositoryLoadingException("Не указана сортировка", log);
                case "+":
                    return SortModes.Ascending;
                case "-":
                    return SortModes.Descending;
            }
            throw new RepositoryLoadingException("Неизвестный вид сортировки '" + type + "'", log);
        }

        /// <summary>
        /// Загружает XML-узлы, соответствующие вложенным справочникам/сущностям (REFERENCE) сущности
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlReferences(XmlNode parent, Entity entity)
        {
            // The name was already matched by the caller; this check repeats it before the
            // children are loaded.
            log.Debug("Метод LoadXmlReferences(), вход");
            XmlUtils.CheckNode(log, parent, "REFERENCES");
            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlReference(node, entity);
            }
            log.Debug("Метод LoadXmlReferences(), выход");
        }

        /// <summary>
        /// Загружает метаданные по отдельно взятой ссылке
        /// </summary>
        /// <param name="parent">XML-элемент ссылки</param>
        /// <param name="entity">сущность, в которую вставлятся данные по ссылке</param>
        private void LoadXmlReference(XmlNode parent, Entity entity)
        {
            // REFERENCE creates a new reference attribute on the entity; UPDATE looks up an
            // existing one by fieldName in entity.Referencies. fieldName is required in both
            // cases, and modelRef is passed negated to AddReference.
            log.Debug("Метод LoadXmlReference(), вход");
            XmlUtils.CheckNode(log, parent, "REFERENCE", "UPDATE");

            ReferenceAttribute attribute;
            string external_name = XmlUtils.GetRequiredAttribute(parent, "fieldName", log);
            if (parent.LocalName == "REFERENCE")
            {
                string physType = XmlUtils.GetAttribute(parent, "physType", log);
                DataTypes t;
                // physType is optional and the TryParse result is ignored, as for plain fields.
                DataTypesConverter.TryParse(physType, out t);
                // Добавление текущей ссылки;
                attribute = entity.AddReference(
                                                //  name
                                                external_name,
                                                GetGroup(parent, "REFERENCE"),
                                                //  Column и Join
                                                XmlUtils.GetAttribute(parent, "column", log),
                                                XmlUtils.GetAttribute(parent, "join", log),
                                                //  ModelPK, DatabasePK, ModelRef и Required
                                                XmlUtils.GetBoolAttribute(parent, "modelPK", log),
                                                XmlUtils.GetBoolAttribute(parent, "databasePK", log),
                                                !XmlUtils.GetBoolAttribute(parent, "modelRef", log),
                                                XmlUtils.GetBoolAttribute(parent, "required", log),
                                                //  CalculatedExpression, ExpressionForCreation и ExpressionForUpdate
                                                XmlUtils.GetAttribute(parent, "calculatedExpression", log),
                                                XmlUtils.GetAttribute(parent, "expressionForCreation", log),
                                                XmlUtils.GetAttribute(parent, "expressionForUpdate", log),
                                                //  RoleForCreation и RoleForUpdate
                                                XmlUtils.GetAttribute(parent, "createRole", log),
                                                XmlUtils.GetAttribute(parent, "updateRole", log),
                                                //  Object
                                                XmlUtils.GetAttribute(parent, "object", log),
                                                //  VisibleIndex
                                                XmlUtils.GetAttribute(parent, "visibleIndex", log),
                                                //  Параметры для BLOB-атрибутов
                                                XmlUtils.GetAttribute(parent, "length", log),
                                                //  Обязательные атрибуты
                                                XmlUtils.GetIntAttribute(parent, "keyNumber", 0, log),
                                                XmlUtils.GetAttribute(parent, "parentFieldName", log),
                                                t,
                                                XmlUtils.GetAttribute(parent, "autoSearchIndex", log)
                                                );
            }
            else
            {
                // First throws InvalidOperationException when no reference has that name, and the
                // cast throws InvalidCastException if the match is not a ReferenceAttribute.
                attribute = (ReferenceAttribute)(entity.Referencies.First(re => re.Name == external_name));
            }

            // Теперь надо всего лишь загрузить узлы, подчиненные данному узлу; Дополнительные атрибуты ссылки
            foreach (XmlNode node in parent.ChildNodes)
            {
                // Each child must be LINKEDATTRIBUTES; for an UPDATE its linked attributes are
                // added to the existing reference.
                LoadXmlLinkedAttributes(node, attribute);
            }
            log.Debug("Метод LoadXmlReference(), выход");
        }    

        /// <summary>
        /// Checks the node name, then loads every child as a linked attribute of the reference.
        /// </summary>
        private void LoadXmlLinkedAttributes(XmlNode parent, ReferenceAttribute reference)
        {
            log.Debug("Метод LoadXmlLinkedAttributes(), вход");
			XmlUtils.CheckNode(log, parent, "LINKEDATTRIBUTES");

            foreach (XmlNode subParent in parent.ChildNodes)
            {
                LoadXmlLinkedAttribute(subParent, reference);
            }
            log.Debug("Метод LoadXmlLinkedAttributes(), выход");
        }

        /// <summary>
        /// One linked attribute: name and attributeName are required, width defaults to 0, and an
        /// empty sort gives SortModes.None.
        /// </summary>
        private void LoadXmlLinkedAttribute(XmlNode parent, ReferenceAttribute reference)
        {
            log.Debug("Метод LoadXmlLinkedAttribute(), вход");
            XmlUtils.CheckNode(log, parent, "LINKEDATTRIBUTE");

            SortModes sortMode = getSortMode(parent, true);
            reference.AddLinkedAttribute(
                                         XmlUtils.GetRequiredAttribute(parent, "name", log),
                                         GetGroup(parent, "LINKEDATTRIBUTE"),
                                         XmlUtils.GetRequiredAttribute(parent, "attributeName", log),
                                         sortMode,
                                         XmlUtils.GetAttribute(parent, "caption", log),
                                         XmlUtils.GetAttribute(parent, "format", log),
                                         XmlUtils.GetIntAttribute(parent, "width", 0, log),
                                         XmlUtils.GetAttribute(parent, "sqlFormat", log),
                                         XmlUtils.GetAttribute(parent, "expressionForCreation", log),
                                         XmlUtils.GetAttribute(parent, "expressionForUpdate", log),
                                         XmlUtils.GetAttribute(parent, "createRole", log),
                                         XmlUtils.GetAttribute(parent, "updateRole", log),
                                         XmlUtils.GetAttribute(parent, "visibleIndex", log),
                                         XmlUtils.GetAttribute(parent, "autoSearchIndex", log)
                                         );

            log.Debug("Метод LoadXmlLinkedAttribute(), выход");
        }

        /// <summary>
        /// Добавляет в сущность загуженные из репозитория дочерние отношения
        /// </summary>
        /// <param name="parent">Родительский узел с описанием дочерних отношений</param>
        /// <param name="entity">Сущность, в которую загружаются метаданные</param>
        private void LoadXmlChilds(XmlNode parent, Entity entity)
        {
            // Accepts CHILD for one-to-many and CHILDMANY2MANY for many-to-many relations; any
            // other name throws. Each relation gets its caption and then its nested content.
            log.Debug("Метод LoadXmlChilds(), вход");

            Child child;
            foreach (XmlNode node in parent.ChildNodes)
            {
                // Reset each iteration; the default branch throws, so child is set whenever the
                // caption line runs.
                child = null;
                switch (node.Name) 
                {
                    case "CHILD":
                        // One-to-many: name and class are required, parentRef is optional, preload
                        // defaults to Never and defaultLoadMode to Card.
                        child = entity.AddOne2ManyChild(
                                                        XmlUtils.GetRequiredAttribute(node, "name", log),
                                                        GetGroup(node, "CHILD"),
                                                        XmlUtils.GetRequiredAttribute(node, "class", log),
                                                        XmlUtils.GetAttribute(node, "viewOperation", log),
                                                        XmlUtils.GetAttribute(node, "parentRef", log),
                                                        XmlUtils.GetBoolAttribute(node, "aggr", log),
                                                        XmlUtils.GetBoolAttribute(node, "modifies", log),
                                                        XmlUtils.GetEnumAttribute(node, "preload", PreloadMode.Never, log),
                                                        XmlUtils.GetEnumAttribute(node, "defaultLoadMode", GroupAttributes.Card, log)
                                                        );
                        break;
                    case "CHILDMANY2MANY":
                        // Many-to-many additionally requires linkEntity, parentRef and toRef; the
                        // defaults for preload and defaultLoadMode are the same as for CHILD.
                        child = entity.AddMany2ManyChild(
                                                        XmlUtils.GetRequiredAttribute(node, "name", log),
                                                        GetGroup(node, "CHILDMANY2MANY"),
                                                        XmlUtils.GetRequiredAttribute(node, "class", log),
                                                        XmlUtils.GetAttribute(node, "viewOperation", log),
                                                        XmlUtils.GetRequiredAttribute(node, "linkEntity", log),
                                                        XmlUtils.GetRequiredAttribute(node, "parentRef", log),
                                                        XmlUtils.GetRequiredAttribute(node, "toRef", log),
                                                        XmlUtils.GetBoolAttribute(node, "aggr", log),
                                                        XmlUtils.GetBoolAttribute(node, "modifies", log),
                                                        XmlUtils.GetEnumAttribute(node, "preload", PreloadMode.Never, log),
                                                        XmlUtils.GetEnumAttribute(node, "defaultLoadMode", GroupAttributes.Card, log)
                                                        );
                        break;
                    default :
                        throw new RepositoryLoadingException("Неожиданный узел '" + node.Name + 
                                                             "'в репозитории - ожидались дочерние отношения", log);
                }
                // Caption is set after creation and before nested content, for both relation
                // kinds.
                child.InternalCaption = XmlUtils.GetAttribute(node, "caption", log);
                LoadXmlChildContent(node, child);
            }
            log.Debug("Метод LoadXmlChilds(), выход");
        }

        /// <summary>
        /// Заполнение содержимого объекта описания дочерней сущности
        /// </summary>
        /// <param name="parent">XML-узел, описывающий дочернее отношение</param>
        /// <param name="repositoryChild">описание дочерней сущности</param>
        private void LoadXmlChildContent(XmlNode parent, Child repositoryChild)
        {
            // Accepts CONSTRAINTS, ORDER and DETAILS under a relation; any other name throws.
            log.Debug("Метод LoadXmlChildContent(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                switch (node.Name)
                {
                    case "CONSTRAINTS":
                        // Загрузка проверок для создания видов и карточек
                        repositoryChild.Constraint = LoadXmlConstraintTree(node);
                        continue;
                    case "ORDER":
                        // Загрузка вложенных сортировок
                        LoadXmlSorts(node, repositoryChild);
                        continue;
                    case "DETAILS":
                        // Загрузка информации о дополнительных реквизитах, храняищихся в связке двух таблиц
                        LoadXmlDetailsAttributes(node, repositoryChild);
                        continue;
                }
                throw new RepositoryLoadingException("Неожиданный узел '" + node.Name + 
                                                     "'в репозитории - ожидались сущности и группы", log);
            }
            log.Debug("Метод LoadXmlChildContent(), выход");
        }

        /// <summary>
        /// Загрузка информации о сортировках, присоединенных к родительскому узлу сущности
        /// </summary>
        /// <param name="parent">Родительский XML-элемент для данного узла</param>
        /// <param name="repositoryChild">объект дочерней сущности</param>
        private void LoadXmlSorts(XmlNode parent, Child repositoryChild)
        {
            // Every child must be SORT with a required field; enableNone is false, so a SORT
            // without "+" or "-" throws.
            log.Debug("Метод LoadXmlSorts(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                log.Debug("Добавляется сортировка");
				XmlUtils.CheckNode(log, node, "SORT");
                repositoryChild.AddSorting(XmlUtils.GetRequiredAttribute(node, "field", log), getSortMode(node, false));
            }
            log.Debug("Метод LoadXmlSorts(), выход");
        }

        private void LoadXmlDetailsAttributes(XmlNode parent, Child repositoryChild)
        {
            log.Debug("Метод LoadXmlDetailsAttributes(), вход");
            // The name was already matched by the caller; the check repeats it before the children
            // are loaded.
            XmlUtils.CheckNode(log, parent, "DETAILS");

            foreach (XmlNode subParent in parent.ChildNodes)
            {
                LoadXmlDetailAttribute(subParent, repositoryChild);
            }
            log.Debug("Метод LoadXmlDetailsAttributes(), выход");
        }

        /// <summary>
        /// DETAIL nodes are applied only to many-to-many relations; for a one-to-many relation the
        /// node is skipped with no name check and no error.
        /// </summary>
        private void LoadXmlDetailAttribute(XmlNode parent, Child repositoryChild)
        {
            log.Debug("Метод LoadXmlDetailAttribute(), вход");
            Many2ManyChild m2m_child = repositoryChild as Many2ManyChild;

            if (m2m_child != null)
            {
                XmlUtils.CheckNode(log, parent, "DETAIL");

                // An empty sort gives SortModes.None; name and attributeName are required and
                // linkPK is a boolean attribute.
                SortModes sortMode = getSortMode(parent, true);
                m2m_child.AddDetailAttribute(
                                             XmlUtils.GetRequiredAttribute(parent, "name", log),
                                             GetGroup(parent, "DETAIL"),
                                             XmlUtils.GetRequiredAttribute(parent, "attributeName", log),
                                             sortMode,
                                             XmlUtils.GetAttribute(parent, "caption", log),
                                             XmlUtils.GetAttribute(parent, "format", log),
                                             XmlUtils.GetIntAttribute(parent, "width", 0, log),
                                             XmlUtils.GetAttribute(parent, "sqlFormat", log),
                                             XmlUtils.GetAttribute(parent, "expressionForCreation", log),
                                             XmlUtils.GetAttribute(parent, "expressionForUpdate", log),
                                             XmlUtils.GetAttribute(parent, "createRole", log),
                                             XmlUtils.GetAttribute(parent, "updateRole", log),
                                             XmlUtils.GetAttribute(parent, "visibleIndex", log),
                                             XmlUtils.GetBoolAttribute(parent, "linkPK", log),
                                             XmlUtils.GetAttribute(parent, "autoSearchIndex", log)
                                             );
            }
            log.Debug("Метод LoadXmlDetailAttribute(), выход");
        }

        /// <summary>
        /// Загрузка метаданных соединений
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private static void LoadXmlJoins(XmlNode parent, Entity entity)
        {
            // Uses only its arguments and the logger, no instance state. Every child must be JOIN;
            // joinTable and joinFrom are required, the rest optional.
            log.Debug("Метод LoadXmlJoins(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                log.Debug("Добавляется соединение");
				XmlUtils.CheckNode(log, node, "JOIN");

                entity.AddJoin(
                               XmlUtils.GetRequiredAttribute(node, "joinTable", log),
                               XmlUtils.GetAttribute(node, "alias", log),
                               XmlUtils.GetRequiredAttribute(node, "joinFrom", log),
                               XmlUtils.GetAttribute(node, "parentTable", log),
                               XmlUtils.GetAttribute(node, "joinTo", log),
                               XmlUtils.GetBoolAttribute(node, "required", log),
                               XmlUtils.GetAttribute(node, "createRole", log)
                    );
            }
            log.Debug("Метод LoadXmlJoins(), выход");
        }

        /// <summary>
        /// Only FIELD children of OVERLAYS become overlays; other names are ignored. fieldName is
        /// required, visibleIndex defaults to -1 and both roles default to null.
        /// </summary>
        private void LoadXmlOverlays(XmlNode parent, Entity entity)
        {
            
            log.DebugFormat("LoadXmlOverlays: entity {0}", entity);
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (XmlUtils.CheckNode(node, "FIELD"))
                {
                    log.Debug("Добавляется оверлей");
                    
                    entity.AddOverlay(
                        XmlUtils.GetRequiredAttribute(node, "fieldName", log),
                        XmlUtils.GetAttribute(node, "caption", log),
                        XmlUtils.GetIntAttribute(node, "visibleIndex", -1, log),
                        XmlUtils.GetDefaultAttribute(node, "createRole", null, log),
                        XmlUtils.GetDefaultAttribute(node, "updateRole", null, log)
                        );
                }
            }
            log.Debug("LoadXmlOverlays, выход");
        }

        /// <summary>
        /// Constraint trees, for entities as well as relations, are built entirely by
        /// ConstraintLoader from the given node.
        /// </summary>
        private IConstraint LoadXmlConstraintTree(XmlNode node)
        {
            return ConstraintLoader.LoadRepositoryConstraints(node);
        }

        /// <summary>
        /// Without a RepositoryModulesPath setting, modules are looked for in the application base
        /// directory; otherwise the setting is combined with the local settings root for the
        /// product name and application version.
        /// </summary>
        public static string GetDefaultModulesPath()
        {
            string appSettingsAppPath = AppSettingsHelper.GetAppSettingsString("RepositoryModulesPath", string.Empty, true);

            if (string.IsNullOrEmpty(appSettingsAppPath))
                return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

            // Path.Combine returns the second argument unchanged when it is an absolute path, so
            // an absolute setting bypasses the local settings root.
            return Path.Combine(AppSettingsHelper.GetLocalSettingsRootPath(TalbeVia.CommonTypes.Utils.CommonUtils.ProductName, TalbeVia.CommonTypes.Utils.CommonUtils.ApplicationVersion), appSettingsAppPath);
        }
    }
}
