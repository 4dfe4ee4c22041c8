/*
 * Builds an in-memory repository from XML module documents and also offers static helpers for
 * comma-separated key lists. The storage constructor loads the "Groups" module first and then
 * every other module, each through LoadXML, ReadModule and AddModule. AddModule sends OBJECTS and
 * GROUPS sections into nested loaders for entities, fields, view fields, references, children,
 * methods, overlays and constraints, and all of them write into the single repository field.
 * Complete hands that repository over, runs UpdateData(false), registers it in
 * RepositoryRegistrator.Current and clears the field, so every AddModule call has to come before
 * it. The static methods at the end convert between strings and lists of long or CompoundKey
 * values, and find the folder that holds the modules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using log4net;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants.System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.UtilsExt;
using TalbeVia.Repository.Interfaces;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;
using TalbeVia.Client.Core.Repository.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Класс для заполнения структур репозитория из XML
    /// </summary>
    public sealed class XmlLoader
    {
        /// <summary>
        /// Separator shared by the static helpers for both splitting and joining, so strings built
        /// by GetManyChildString and GetOneChildString split back the same way in
        /// GetManyGuidChildList and GetOneGuidChildList.
        /// </summary>
        private const string ManyChildSeparator = ",";

        /// <summary>
        /// Passed into nearly every XmlUtils call and exception constructor below, so that
        /// validation failures and exceptions are logged under this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly List<Guid> emptyList = new List<Guid>();

        /// <summary>
        /// Repository being filled. Every loader method writes into it, and AddModule also links
        /// each new module to it while that module is parsed. CompleteInternal returns it and sets
        /// the field to null.
        /// </summary>
        private RepositoryClass repository;

        /// <summary>
        /// Starts with an empty repository, so modules can then be fed in one by one through
        /// AddModule before Complete is called.
        /// </summary>
        public XmlLoader()
        {
            repository = new RepositoryClass();
        }

        /// <summary>
        /// Loads everything that the given storage lists. The "Groups" module is read before any
        /// other, so the group data is already in the repository when fields, references and
        /// children of later modules call GetGroup.
        /// </summary>
        public XmlLoader(IModuleStorage storage) : this()
        {
            // A null storage is rejected here, before GetModules is called on it.
            if (storage == null)
                throw new LoggedArgumentNullException("ctor. Storage is null", log);

            IList<string> modules = storage.GetModules();

            // If no module matches "Groups", this step is skipped and the other modules are still
            // loaded. The stream is disposed by the using block as soon as that module has been
            // parsed and added.
            if (modules.Any(m => InternalStringUtils.Equal(m, "Groups")))
                using (Stream groupsData = storage.OpenForRead("Groups"))
                    LoadXML("Groups", groupsData);

            // All remaining modules load in the order GetModules returns them. Each one is opened,
            // parsed and disposed before the next is opened, so only one stream is open at a time.
            foreach (string moduleName in modules.Where(m => !InternalStringUtils.Equal(m, "Groups")))
                using (Stream moduleData = storage.OpenForRead(moduleName))
                    LoadXML(moduleName, moduleData);
        }

        /// <summary>
        /// Public entry that returns the finished repository through the IRepository interface.
        /// CompleteInternal does the actual work.
        /// </summary>
        public IRepository Complete()
        {
            return CompleteInternal();
        }

        /// <summary>
        /// Returns the concrete RepositoryClass to internal callers. The loader gives up its
        /// repository here.
        /// </summary>
        internal RepositoryClass CompleteInternal()
        {
		    // The field is read and cleared before UpdateData runs. A second call therefore finds
		    // null, skips UpdateData, sets RepositoryRegistrator.Current to null and returns null.
		    var result = repository;
            repository = null;

            if (result != null)
                result.UpdateData(false);
            // The repository becomes the current registered one only after UpdateData(false) has
            // run on it. This assignment happens even when the result is null.
            RepositoryRegistrator.Current = result;

            return result;
        }

        /// <summary>
        /// Parses one module stream into an XML root node, then hands the root to AddModule
        /// together with the module name.
        /// </summary>
        private void LoadXML(String moduleName, Stream moduleData)
        {
            log.Debug("Метод LoadXML(), вход");
            XmlNode moduleRoot = ReadModule(moduleName, moduleData);
            AddModule(moduleName, moduleRoot);
            log.Debug("Метод LoadXML(), выход");
        }

        /// <summary>
        /// Uses XmlUtils.LoadXml with the module name and logger and returns the node that
        /// AddModule then checks for REPOSITORY.
        /// </summary>
        private static XmlNode ReadModule(String moduleName, Stream moduleData)
        {
            return XmlUtils.LoadXml(moduleData, moduleName, log);
        }

        /// <summary>
        /// Strips a leading "Module" prefix from the storage name. For example, "ModuleSales"
        /// becomes a module named "Sales", while "Groups" keeps its name unchanged.
        /// </summary>
        private static RepositoryModule CreateModule(string moduleName)
        {
            return moduleName.StartsWith("Module")
                       ? new RepositoryModule(moduleName.Remove(0, "Module".Length))
                       : new RepositoryModule(moduleName);
        }

        /// <summary>
        /// Добавление модуля в репозиторий
        /// </summary>
        /// <param name="moduleName">Имя модуля</param>
        /// <param name="moduleXml">Xml с описанием модуля</param>
        public IRepositoryModule AddModule(String moduleName, XmlNode moduleXml)
        {
            // The module is built from its name first. Its content then comes from the OBJECTS and
            // GROUPS sections under the REPOSITORY root.
            RepositoryModule result = CreateModule(moduleName);

            // The root element must be REPOSITORY. This check runs before anything is added to the
            // repository.
            XmlUtils.CheckNode(moduleXml, "REPOSITORY", log);
            // Links the new module to the shared repository only for the time its sections are
            // parsed. The link is cleared again before the module is added.
            result.Repository = repository;

            // Each child of the root must be OBJECTS or GROUPS. Any other element aborts the whole
            // module with RepositoryLoadingException, and a module that is already partly parsed
            // is not added.
            foreach (XmlNode child in moduleXml.ChildNodes)
                switch (child.Name)
                {
                    case "OBJECTS":
                        {
                            // Entities go into this module. The root's "version" attribute, read
                            // as a Guid, becomes the module's VersionID.
                            LoadXmlEntities(child, result);
                            Guid versionID = GetModuleVersion(moduleXml);
                            result.VersionID = versionID;
                        }
                        break;
                    case "GROUPS":
                        {
                            // Groups always go into the repository's GlobalGroup, whatever the
                            // module is named. The same root "version" value is stored as the
                            // repository's GroupsVersionID. A module that has both sections sets
                            // both values.
                            LoadXmlGroups(child, repository.GlobalGroup);
                            Guid versionID = GetModuleVersion(moduleXml);
                            repository.GroupsVersionID = versionID;
                        }
                        break;
                    default:
                        throw new RepositoryLoadingException(
                            "Неожиданный узел '" + child.Name + "'в репозитории - ожидались сущности и группы", log);
                }
            // Drops the temporary link set before the sections were parsed, now that parsing is
            // finished.
            result.Repository = null;

            // Modules whose names start with "Groups" are never added to the repository. Any
            // entities such a module parsed are only listed in a warning and then discarded.
            if (!moduleName.StartsWith("Groups"))
            {
                var genRepositoryType = moduleXml.Attributes["GenerationRepository"];

                GenerationRepositoryEnum genRepositoryEnum;

                // A missing GenerationRepository attribute means GenerationClient. When the
                // attribute is present, its value goes through TryParse into the enum that is
                // passed on to repository.AddModule.
                if (genRepositoryType == null)
                    genRepositoryEnum = GenerationRepositoryEnum.GenerationClient;
                else
                    genRepositoryType.Value.TryParse(true, out genRepositoryEnum);

                repository.AddModule(result, genRepositoryEnum);
            }
            else
                if (result.Entities.Count > 0)
                    log.WarnFormat("AddModule. Group module contains entities, they will be discarded: [{0}]",
                        String.Join(",", result.Entities.Select(e => e.Name)));

            // Returns the module object even for a groups module that was not added to the
            // repository.
            return result;
        }


        /// <summary>
        /// Reads the "version" attribute of the REPOSITORY root and converts it with GetGuid.
        /// Modules and the group data both use this one value.
        /// </summary>
        private static Guid GetModuleVersion(XmlNode repositoryRoot)
        {
            return XmlUtils.GetAttribute(repositoryRoot, "version", log).GetGuid();
        }

        #region Группы

        /// <summary>
        /// Each child is loaded as a GROUP into the given Groups. UpdateStructure runs once, after
        /// every group and its includes have been added, so it sees the complete set of groups in
        /// this section.
        /// </summary>
        private void LoadXmlGroups(XmlNode parent, Groups groups)
        {
            log.Debug("Метод LoadXmlGroups(), вход");
            foreach (XmlNode child in parent.ChildNodes)
                LoadXmlGroup(child, groups);
            groups.UpdateStructure();
            log.Debug("Метод LoadXmlGroups(), выход");
        }

        /// <summary>
        /// A GROUP needs a "name" attribute, and AddGroup creates the group from it. Its children
        /// may only be INCLUDES or DEFAULTMEMBERTYPES; anything else throws.
        /// </summary>
        private void LoadXmlGroup(XmlNode parent, Groups groups)
        {
            log.Debug("Метод LoadXmlGroup(), вход");
            XmlUtils.CheckNode(parent, "GROUP", log);

            Group groupTo = groups.AddGroup(XmlUtils.GetRequiredAttribute(parent, "name", log));

            foreach (XmlNode child in parent.ChildNodes)
                switch (child.Name)
                {
                    case "INCLUDES":
                        LoadXmlIncludes(child, groupTo);
                        break;
                    case "DEFAULTMEMBERTYPES":
                        LoadXmlDefaultMembertypes(child, groupTo);
                        break;
                    default:
                        throw new RepositoryLoadingException("Неожиданный узел '" + child.Name +
                                                             "'под узлом группы в репозитории", log);
                }
            log.Debug("Метод LoadXmlGroup(), выход");
        }

        /// <summary>
        /// Each child must be INCLUDE with a required "subgroup" attribute. The subgroup is added
        /// by name, in document order.
        /// </summary>
        private void LoadXmlIncludes(XmlNode parent, Group group)
        {
            log.Debug("Метод LoadXmlIncludes(), вход");
            foreach (XmlNode child in parent.ChildNodes)
            {
                XmlUtils.CheckNode(child, "INCLUDE", log);
                log.Debug("Добавляется подгруппа");
                group.AddSubGroup(XmlUtils.GetRequiredAttribute(child, "subgroup", log));
            }
            log.Debug("Метод LoadXmlIncludes(), выход");
        }

        /// <summary>
        /// Each child must be DEFAULTMEMBERTYPE with a required "name" attribute. The repository is
        /// passed along with the name to AddDefaultMemberType.
        /// </summary>
        private void LoadXmlDefaultMembertypes(XmlNode parent, Group group)
        {
            log.Debug("Метод LoadXmlDefaultMembertypes(), вход");
            foreach (XmlNode child in parent.ChildNodes)
            {
                XmlUtils.CheckNode(child, "DEFAULTMEMBERTYPE", log);
                log.Debug("Добавляется DefaultMemberType");
                group.AddDefaultMemberType(XmlUtils.GetRequiredAttribute(child, "name", log), repository);
            }
            log.Debug("Метод LoadXmlDefaultMembertypes(), выход");
        }

        #endregion

        #region Сущности

        /// <summary>
        /// Feeds every child of OBJECTS to LoadXmlEntity, which skips UPDATE elements and requires
        /// OBJECT for everything else.
        /// </summary>
        private void LoadXmlEntities(XmlNode parent, RepositoryModule module)
        {
            log.Debug("Метод LoadXmlEntities(), вход");
            foreach (XmlNode child in parent.ChildNodes)
            {
                LoadXmlEntity(child, module);
            }
            log.Debug("Метод LoadXmlEntities(), выход");
        }

        private void LoadXmlEntity(XmlNode parent, RepositoryModule module)
        {
            log.Debug("Метод LoadXmlEntity(), вход");
            // UPDATE elements are matched by LocalName and skipped without being read, so they
            // never reach the OBJECT check below.
            if (parent.LocalName=="UPDATE")
            {
                log.Debug("LoadXmlEntity. UPDATE element skipped");
                return;
            }
            XmlUtils.CheckNode(parent, "OBJECT", log);
            // Создается репозиторная сущность
            Entity newEntity =
                module.AddEntity(XmlUtils.GetRequiredAttribute(parent, "name", log),
                                 XmlUtils.GetBoolAttribute(parent, "abstract", log),
                                 XmlUtils.GetAttribute(parent, "table", log),
                                 XmlUtils.GetAttribute(parent, "alias", log),
                                 XmlUtils.GetAttribute(parent, "view", log),
                                 XmlUtils.GetAttribute(parent, "parent", log),
                                 XmlUtils.GetAttribute(parent, "caption", log),
                                 XmlUtils.GetAttribute(parent, "typeCategory", log),
                                 XmlUtils.GetAttribute(parent, "type", log),
                                 XmlUtils.GetBoolAttribute(parent, "locable", log),
                                 XmlUtils.GetBoolAttribute(parent, "tableOwner", log),
                                 XmlUtils.GetEnumAttribute<MemberUsage>(parent, "usage", MemberUsage.Default, log));

            // Each section of an entity is dispatched by element name, and any name not listed
            // here throws. FIELDS is walked twice: once for FIELD nodes and once for VIEWFIELD
            // nodes, and each pass ignores the other kind. JOINS is accepted and left unread.
            foreach (XmlNode child in parent.ChildNodes)
                switch (child.Name)
                {
                    case "FIELDS":
                        LoadXmlFields(child, newEntity);
                        LoadXmlViewFields(child, newEntity);
                        break;
                    case "REFERENCES":
                        LoadXmlReferences(child, newEntity);
                        break;
                    case "CHILDS":
                        LoadXmlChilds(child, newEntity);
                        break;
                    case "CONSTRAINTS":
                        newEntity.Constraint = LoadXmlConstraintTree(child);
                        break;
                    case "RIGHTCONSTRAINTS":
                        // An empty RIGHTCONSTRAINTS element is mapped to
                        // Constraint.EmptyConstraint instead of being passed to the constraint
                        // loader. A non-empty one is loaded like CONSTRAINTS.
                        if (child.ChildNodes.Count == 0)
                            newEntity.RightConstraint = Constraint.EmptyConstraint;
                        else
                            newEntity.RightConstraint = LoadXmlConstraintTree(child);
                        break;
                    case "METHODS":
                        LoadXmlMethods(child, newEntity);
                        break;
                    case "OVERLAYS":
                        LoadXmlOverlays(child, newEntity);
                        break;
                    case "JOINS":
                        break;
                    default:
                        throw new RepositoryLoadingException("Неожиданный узел '" + child.Name +
                                                             "'под узлом сущности в репозитории", log);
                }
            log.Debug("Метод LoadXmlEntity(), выход");
        }

        /// <summary>
        /// Builds every METHOD child and then sets its caption. It throws on a method name that the
        /// entity already has, so the duplicate is never passed to AddMethod and loading stops
        /// there.
        /// </summary>
        private void LoadXmlMethods(XmlNode methodsNode, Entity entity)
        {
            log.Debug("Метод LoadXmlMethods(), вход");
            foreach (XmlNode methodNode in methodsNode.ChildNodes)
            {
                // The switch below either assigns this variable or throws, so the calls after it
                // always have a built method.
                EntityMethod method = null;
                switch (methodNode.Name)
                {
                    case "METHOD":
                        method = LoadXmlAnyMethod(methodNode, entity);
                        break;
                    default:
                        throw new RepositoryLoadingException(log,
                                                             "Неожиданный узел [{0}] в репозитории - ожидался метод",
                                                             methodNode.Name);
                }

                method.SetCaption(XmlUtils.GetAttribute(methodNode, "caption", log));

                if (entity.GetMethod(method.Name) != null)
                    throw new RepositoryLoadingException(log, "Дубликат метода [{0}] в репозитории", method.Name);

                entity.AddMethod(method);
            }
            log.Debug("Метод LoadXmlMethods(), выход");
        }

        /// <summary>
        /// Name is required. The return type defaults to "VOID" before ExtendedDataType.Parse, and
        /// usage defaults to MemberUsage.Default. Child nodes are matched by LocalName, unlike the
        /// Name-based switches elsewhere in this class.
        /// </summary>
        private EntityMethod LoadXmlAnyMethod(XmlNode methodNode, Entity entity)
        {
            string methodName = XmlUtils.GetRequiredAttribute(methodNode, "name", log);
            var returnType = ExtendedDataType.Parse(XmlUtils.GetDefaultAttribute(methodNode, "returnType", "VOID", log));
            var usage = XmlUtils.GetEnumAttribute<MemberUsage>(methodNode, "usage", MemberUsage.Default, log);
            var result = new EntityMethod(entity, methodName, returnType, usage, null);

            foreach (XmlNode node in methodNode.ChildNodes)
                switch (node.LocalName)
                {
                    // An SP child is accepted and nothing is read from it. PARAMETERS is the only
                    // child whose content is loaded.
                    case "SP":
                        break;
                    case "PARAMETERS":
                        LoadXmlMethodParameters(node, result);
                        break;
                    default:
                        throw new RepositoryLoadingException(log,
                                                             "Неожиданный узел [{0}] в репозитории - ожидался SP или PARAMETERS",
                                                             node.Name);
                }
            return result;
        }

        /// <summary>
        /// Every child must be PARAMETER, and parameters are added to the method in document order.
        /// </summary>
        private void LoadXmlMethodParameters(XmlNode methodNode, EntityMethod method)
        {
            foreach (XmlNode node in methodNode.ChildNodes)
                switch (node.LocalName)
                {
                    case "PARAMETER":
                        LoadXmlMethodParameter(node, method);
                        break;
                    default:
                        throw new RepositoryLoadingException(log,
                                                             "Неожиданный узел [{0}] в репозитории - ожидался PARAMETER",
                                                             node.Name);
                }
        }

        /// <summary>
        /// Name and type are required, and "required" is read as a bool. Direction defaults to
        /// ParameterDirection.Input when the attribute is absent, and the type string is parsed
        /// with ExtendedDataType.Parse.
        /// </summary>
        private void LoadXmlMethodParameter(XmlNode parameterNode, EntityMethod method)
        {
            bool required = XmlUtils.GetBoolAttribute(parameterNode, "required", log);
            string name = XmlUtils.GetRequiredAttribute(parameterNode, "name", log);
            var direction = XmlUtils.GetEnumAttribute<ParameterDirection>(
                parameterNode, "direction", ParameterDirection.Input, log);
            var type = ExtendedDataType.Parse(XmlUtils.GetRequiredAttribute(parameterNode, "type", log));

            var parameter = new MethodParameter(name, direction, type, required);
            method.AddParameter(parameter);
        }

        /// <summary>
        /// Picks the fallback group passed to GetValue for a node's "group" attribute. typeName is
        /// the element kind, such as "FIELD" or "CHILD". If Groups.TypeDefaultGroup has that kind
        /// as a key, the fallback is GlobalGroup's default member type for it; otherwise the
        /// fallback is an empty string.
        /// </summary>
        private string GetGroup(XmlNode node, string typeName)
        {
            return repository.Groups.TypeDefaultGroup.ContainsKey(typeName)
                       ? XmlUtils.GetAttribute(node, "group", log).GetValue(
                           repository.GlobalGroup.GetDefaultMemberType(typeName))
                       : XmlUtils.GetAttribute(node, "group", log).GetValue(String.Empty);
        }

        #region Атрибуты

        /// <summary>
        /// Обрабатывает все узлы FIELD
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlFields(XmlNode parent, Entity entity)
        {
            // Only FIELD children are handled here; CheckNode without a logger just returns
            // whether the name matches, so VIEWFIELD and other nodes pass through silently.
            // fieldName and type are required, width and keyNumber default to 0, and visibleIndex
            // is kept as a string.
            log.Debug("Метод LoadXmlFields(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (XmlUtils.CheckNode(node, "FIELD"))
                {
                    log.Debug("Добавляется атрибут");
                    // A missing or empty sort value is allowed for fields and gives
                    // SortModes.None.
                    SortModes sortMode = getSortMode(node, true);
                    string typeStr = XmlUtils.GetRequiredAttribute(node, "type", log);
                    DataTypes type = DataTypesConverter.Parse(typeStr);
                    Attribute attr =
                        entity.AddAttribute(XmlUtils.GetRequiredAttribute(node, "fieldName", log), type,
                                            GetGroup(node, "FIELD"),
                                            XmlUtils.GetAttribute(node, "column", log),
                                            XmlUtils.GetBoolAttribute(node, "modelPK", log),
                                            XmlUtils.GetBoolAttribute(node, "databasePK", log),
                                            XmlUtils.GetBoolAttribute(node, "required", log),
                                            XmlUtils.GetBoolAttribute(node, "calculated", log),
                                            XmlUtils.GetAttribute(node, "createRole", log),
                                            XmlUtils.GetAttribute(node, "updateRole", log),
                                            sortMode,
                                            XmlUtils.GetAttribute(node, "caption", log),
                                            XmlUtils.GetAttribute(node, "format", log),
                                            XmlUtils.GetIntAttribute(node, "width", 0, log),
                                            XmlUtils.GetAttribute(node, "visibleIndex", log),
                                            XmlUtils.GetAttribute(node, "length", log),
                                            XmlUtils.GetIntAttribute(node, "keyNumber", 0, log),
                                            XmlUtils.GetAttribute(node, "autoSearchIndex", log));

                    // Runs after the attribute exists, because the ENUM check depends on the
                    // parsed attribute type.
                    LoadXmlEnumForAttribute(node, attr);
                }
            }
            log.Debug("Метод LoadXmlFields(), выход");
        }

        /// <summary>
        /// Загружает атрибуты узла VIEWFIELDS
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlViewFields(XmlNode parent, Entity entity)
        {
            // The second pass over FIELDS, handling only VIEWFIELD nodes. A "switch" kind builds a
            // switch attribute. Any other non-empty kind logs a warning and is loaded as a plain
            // view attribute, and a missing kind gives a plain one without a warning.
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
        /// Обрабатывает атрибуты типа switch
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadViewSwitchAttribute(XmlNode parent, Entity entity)
        {
            log.Debug("Метод LoadViewSwitchAttribute(), вход");

            // A switch view field must have a SWITCH element as its first child. Only that first
            // child is examined; any later siblings are never read.
            if (!parent.HasChildNodes)
                throw new RepositoryLoadingException(log, "Ожидался элемент типа {0}", "SWITCH");

            XmlNode child = parent.FirstChild;
            if (!XmlUtils.CheckNode(child, "SWITCH"))
                throw new RepositoryLoadingException(log, "Ожидался элемент типа {0}", "SWITCH");

            // The type comes from the VIEWFIELD node itself, while switchField and defaultValue
            // come from the SWITCH element.
            string typeStr = XmlUtils.GetRequiredAttribute(parent, "type", log);
            DataTypes type = DataTypesConverter.Parse(typeStr);
            string defaultValue = null;
            // defaultValue is matched with InvariantCultureIgnoreCase, so "DefaultValue" also
            // counts. When the attribute is absent, the default value stays null.
            XmlAttribute attr = child.Attributes.Cast<XmlAttribute>()
                .FirstOrDefault(x => String.Compare(x.Name, "defaultValue", StringComparison.InvariantCultureIgnoreCase) == 0);
            if (attr != null)
                defaultValue = attr.Value;
            // visibleIndex defaults to -1 and width to 0. Group, column and caption are read from
            // the VIEWFIELD node, just as for plain view attributes.
            ViewSwitchAttribute viewAttr = new ViewSwitchAttribute(entity,
                                                                   XmlUtils.GetRequiredAttribute(parent, "fieldName",
                                                                                                 log),
                                                                   type,
                                                                   XmlUtils.GetRequiredAttribute(child, "switchField",
                                                                                                 log)
                                                                   , defaultValue,
                                                                   GetGroup(parent, "VIEWFIELD"),
                                                                   XmlUtils.GetAttribute(parent, "column", log),
                                                                   XmlUtils.GetIntAttribute(parent, "visibleIndex", -1,
                                                                                            log),
                                                                   XmlUtils.GetIntAttribute(parent, "width", 0, log),
                                                                   XmlUtils.GetAttribute(parent, "caption", log));
            log.Debug("LoadViewSwitchAttribute, загружаем пары ключ-значение");

            // Every child of SWITCH must be VALUE. Each data/value pair is read with the overload
            // that takes no logger and added in document order.
            foreach (XmlNode childNode in child.ChildNodes)
            {
                if (!XmlUtils.CheckNode(childNode, "VALUE"))
                    throw new RepositoryLoadingException(log, "Ожидался элемент типа {0}", "VALUE");

                String data = XmlUtils.GetAttribute(childNode, "data");
                String value = XmlUtils.GetAttribute(childNode, "value");

                viewAttr.AddSwitchPair(data, value);
            }

            // The switch attribute is added to the entity only after all its pairs are loaded, so
            // a bad VALUE throws before the entity gains a half-built attribute.
            entity.AddViewAttribute(viewAttr);

            log.Debug("Метод LoadViewSwitchAttribute(), выход");
        }

        /// <summary>
        /// Обрабатывает все атрибуты кроме switch
        /// </summary>
        /// <param name="node"></param>
        /// <param name="entity"></param>
        private void LoadViewDefaultAttribute(XmlNode node, Entity entity)
        {
            // Builds a plain view attribute from the required fieldName and type. visibleIndex
            // defaults to -1 and width to 0, and the attribute is then added to the entity.
            log.Debug("Метод LoadViewDefaultAttribute(), вход");
            string typeStr = XmlUtils.GetRequiredAttribute(node, "type", log);
            DataTypes type = DataTypesConverter.Parse(typeStr);
            IViewAttribute viewAttr = new ViewAttribute(entity,
                                                        XmlUtils.GetRequiredAttribute(node, "fieldName", log),
                                                        type,
                                                        GetGroup(node, "VIEWFIELD"),
                                                        XmlUtils.GetAttribute(node, "column", log),
                                                        XmlUtils.GetIntAttribute(node, "visibleIndex", -1, log),
                                                        XmlUtils.GetIntAttribute(node, "width", 0, log),
                                                        XmlUtils.GetAttribute(node, "caption", log));
            entity.AddViewAttribute(viewAttr);
            log.Debug("Метод LoadViewDefaultAttribute(), выход");
        }

        /// <summary>
        /// Обработка перечислимого типа данных атрибута
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="attribute"></param>
        private void LoadXmlEnumForAttribute(XmlNode parent, Attribute attribute)
        {
            log.Debug("Метод LoadXmlEnumForAttribute(), вход");
            // An ENUM attribute must have exactly one child node, and that child must be an ENUM
            // element holding the values.
            if (attribute.Type == DataTypes.ENUM)
            {
                if (parent.ChildNodes.Count != 1)
                    throw new XmlLoadingException("Ожидался ровно один узел ENUM", log);

                foreach (XmlNode childNode in parent.ChildNodes)
                {
                    XmlUtils.CheckNode(childNode, "ENUM", log);
                    LoadXmlValiesFromEnum(childNode, attribute);
                }
            }
            else
            {
                // For any non-ENUM type, an ENUM child is an error; other children are ignored.
                // For example, a field of another type with an ENUM child throws
                // XmlLoadingException with the attribute's type in the message.
                foreach (XmlNode childNode in parent.ChildNodes)
                {
                    if (XmlUtils.CheckNode(childNode, "ENUM"))
                        throw new XmlLoadingException("Тип атрибута должен быть ENUM;  Тип данного атрибута : " + attribute.Type, log);
                }
            }
            log.Debug("Метод LoadXmlEnumForAttribute(), выход");
        }

        /// <summary>
        /// An ENUM element with no children throws. Otherwise each child is passed to LoadXmlValue,
        /// which requires it to be VALUE.
        /// </summary>
        private void LoadXmlValiesFromEnum(XmlNode parent, Attribute attribute)
        {
            log.Debug("Метод LoadXmlValiesFromEnum(), вход");
            if (parent.ChildNodes.Count < 1)
                throw new XmlLoadingException("Ожидалось один или больше узлов VALUE", log);

            foreach (XmlNode childNode in parent.ChildNodes)
            {
                LoadXmlValue(childNode, attribute);
            }
            log.Debug("Метод LoadXmlValiesFromEnum(), выход");
        }

        /// <summary>
        /// intValue is required and passed on as a string without being converted here. stringValue
        /// and resName are optional, and all three go to AddEnumValue.
        /// </summary>
        private void LoadXmlValue(XmlNode parent, Attribute attribute)
        {
            log.Debug("Метод LoadXmlValue(), вход");

            XmlUtils.CheckNode(parent, "VALUE", log);

            string intValue = XmlUtils.GetRequiredAttribute(parent, "intValue", log);
            string stringValue = XmlUtils.GetAttribute(parent, "stringValue", log);
            string resName = XmlUtils.GetAttribute(parent, "resName", log);

            attribute.AddEnumValue(intValue, stringValue, resName);
            log.Debug("Метод LoadXmlValue(), выход");
        }

        /// <summary>
        /// Maps the "sort" attribute: "+" gives Ascending and "-" gives Descending. An empty value
        /// gives None only when enableNone is true; otherwise it throws, and any other text throws
        /// as an unknown sort mode. Fields, linked attributes and details pass true, while SORT
        /// entries pass false.
        /// </summary>
        private SortModes getSortMode(XmlNode node, bool enableNone)
        {
            string mode = XmlUtils.GetAttribute(node, "sort", log);
            switch (mode)
            {
                case "":
                    if (enableNone)
                        return SortModes.None;
                    throw new RepositoryLoadingException("Не указана сортировка", log);
                case "+":
                    return SortModes.Ascending;
                case "-":
                    return SortModes.Descending;
                default:
                    throw new RepositoryLoadingException("Неизвестный вид сортировки '" + mode + "'", log);
            }
        }

        #endregion

        #region Ссылки

        /// <summary>
        /// Обработка списка ссылок
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlReferences(XmlNode parent, Entity entity)
        {
            // The element name is checked again here, then every child is handed to
            // LoadXmlReference, which requires REFERENCE.
            log.Debug("Метод LoadXmlReferences(), вход");
            XmlUtils.CheckNode(parent, "REFERENCES", log);

            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlReference(node, entity);
            }
            log.Debug("Метод LoadXmlReferences(), выход");
        }

        /// <summary>
        /// Обработка ссылки
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlReference(XmlNode parent, Entity entity)
        {
            // fieldName is required and keyNumber defaults to 0. The target "object" and the other
            // text attributes are optional and passed as read.
            log.Debug("Метод LoadXmlReference(), вход");
            XmlUtils.CheckNode(parent, "REFERENCE", log);
            var name = XmlUtils.GetRequiredAttribute(parent, "fieldName", log);

            ReferenceAttribute refAttr =
                entity.AddReference(name, GetGroup(parent, "REFERENCE"),
                                    XmlUtils.GetAttribute(parent, "column", log),
                                    XmlUtils.GetBoolAttribute(parent, "modelPK", log),
                                    XmlUtils.GetBoolAttribute(parent, "databasePK", log),
                                    XmlUtils.GetBoolAttribute(parent, "required", log),
                                    XmlUtils.GetBoolAttribute(parent, "calculated", log),
                                    XmlUtils.GetAttribute(parent, "createRole", log),
                                    XmlUtils.GetAttribute(parent, "updateRole", log),
                                    XmlUtils.GetAttribute(parent, "object", log),
                                    XmlUtils.GetAttribute(parent, "visibleIndex", log),
                                    XmlUtils.GetAttribute(parent, "length", log),
                                    XmlUtils.GetIntAttribute(parent, "keyNumber", 0, log),
                                    XmlUtils.GetAttribute(parent, "autoSearchIndex", log));
            // Every child of a REFERENCE is treated as a LINKEDATTRIBUTES block, so any other
            // child element makes CheckNode fail.
            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlLinkedAttributes(node, refAttr);
            }

            log.Debug("Метод LoadXmlReference(), выход");
        }

        /// <summary>
        /// Загружает атрибуты узла LINKEDATTRIBUTES
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="reference"></param>
        private void LoadXmlLinkedAttributes(XmlNode parent, ReferenceAttribute reference)
        {
            // Each child must be LINKEDATTRIBUTE and is added to the reference in document order.
            log.Debug("Метод LoadXmlLinkedAttributes(), вход");
            XmlUtils.CheckNode(parent, "LINKEDATTRIBUTES", log);

            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlLinkedAttribute(node, reference);
            }
            log.Debug("Метод LoadXmlLinkedAttributes(), выход");
        }

        /// <summary>
        /// Загружает атрибут узла LINKEDATTRIBUTE
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="reference"></param>
        private void LoadXmlLinkedAttribute(XmlNode parent, ReferenceAttribute reference)
        {
            // name and attributeName are required, width defaults to 0, and a missing sort gives
            // SortModes.None.
            log.Debug("Метод LoadXmlLinkedAttribute(), вход");
            XmlUtils.CheckNode(parent, "LINKEDATTRIBUTE", log);
            SortModes sortMode = getSortMode(parent, true);

            reference.AddLinkedAttribute(XmlUtils.GetRequiredAttribute(parent, "name", log),
                                         GetGroup(parent, "LINKEDATTRIBUTE"),
                                         XmlUtils.GetRequiredAttribute(parent, "attributeName", log), sortMode,
                                         XmlUtils.GetAttribute(parent, "caption", log),
                                         XmlUtils.GetAttribute(parent, "format", log),
                                         XmlUtils.GetIntAttribute(parent, "width", 0, log),
                                         XmlUtils.GetAttribute(parent, "sqlFormat", log),
                                         XmlUtils.GetAttribute(parent, "createRole", log),
                                         XmlUtils.GetAttribute(parent, "updateRole", log),
                                         XmlUtils.GetAttribute(parent, "visibleIndex", log),
                                         XmlUtils.GetAttribute(parent, "autoSearchIndex", log));

            log.Debug("Метод LoadXmlLinkedAttribute(), выход");
        }

        #endregion

        #region Связи

        /// <summary>
        /// Разбор связей сущности
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="entity"></param>
        private void LoadXmlChilds(XmlNode parent, Entity entity)
        {
            // CHILD adds a one-to-many child with an optional parentRef. CHILDMANY2MANY adds a
            // many-to-many child that requires linkEntity, parentRef and toRef. Both require name
            // and class, default preload to PreloadMode.None and defaultLoadMode to Load combined
            // with Save, and any other element throws.
            log.Debug("Метод LoadXmlChilds(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                Child repositoryChild;
                switch (node.Name)
                {
                    case "CHILD":
                        repositoryChild = entity.AddOne2ManyChild(XmlUtils.GetRequiredAttribute(node, "name", log),
                                                                  GetGroup(node, "CHILD"),
                                                                  XmlUtils.GetRequiredAttribute(node, "class", log),
                                                                  XmlUtils.GetAttribute(node, "viewOperation", log),
                                                                  XmlUtils.GetAttribute(node, "parentRef", log),
                                                                  XmlUtils.GetBoolAttribute(node, "aggr", log),
                                                                  XmlUtils.GetBoolAttribute(node, "modifies", log),
                                                                  XmlUtils.GetEnumAttribute(node, "preload",
                                                                                            PreloadMode.None, log),
                                                                  XmlUtils.GetEnumAttribute(node, "defaultLoadMode",
                                                                                            GroupAttributes.Load | GroupAttributes.Save,
                                                                                            log));
                        break;
                    case "CHILDMANY2MANY":
                        repositoryChild = entity.AddMany2ManyChild(XmlUtils.GetRequiredAttribute(node, "name", log),
                                                                   GetGroup(node, "CHILDMANY2MANY"),
                                                                   XmlUtils.GetRequiredAttribute(node, "class", log),
                                                                   XmlUtils.GetAttribute(node, "viewOperation", log),
                                                                   XmlUtils.GetRequiredAttribute(node, "linkEntity",
                                                                                                 log),
                                                                   XmlUtils.GetRequiredAttribute(node, "parentRef",
                                                                                                 log),
                                                                   XmlUtils.GetRequiredAttribute(node, "toRef", log),
                                                                   XmlUtils.GetBoolAttribute(node, "aggr", log),
                                                                   XmlUtils.GetBoolAttribute(node, "modifies", log),
                                                                   XmlUtils.GetEnumAttribute(node, "preload",
                                                                                             PreloadMode.None, log),
                                                                   XmlUtils.GetEnumAttribute(node, "defaultLoadMode",
                                                                                             GroupAttributes.Load | GroupAttributes.Save,
                                                                                             log));
                        break;
                    default:
                        throw new RepositoryLoadingException("Неожиданный узел '" + node.Name +
                                                             "'в репозитории - ожидались дочерние отношения",
                                                             log);
                }
                // The caption and nested content are applied the same way to both kinds, after the
                // child object has been created.
                repositoryChild.InternalCaption = XmlUtils.GetAttribute(node, "caption", log);
                LoadXmlChildContent(node, repositoryChild);
            }
            log.Debug("Метод LoadXmlChilds(), выход");
        }

        /// <summary>
        /// The content of a child relation may only contain CONSTRAINTS, ORDER or DETAILS; any
        /// other element throws.
        /// </summary>
        private void LoadXmlChildContent(XmlNode parent, Child repositoryChild)
        {
            log.Debug("Метод LoadXmlChildContent(), вход");

            foreach (XmlNode node in parent.ChildNodes)
                switch (node.Name)
                {
                    case "CONSTRAINTS":
                        repositoryChild.Constraint = LoadXmlConstraintTree(node);
                        break;
                    case "ORDER":
                        LoadXmlSorts(node, repositoryChild);
                        break;
                    case "DETAILS":
                        LoadXmlDetailsAttributes(node, repositoryChild);
                        break;
                    default:
                        throw new RepositoryLoadingException("Неожиданный узел '" + node.Name +
                                                             "'в репозитории - ожидались сущности и группы",
                                                             log);
                }
            log.Debug("Метод LoadXmlChildContent(), выход");
        }

        /// <summary>
        /// Each child must be SORT with a required field. Sort is passed with enableNone false, so
        /// a SORT without a "+" or "-" sort value throws. Sortings are added in document order.
        /// </summary>
        private void LoadXmlSorts(XmlNode parent, Child repositoryChild)
        {
            log.Debug("Метод LoadXmlSorts(), вход");
            foreach (XmlNode node in parent.ChildNodes)
            {
                log.Debug("Добавляется сортировка");
                XmlUtils.CheckNode(node, "SORT", log);
                repositoryChild.AddSorting(XmlUtils.GetRequiredAttribute(node, "field", log), getSortMode(node, false));
            }
            log.Debug("Метод LoadXmlSorts(), выход");
        }

        /// <summary>
        /// Re-checks the DETAILS name, then passes every child to LoadXmlDetailAttribute.
        /// </summary>
        private void LoadXmlDetailsAttributes(XmlNode parent, Child repositoryChild)
        {
            log.Debug("Метод LoadXmlDetailsAttributes(), вход");
            XmlUtils.CheckNode(parent, "DETAILS", log);

            foreach (XmlNode node in parent.ChildNodes)
            {
                LoadXmlDetailAttribute(node, repositoryChild);
            }
            log.Debug("Метод LoadXmlDetailsAttributes(), выход");
        }

        private void LoadXmlDetailAttribute(XmlNode parent, Child repositoryChild)
        {
            log.Debug("Метод LoadXmlDetailAttribute(), вход");
            // DETAIL entries are only read for many-to-many children. Under a one-to-many child,
            // every node in DETAILS is skipped without any check.
            Many2ManyChild manyRepChild = repositoryChild as Many2ManyChild;
            if (manyRepChild != null)
            {
                XmlUtils.CheckNode(parent, "DETAIL", log);
                // A missing sort gives SortModes.None. name and attributeName are required, and
                // linkPK is read as a bool.
                SortModes sortMode = getSortMode(parent, true);

                manyRepChild.AddDetailAttribute(XmlUtils.GetRequiredAttribute(parent, "name", log),
                                                GetGroup(parent, "DETAIL"),
                                                XmlUtils.GetRequiredAttribute(parent, "attributeName", log), sortMode,
                                                XmlUtils.GetAttribute(parent, "caption", log),
                                                XmlUtils.GetAttribute(parent, "format", log),
                                                XmlUtils.GetIntAttribute(parent, "width", 0, log),
                                                XmlUtils.GetAttribute(parent, "sqlFormat", log),
                                                XmlUtils.GetAttribute(parent, "createRole", log),
                                                XmlUtils.GetAttribute(parent, "updateRole", log),
                                                XmlUtils.GetAttribute(parent, "visibleIndex", log),
                                                XmlUtils.GetBoolAttribute(parent, "linkPK", log),
                                                XmlUtils.GetAttribute(parent, "autoSearchIndex", log));
            }
            log.Debug("Метод LoadXmlDetailAttribute(), выход");
        }

        #endregion

        /// <summary>
        /// Only FIELD children are read here, and any other node is skipped silently. fieldName is
        /// required and visibleIndex defaults to -1. createRole and updateRole fall back to null
        /// when absent.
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
                        /* this attrName. */ XmlUtils.GetRequiredAttribute(node, "fieldName", log),
                        /* caption     */XmlUtils.GetAttribute(node, "caption", log),
                        /* visibleIndex */ XmlUtils.GetIntAttribute(node, "visibleIndex", -1, log),
                        /* createRole  */ XmlUtils.GetDefaultAttribute(node, "createRole", null, log),
                        /* updateRole  */ XmlUtils.GetDefaultAttribute(node, "updateRole", null, log)
                                      );
                }
            }
            log.Debug("LoadXmlOverlays, выход");
        }

        #region Constraint

        /// <summary>
        /// Constraint parsing for both entities and child relations is delegated to
        /// ConstraintLoader.LoadRepositoryConstraints.
        /// </summary>
        private IConstraint LoadXmlConstraintTree(XmlNode node)
        {
            return ConstraintLoader.LoadRepositoryConstraints(node);
        }

        #endregion

        #endregion

        /// <summary>
        /// An empty or missing RepositoryModulesPath setting means the application's base
        /// directory. Otherwise the setting is combined with the local settings root for the
        /// product and version; if the setting is an absolute path, Path.Combine returns it
        /// unchanged.
        /// </summary>
        public static string GetDefaultModulesPath(string productName, string applicationVersion)
        {
            string modulesPath = AppSettingsHelper.GetAppSettingsString("RepositoryModulesPath", string.Empty, true);
            if (string.IsNullOrEmpty(modulesPath))
                return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

            return Path.Combine(AppSettingsHelper.GetLocalSettingsRootPath(productName, applicationVersion), modulesPath);
        }

        /// <summary>
        /// A null or empty input gives null rather than an empty list. Empty entries are dropped
        /// before conversion. For example, "3,,7" splits into "3" and "7", and
        /// CommonTools.ConvertToLong turns them into 3 and 7.
        /// </summary>
        public static List<long> GetManyGuidChildList(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;

            string[] items = value.Split(new[] { ManyChildSeparator }, StringSplitOptions.RemoveEmptyEntries);
            return items.Select(s => CommonTools.ConvertToLong(s)).ToList();
        }

        /// <summary>
        /// A null list gives an empty string. Items are joined with the separator, so 3 and 7 give
        /// "3,7", and an empty sequence also gives an empty string.
        /// </summary>
        public static string GetManyChildString(IEnumerable<long> list)
        {
            if (list == null)
                return string.Empty;

            var builder = new StringBuilder();
            foreach (long item in list)
            {
                if (builder.Length > 0)
                    builder.Append(ManyChildSeparator);
                builder.Append(item);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Sorts the keys, joins them with commas, and always appends one more comma followed by
        /// str. For example, keys k1 and k2 with str "&lt;x/&gt;" give "k1,k2,&lt;x/&gt;", and no
        /// keys give ",&lt;x/&gt;". A null list gives an empty string.
        /// </summary>
        public static string GetOneChildString(IEnumerable<CompoundKey> _list, string str)
        {
            if (_list == null)
                return string.Empty;

            // If the argument is already a List<CompoundKey>, that list itself is used, so the
            // caller's list ends up sorted in place.
            List<CompoundKey> keys = _list as List<CompoundKey> ?? _list.ToList();
            keys.Sort();

            // The capacity is only an estimate of about 20 characters per key plus str;
            // StringBuilder grows past it when needed.
            var builder = new StringBuilder(keys.Count * 20 + (str ?? string.Empty).Length + 10);
            for (int i = 0; i < keys.Count; i++)
            {
                if (i != 0)
                    builder.Append(ManyChildSeparator);
                builder.Append(keys[i]);
            }
            builder.Append(ManyChildSeparator);
            builder.Append(str);
            return builder.ToString();
        }

        /// <summary>
        /// Reads a string in the form GetOneChildString produces: comma-separated keys, optionally
        /// followed by XML that starts at the first '&lt;'. tbl is always set to a new DataTable
        /// first, so callers get a non-null table even when the method returns null.
        /// </summary>
        public static List<CompoundKey> GetOneGuidChildList(string value, out DataTable tbl)
        {
            tbl = new DataTable();
            if (string.IsNullOrEmpty(value))
                return null;

            int xmlStart = value.IndexOf('<');
            // A string that starts with '<' has no keys part and gives null.
            if (xmlStart == 0)
                return null;

            string keysPart;
            string xmlPart;
            if (xmlStart > 0)
            {
                keysPart = value.Substring(0, xmlStart);
                xmlPart = value.Substring(xmlStart);
            }
            else
            {
                keysPart = value;
                xmlPart = null;
            }

            // Empty entries are dropped, so the trailing comma left by GetOneChildString adds no
            // key. For example, "k1,k2," gives two keys.
            string[] items = keysPart.Split(new[] { ManyChildSeparator }, StringSplitOptions.RemoveEmptyEntries);
            var result = new List<CompoundKey>(items.Length);
            foreach (string item in items)
                result.Add(CompoundKey.Parse(item));

            if (xmlPart != null)
            {
                // The XML part is read into a DataSet with DTD processing ignored and no resolver.
                // Its first table, if there is one, becomes tbl; otherwise tbl stays the empty
                // table created at the start.
                var dataSet = new DataSet();
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(new StringReader(xmlPart), settings))
                    dataSet.ReadXml(reader);
                if (dataSet.Tables.Count > 0)
                    tbl = dataSet.Tables[0];
                result.Sort();
            }
            else
            {
                // Without XML, tbl gets a single Guid column named ID and one row per key in
                // sorted order, each converted with CommonTools.ConvertTo<Guid>. AcceptChanges
                // then marks those rows as unchanged.
                result.Sort();
                tbl.Columns.Add("ID", typeof(Guid));
                for (int i = 0; i < result.Count; i++)
                    tbl.Rows.Add(CommonTools.ConvertTo<Guid>(result[i]));
                tbl.AcceptChanges();
            }
            return result;
        }
    }
}
