/*
 * Serializes an in-memory repository into XML: one document for the group hierarchy and one per
 * server module for its entity definitions, and can also write them to disk. GetXML builds every
 * document, calling RepositoryGroupToXmlDocument once and RepositoryModuleToXmlDocument for each
 * module. SaveXMLEntity writes one OBJECT element per entity and passes its fields, view fields,
 * references, joins, children, constraints, methods and overlays to dedicated helpers. All helpers
 * append to the XmlDocument handed down, and they share the repository's group tables, which
 * decide whether a member gets a group attribute. The forServer flag adds physical types, join
 * aliases and calculated expressions, and JOINS are written only when it is set.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonConstants;
using TalbeVia.CommonConstants.System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Repository.ParametersProcessor;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Methods;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// Класс - хранитель репозитория. 
    /// </summary>
    public sealed class RepositorySaver
    {
        #region Constructor, Destructor

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="repository">Репозиторий для хранения</param>
        /// <param name="path">Путь сохранения</param>
        public RepositorySaver(IRepository repository, string path)
        {
            // Casts to the concrete RepositoryClass, so any other IRepository implementation
            // throws InvalidCastException here. A null repository passes the cast and is only
            // rejected later, by SaveXML.
            _repository = (RepositoryClass)repository;
		    _modulesPath = path;
        }

	    #endregion

        #region Private members

        /// <summary>
        /// Set once in the constructor. Read by every serializer, through the Repository property
        /// and directly in the group helpers.
        /// </summary>
        private RepositoryClass _repository;

        /// <summary>
        /// Target directory used only by SaveXMLRepository. SaveXmlModules and MakeModulePath take
        /// their directory as a parameter instead.
        /// </summary>
        private readonly string _modulesPath;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// File-name suffix read once from the NewRepository app setting when the class is first
        /// used. MakeModulePath appends it to every file name. A missing setting gives null, which
        /// string concatenation treats as empty.
        /// </summary>
        private static readonly string NewRepositoryConfig = ConfigurationManager.AppSettings["NewRepository"];


        #endregion

        #region Properties

        /// <summary>
        /// Репозиторий для сохранения
        /// </summary>
        private RepositoryClass Repository { get { return _repository; } }

        #endregion

        #region Public methods

        /// <summary>
        /// Записать репозиторий в формате XML
        /// </summary>
        public void SaveXML(bool generateByView, bool forServer)
        {
            log.Debug("Метод SaveXML(), вход");
            // Checks that a repository was supplied before any document is built, so a null
            // repository ends in LoggedException rather than in a failure deep inside
            // serialization.
            if (Repository == null)
		    {
                throw new LoggedException("Репозиторий не существует", log);
            }
            SaveXMLRepository(generateByView, forServer);
            log.Debug("Метод SaveXML(), выход");
        }

        /// <summary>
        /// Builds every document in memory without touching the disk. The result is keyed by name:
        /// Groups for the group document, and each server module's name for its entity document.
        /// </summary>
        public IDictionary<string, XmlDocument> GetXML(bool generateByView, bool forServer)
        {
            log.Debug("Метод GetXML(), вход");
            // SortedList keeps the documents ordered by key. Add throws ArgumentException on a
            // duplicate key, so a module named Groups, or two modules with the same name, cannot
            // both be returned.
            IDictionary<string, XmlDocument> result = new SortedList<string, XmlDocument>();
            // The group and module documents are built with the given forServer argument.
            XmlDocument doc = RepositoryGroupToXmlDocument(forServer);
            // Every returned document gets the same GenerationRepository marker on its root:
            // ForView when generateByView is true, otherwise ForLujkov.
            XmlAttribute generationRepository = doc.CreateAttribute("GenerationRepository");
            if (generateByView)
            {
                generationRepository.InnerText = GenerationRepositoryEnum.ForView.ToString();
            }
            else
            {
                generationRepository.InnerText = GenerationRepositoryEnum.ForLujkov.ToString();
            }
            doc.DocumentElement.Attributes.Append(generationRepository);
            result.Add("Groups", doc);
            // Iterates ServerModules, so the dictionary holds one entry per server module plus the
            // Groups entry.
            foreach (var module in Repository.ServerModules)
            {
                doc = RepositoryModuleToXmlDocument(module, forServer);
                generationRepository = doc.CreateAttribute("GenerationRepository");
                if (generateByView)
                {
                    generationRepository.InnerText = GenerationRepositoryEnum.ForView.ToString();
                }
                else
                {
                    generationRepository.InnerText = GenerationRepositoryEnum.ForLujkov.ToString();
                }
                doc.DocumentElement.Attributes.Append(generationRepository);
                result.Add(module.Name, doc);
            }
            return result;
        }

        public XmlDocument RepositoryGroupToXmlDocument(bool forServer)
        {
            // Builds a REPOSITORY document whose root holds a single GROUPS element. Its version
            // attribute comes from the repository's GroupsVersionID, so the groups document
            // carries a version of its own, apart from the modules.
            XmlDocument resultDoc = XmlUtils.CreateXMLRepositoryDocument("REPOSITORY", log);
            XmlElement root = resultDoc.DocumentElement;
            root.AppendChild(Groups(resultDoc, forServer));
            root.SetAttribute("version", CommonUtils.ConvertTo<string>(_repository.GroupsVersionID));
            return resultDoc;
        }

        public XmlDocument RepositoryModuleToXmlDocument(IServerRepositoryModule module, bool forServer)
        {
            // Same layout as the groups document, but the root holds an OBJECTS element with the
            // module's entities, and version comes from the module's own VersionID.
            XmlDocument resultDoc = XmlUtils.CreateXMLRepositoryDocument("REPOSITORY", log);
			XmlElement root = resultDoc.DocumentElement;            
            root.AppendChild(Module(resultDoc, module, forServer));
            root.SetAttribute("version", CommonUtils.ConvertTo<string>(module.VersionID));
            return resultDoc;
        }

        /// <summary>
        /// Builds the file path for one document: the optional Module prefix, then the module name,
        /// then the NewRepository suffix, joined to the directory with Path.Combine. For example,
        /// with the suffix .xml, moduleName Sales and addPrefix true give ModuleSales.xml inside
        /// path. With addPrefix false, Groups gives Groups.xml.
        /// </summary>
        public static string MakeModulePath(string path, string moduleName, bool addPrefix)
        {
            string fname;
            if (addPrefix)
            {
                fname = "Module" + moduleName + NewRepositoryConfig;
            }
            else
            {
                fname = moduleName + NewRepositoryConfig;
            }
            return Path.Combine(path, fname);
        }


        /// <summary>
        /// Writes an already built set of documents, such as the result of GetXML, to path. Each
        /// key names its file and is also passed to XmlUtils.SaveXml.
        /// </summary>
        public static void SaveXmlModules(string path, IDictionary<string, XmlDocument> xmlModules)
        {
            log.InfoFormat("SaveXmlModules: {0}", path);
            foreach (var kv in xmlModules)
            {
                var name = kv.Key;
                var doc = kv.Value;
                // Only the Groups document is saved without the Module prefix, which gives the
                // same file names SaveXMLRepository produces for the same documents.
                var p = MakeModulePath(path, name, name != "Groups");
                log.InfoFormat("SaveXmlModules: module {0}, path {1}", name, p);
                XmlUtils.SaveXml(p, name, log, doc);
            }
            log.Debug("SaveXmlModules, return");
        }
	
        #endregion
		
		#region Private methods
		
        /// <summary>
        /// Записать репозиторий в формате XML
        /// </summary>
        private void SaveXMLRepository(bool generateByView, bool forServer)
        {
            log.Debug("Метод SaveXML(), вход");
            // Builds every document in memory before writing any file, so an exception thrown
            // while serializing stops the save before any file from this call is written.
            var xmlModules = GetXML(generateByView, forServer);

            var resultDoc = xmlModules["Groups"];
            // Groups is written without the Module prefix and each module with it, all under
            // _modulesPath.
            XmlUtils.SaveXml(MakeModulePath(_modulesPath, "Groups", false), "Новый репозиторий", log, resultDoc);
            // Each name in Repository.Modules must be a key that GetXML produced from
            // ServerModules; otherwise the dictionary indexer throws KeyNotFoundException.
            foreach (var x in Repository.Modules)
            {
                resultDoc = xmlModules[x.Name];
                XmlUtils.SaveXml(MakeModulePath(_modulesPath, x.Name, true), "Новый репозиторий", log, resultDoc);
            }
        }

        private XmlNode Module(XmlDocument file, IServerRepositoryModule module, bool forServer)
        {
            // Creates the OBJECTS element detached from the document.
            // RepositoryModuleToXmlDocument appends it to the root once it is filled.
            XmlNode newElem = file.CreateNode(XmlNodeType.Element, "OBJECTS", "");
            SaveXMLEntities(file, newElem, module, forServer);
            return newElem;
        }

        private void SaveXMLEntities(XmlDocument file, XmlNode newElemParent, IServerRepositoryModule module, bool forServer)
        {
            // Entities are written in the order ServerEntities yields them, each as one OBJECT
            // child of OBJECTS.
            foreach (var entity in module.ServerEntities)
            {
                SaveXMLEntity(file, newElemParent, entity, forServer);
            }
        }

        /// <summary>
        /// Writes one entity as an OBJECT element: header attributes first, then nested sections in
        /// a fixed order (FIELDS, REFERENCES, JOINS, CHILDS, CONSTRAINTS, RIGHTCONSTRAINTS,
        /// METHODS, OVERLAYS), most of them omitted when empty. The method is internal, so other
        /// code in the assembly can add a single entity under any parent node.
        /// </summary>
        internal void SaveXMLEntity(XmlDocument file, XmlNode newElemParent, IServerEntity entity, bool forServer)
        {
            XmlNode classElem = XmlUtils.AddChild(file, newElemParent, "OBJECT", log);

            XmlUtils.AddAttribute(file, classElem, "name", entity.Name, log);

            // Parent names are joined with %, so [A, B] becomes A%B. A non-null but empty list
            // still writes an empty parent attribute.
            string parentsStr = "";
            string mark = "";
            if (entity.ParentNames != null)
            {
                foreach (var parentName in entity.ParentNames)
                {
                    parentsStr += mark + parentName;
                    mark = "%";
                }
                XmlUtils.AddAttribute(file, classElem, "parent", parentsStr, log);
            }

            {
                // Optional parents are joined with commas instead, so [A, B] becomes A,B. This
                // attribute is written only when the list has at least one name.
                var optionalParentsStr = "";
                mark = "";
                if (entity.OptionalParentNames != null && entity.OptionalParentNames.Count > 0)
                {
                    foreach (var optionalParentName in entity.OptionalParentNames)
                    {
                        optionalParentsStr += mark + optionalParentName;
                        mark = ",";
                    }
                    XmlUtils.AddAttribute(file, classElem, "optionalParent", optionalParentsStr, log);
                }
            }

            if (entity.RootJoin != null)
            {
                // The table is always written for a root join, but the alias only when it differs
                // from the table name, so an alias equal to the table is not repeated.
                XmlUtils.AddAttribute(file, classElem, "table", entity.RootJoin.Table, log);
                if (entity.RootJoin.Table != entity.RootJoin.Alias)
                {
                    XmlUtils.AddAttribute(file, classElem, "alias", entity.RootJoin.Alias, log);
                }
            }
            if (entity.RootJoin != null && !string.IsNullOrEmpty(entity.RootJoin.View))
            {
                XmlUtils.AddAttribute(file, classElem, "view", entity.RootJoin.View, log);
            }

            // The boolean flags below are written only when true; a false value leaves no
            // attribute.
            if (entity.Abstract)
			{
                XmlUtils.AddBoolAttribute(file, classElem, "abstract", true, log);
            }
            
			if (entity.Caption != null)
			{
                XmlUtils.AddAttribute(file, classElem, "caption", entity.Caption, log);
            }
            // Type is skipped when null or empty. Caption, above, is skipped only when null, so an
            // empty caption is still written.
            if (entity.Type != null && entity.Type != "")
            {
                XmlUtils.AddAttribute(file, classElem, "type", entity.Type, log);
            }
            if (entity.IsLockable)
            {
                XmlUtils.AddBoolAttribute(file, classElem, "locable", true, log);
            }
            if (entity.LimitLists)
            {
                XmlUtils.AddBoolAttribute(file, classElem, "limitLists", true, log);
            }
            // typeCategory is always written, from the category's enum name. usage goes through
            // AddEnumAttribute, with MemberUsage.Predefined passed as its default.
            XmlUtils.AddAttribute(file, classElem, "typeCategory", entity.Category.ToString(), log);
            XmlUtils.AddEnumAttribute<MemberUsage>(file, classElem, "usage", MemberUsage.Predefined, entity.Usage, log);

            // SaveXMLFields returns the FIELDS node it created, or null when no plain field was
            // written. SaveXMLViewFields then adds its VIEWFIELD elements to that node, or creates
            // one, so both kinds share a single FIELDS element.
            XmlNode fieldsNode = SaveXMLFields(file, classElem, entity, forServer);
			SaveXMLViewFields(file, fieldsNode, classElem, entity);

            SaveXMLReference(file, classElem, entity, forServer);
            SaveXmlJoins(file, classElem, entity, forServer);
            SaveXMLChilds(file, classElem, entity);
            // The cast selects the IEntity overload of SaveXMLConstraints; SaveXMLChilds uses the
            // child overload.
            SaveXMLConstraints(file, classElem, (IEntity)entity);
            SaveXMLRightConstraints(file, classElem, entity);
            SaveXMLMethods(file, classElem, entity);
            // SaveXMLOverlays needs the concrete Entity class, so an entity of another
            // IServerEntity type makes this cast throw InvalidCastException.
            SaveXMLOverlays(file, classElem, (Entity)entity);
        }

        /// <summary>
        /// Writes plain data fields only. Linked, reference and detail attributes are skipped here
        /// because they have their own sections, and fields whose names end in $DBID are not
        /// written at all.
        /// </summary>
        private XmlNode SaveXMLFields(XmlDocument file, XmlNode newElemParent, IServerEntity entity, bool forSerevr)
        {
            XmlNode newElem = null;
            if (entity.ServerAttributes.Count > 0)
            {
                bool first = true;
                foreach (IServerAttribute field in entity.ServerAttributes)
                {
                    var str = field.Name;
                    var suffix = "$DBID";
                    // A name is skipped only when it is longer than the suffix and ends with it.
                    // Id$DBID has length 7, so sindex is 2; its tail $DBID matches, and the field
                    // is skipped. A name equal to $DBID gives sindex 0 and is kept.
                    var sindex = str.Length - suffix.Length;
                    if (sindex > 0)
                    {
                        var hasSuffix = String.Compare(str.Substring(sindex, suffix.Length), suffix) == 0;
                        if (hasSuffix)
                        {
                            continue;
                        }
                    }

                    if (!(field is ILinkedAttribute || field is IReferenceAttribute || field is IDetailAttribute))
                    {
                        // FIELDS is created at the first field actually written. An entity whose
                        // fields are all skipped gets no FIELDS element, and null is returned.
                        if (first)
                        {
                            newElem = XmlUtils.AddChild(file, newElemParent, "FIELDS", log);
                            first = false;
                        }

                        XmlNode fieldElem = XmlUtils.AddChild(file, newElem, "FIELD", log);
                        XmlUtils.AddAttribute(file, fieldElem, "fieldName", field.Name, log);
                        if (field.Column != null)
                        {
                            XmlUtils.AddAttribute(file, fieldElem, "column", field.Column, log);
                        }
                        if (field.DatabasePrimaryKey)
                        {
                            XmlUtils.AddBoolAttribute(file, fieldElem, "databasePK", true, log);
                        }
                        if (field.ModelPrimaryKey)
                        {
                            XmlUtils.AddBoolAttribute(file, fieldElem, "modelPK", true, log);
                        }

                        var presType = DataTypesConverter.ToXmlString(field.Type);
                        XmlUtils.AddAttribute(file, fieldElem, "type", presType, log);
                        // Server documents also record the physical type, when it is known and
                        // differs from the logical type, and the join alias, when the field is not
                        // read through the root join.
                        if (forSerevr)
                        {
                            if (field.Type != field.PhysicalType && field.PhysicalType != DataTypes.Unknown)
                            {
                                presType = DataTypesConverter.ToXmlString(field.PhysicalType);
                                XmlUtils.AddAttribute(file, fieldElem, "physType", presType, log);
                            }

                            if (field.Join != entity.RootJoin)
                            {
                                XmlUtils.AddAttribute(file, fieldElem, "join", field.Join.Alias, log);
                            }
                        }
                        // The expression itself goes only into server documents, while the
                        // calculated flag is written in both kinds whenever the expression is
                        // non-empty.
                        if (forSerevr && field.CalculatedExpression != null)
                        {
                            XmlUtils.AddAttribute(file, fieldElem, "calculatedExpression", field.CalculatedExpression, log);
                        }

						if (!String.IsNullOrEmpty(field.CalculatedExpression))
						{
							XmlUtils.AddBoolAttribute(file, fieldElem, "calculated", true, log);
						}
                        
                        // group is omitted when it equals the default group registered for FIELD
                        // members. The GROUPS document lists those defaults under
                        // DEFAULTMEMBERTYPES.
                        if (field.Groups != null)
                        {
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("FIELD") || Repository.Groups.TypeDefaultGroup["FIELD"].ToString() != MakeGroup(field))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, fieldElem, "group", MakeGroup(field), log);
                            }
                        }
                        // Looks the field up by name in the entity's default sorting. It writes +
                        // for ascending, - for descending, or an empty sign for any other mode,
                        // passed to AddAttributeIfNotNull.
                        if (entity.DefaultSorting.Count > 0)
                        {
                            foreach (var z in entity.DefaultSorting)
                            {
                                if (z.Attribute.Name == field.Name)
                                {
                                    string sortSign = "";
                                    if (z.SortMode == SortModes.Ascending)
                                    {
                                        sortSign = "+";
                                    }
                                    else if (z.SortMode == SortModes.Descending)
                                    {
                                        sortSign = "-";
                                    }
                                    XmlUtils.AddAttributeIfNotNull(file, fieldElem, "sort", sortSign, log);
                                }
                            }
                        }
                        XmlUtils.AddAttributeIfNotNull(file, fieldElem, "caption", field.Caption, log);
                        XmlUtils.AddAttributeIfNotNull(file, fieldElem, "expressionForCreation", field.ExprForCreation, log);
                        XmlUtils.AddAttributeIfNotNull(file, fieldElem, "expressionForUpdate", field.ExprForUpdate, log);
                        XmlUtils.AddAttributeIfNotNull(file, fieldElem, "createRole", field.RoleForAttribute.createRoleToString, log);
                        XmlUtils.AddAttributeIfNotNull(file, fieldElem, "updateRole", field.RoleForAttribute.updateRoleToString, log);
                        XmlUtils.AddAttributeIfNotNull(file, fieldElem, "format", field.FormatString, log);
                        XmlUtils.AddAttributeIfNotNull(file, fieldElem, "sqlFormat", field.SQLFormatString, log);
                        XmlUtils.AddIntAttribute(file, fieldElem, "width", field.DefaultWidth, 0, log);
                        // length is considered only for Text and ByteArray fields; other types
                        // never get it.
                        if (field.Type == DataTypes.Text || field.Type == DataTypes.ByteArray)
                        {
                            XmlUtils.AddIntAttribute(file, fieldElem, "length", field.Length, 0, log);
                        }
                        // visibleIndex is always written as a string. width, keyNumber and
                        // autoSearchIndex instead go through AddIntAttribute, with 0 or -1 passed
                        // as the default.
                        XmlUtils.AddAttribute(file, fieldElem, "visibleIndex", field.VisibleIndex.ToString(), log);
						XmlUtils.AddIntAttribute(file, fieldElem, "keyNumber", field.KeyNumber, 0, log);
						XmlUtils.AddAttributeIfNotNull(file, fieldElem, "parentFieldName", field.ParentFieldName, log);
						
                        if (field.IsAutoIncrement)
                        {
                            XmlUtils.AddBoolAttribute(file, fieldElem, "autoIncrement", true, log);
                        }
						
						XmlUtils.AddIntAttribute(file, fieldElem, "autoSearchIndex", field.AutoSearchIndex, -1, log);
						
						// ENUM values come last, and only for fields of type ENUM.
						SaveXMLEnumValues(file, fieldElem, field);
                    }
                }
            }
            return newElem;
        }

        /// <summary>
        /// Adds VIEWFIELD elements under the FIELDS node from SaveXMLFields, creating FIELDS under
        /// the entity element when that node is null. Once created, the local node is reused for
        /// the rest of the loop.
        /// </summary>
        private void SaveXMLViewFields(XmlDocument file, XmlNode xmlNode, XmlNode newElemParent, IEntity entity)
        {
            if (entity.ViewAttributes.Count > 0)
            {
                bool first = true;
                foreach (IViewAttribute field in entity.ViewAttributes)
                {
                    if (first && xmlNode == null)
                    {
                        xmlNode = XmlUtils.AddChild(file, newElemParent, "FIELDS", log);
                        first = false;
                    }
                    var fieldNode = XmlUtils.AddChild(file, xmlNode, "VIEWFIELD", log);

                    // Switch attributes get the common attributes plus a SWITCH element; all
                    // others get only the common ones.
                    if (field is ViewSwitchAttribute)
                    {
                        SaveXMLSwitchViewAttrFields(file, fieldNode, field as ViewSwitchAttribute);
                    }
                    else
                    {
                        SaveXMLCommonViewAttrFields(file, fieldNode, field);
                    }
                }
            }
        }

        /// <summary>
        /// A switch field is first written like a common view field. It is then marked kind=switch
        /// with its visibleIndex and given a SWITCH child that names the field it switches on, plus
        /// an optional defaultValue.
        /// </summary>
        private void SaveXMLSwitchViewAttrFields(XmlDocument file, XmlNode xmlNode, ViewSwitchAttribute field)
        {
            SaveXMLCommonViewAttrFields(file, xmlNode, field);

            XmlUtils.AddAttribute(file, xmlNode, "kind", "switch", log);
            XmlUtils.AddAttribute(file, xmlNode, "visibleIndex", field.VisibleIndex.ToString(), log);

            var swtch = XmlUtils.AddChild(file, xmlNode, "SWITCH", log);

            XmlUtils.AddAttribute(file, swtch, "switchField", field.SwitchField.Name, log);

            if (field.DefaultValue != null)
            {
                XmlUtils.AddAttribute(file, swtch, "defaultValue", field.DefaultValue, log);
            }

            // Each SwitchTable entry becomes one VALUE element, with the key as data and the value
            // as value, in the table's enumeration order.
            var table = field.SwitchTable;
            foreach (var item in table)
            {
                var tableValue = XmlUtils.AddChild(file, swtch, "VALUE", log);
                XmlUtils.AddAttribute(file, tableValue, "data", item.Key, log);
                XmlUtils.AddAttribute(file, tableValue, "value", item.Value, log);
            }
        }

        /// <summary>
        /// Writes the attributes shared by every view field: name, optional column, join alias,
        /// type, group and caption.
        /// </summary>
        private void SaveXMLCommonViewAttrFields(XmlDocument file, XmlNode xmlNode, IViewAttribute field)
        {
            XmlUtils.AddAttribute(file, xmlNode, "fieldName", field.Name, log);
            if (field.Column != null)
            {
                XmlUtils.AddAttribute(file, xmlNode, "column", field.Column, log);
            }
           
            // Writes the alias of the join the view field is read from; an entity with no root
            // join gives none, and no join attribute is written.
            var join = ((IServerViewAttribute)field).Join;
            if (join != null)
            {
                XmlUtils.AddAttribute(file, xmlNode, "join", join.Alias, log);
            }

            string prestype = "";
            // The type is mapped by the enum member's name to its XML spelling; for example,
            // Integer becomes INT and ByteArray becomes BYTEARRAY. An empty name writes an empty
            // type. Any name not listed throws RepositorySavingException, which propagates out of
            // GetXML because nothing in this class catches it.
            var fieltype = field.Type.ToString();
            switch (fieltype)
            {
                case "Date":
                    prestype = "DATE";
                    break;
                case "DateTime":
                    prestype = "DATETIME";
                    break;
                case "Float":
                    prestype = "FLOAT";
                    break;
                case "GUID":
                    prestype = "GUID";
                    break;
                case "ENUM":
                    prestype = "ENUM";
                    break;
                case "Integer":
                    prestype = "INT";
                    break;
                case "String":
                    prestype = "STRING";
                    break;
                case "Text":
                    prestype = "TEXT";
                    break;
                case "BINARY":
                    prestype = "BINARY";
                    break;
                case "LONGTEXT":
                    prestype = "LONGTEXT";
                    break;
                case "Time":
                    prestype = "TIME";
                    break;
                case "ByteArray":
                    prestype = "BYTEARRAY";
                    break;
                case "":
                    break;
                default:
                    throw new RepositorySavingException("Неизвестный тип атрибута '" + fieltype + "'", log);
            }

            XmlUtils.AddAttribute(file, xmlNode, "type", prestype, log);
            // Same default-group rule as for plain fields, keyed by FIELD.
            if (field.Groups != null)
            {
                if (!Repository.Groups.TypeDefaultGroup.ContainsKey("FIELD") || Repository.Groups.TypeDefaultGroup["FIELD"].ToString() != MakeGroup(field))
                {
                    XmlUtils.AddAttributeIfNotNull(file, xmlNode, "group", MakeGroup(field), log);
                }
            }
            XmlUtils.AddAttributeIfNotNull(file, xmlNode, "caption", field.Caption, log);
        }

        /// <summary>
        /// Writes an ENUM element for ENUM attributes even when EnumValues is empty. Each entry's
        /// value is written by SaveXMLEnumValue; entry keys are not written.
        /// </summary>
        private void SaveXMLEnumValues(XmlDocument file, XmlNode newElemParent, IAttribute attribute)
        {
            if (attribute.Type != DataTypes.ENUM)
            {
                return;
            }
            XmlNode node = XmlUtils.AddChild(file, newElemParent, "ENUM", log);
            foreach (var z in attribute.EnumValues)
            {
                var value = z.Value;
                SaveXMLEnumValue(file, node, value);
            }
        }

        private void SaveXMLEnumValue(XmlDocument file, XmlNode newElemParent, EnumValue enumValue)
        {
            // Null entries are skipped, so ENUM can hold fewer VALUE elements than EnumValues has
            // entries.
            if (enumValue == null)
            {
                return;
            }
            XmlNode node = XmlUtils.AddChild(file, newElemParent, "VALUE", log);

            // intValue is always written; stringValue and resName go through
            // AddAttributeIfNotNull.
            XmlUtils.AddAttribute(file, node, "intValue", enumValue.IntValue, log);
            XmlUtils.AddAttributeIfNotNull(file, node, "stringValue", enumValue.StringValue, log);
            XmlUtils.AddAttributeIfNotNull(file, node, "resName", enumValue.ResName, log);
        }

		/// <summary>
		/// Picks one group name for a member from its Groups list. It starts with the first name,
		/// then, for each name known to GlobalGroup, switches to that name when that group's
		/// ContainSupergroup accepts the current choice. For example, with [A, B], where B is
		/// global and GlobalGroup[B].ContainSupergroup(A) is true, the result is B. An empty list
		/// returns null.
		/// </summary>
		private string MakeGroup(IDataMember field)
		{
		    string result = null;
            foreach (var zz in field.Groups)
            {
                if (result == null)
                {
                    result = zz;
                }
                if (Repository.GlobalGroup.Contains(zz))
                {
                    if (Repository.GlobalGroup[zz].ContainSupergroup(result))
                    {
                        result = zz;
                    }
                }
            }
            return result;
		}

        /// <summary>
        /// Writes a REFERENCES section when the entity has any references: one REFERENCE per server
        /// reference, followed by the linked attributes read through it. Each item is cast to
        /// ReferenceAttribute, so any other implementation throws InvalidCastException.
        /// </summary>
        private void SaveXMLReference(XmlDocument file, XmlNode newElemParent, IServerEntity entity, bool forServer)
        {
            if (entity.Referencies.Count > 0)
            {
                XmlNode referenceNode = XmlUtils.AddChild(file, newElemParent, "REFERENCES", log);
                foreach (ReferenceAttribute reference in entity.ServerReferencies)
                {
                    XmlNode referNode = XmlUtils.AddChild(file, referenceNode, "REFERENCE", log);
                    XmlUtils.AddAttribute(file, referNode, "fieldName", reference.Name, log);             
                    if (reference.Groups != null)
                    {
                        // group is omitted when it equals the default registered for REFERENCE
                        // members.
                        if (!Repository.Groups.TypeDefaultGroup.ContainsKey("REFERENCE") || Repository.Groups.TypeDefaultGroup["REFERENCE"].ToString() != MakeGroup(reference))
                        {
                            XmlUtils.AddAttributeIfNotNull(file, referNode, "group", MakeGroup(reference), log);
                        }
                    }
                    if (reference.Column != null)
                    {
                        XmlUtils.AddAttribute(file, referNode, "column", reference.Column, log);
                    }
                    // Server-only details. The join alias is written when the reference is read
                    // through a join whose alias differs from the root join's. physType is written
                    // whenever the raw physical type is known, even if it equals the logical type.
                    if (forServer)
                    {
                        if (reference.Join != null && reference.Join.Alias != null && entity.RootJoin != null && reference.Join.Alias != entity.RootJoin.Alias)
                        {
                            XmlUtils.AddAttribute(file, referNode, "join", reference.Join.Alias, log);
                        }
                        if (reference.RawPhysicalType != DataTypes.Unknown)
                        {
                            var persType = DataTypesConverter.ToXmlString(reference.RawPhysicalType);
                            XmlUtils.AddAttribute(file, referNode, "physType", persType, log);
                        }
                    }
                    if (reference.DatabasePrimaryKey)
                    {
                        XmlUtils.AddBoolAttribute(file, referNode, "databasePK", true, log);
                    }
                    if (reference.ModelPrimaryKey)
                    {
                        XmlUtils.AddBoolAttribute(file, referNode, "modelPK", true, log);
                    }
                    if (reference.Required)
                    {
                        XmlUtils.AddBoolAttribute(file, referNode, "required", true, log);
                    }

                    // As for fields, the expression is written only for the server, but the
                    // calculated flag is written for both targets.
                    if (forServer && reference.CalculatedExpression != null)
                    {
                        XmlUtils.AddAttribute(file, referNode, "calculatedExpression", reference.CalculatedExpression, log);
                    }

					if (!String.IsNullOrEmpty(reference.CalculatedExpression))
					{
						XmlUtils.AddBoolAttribute(file, referNode, "calculated", true, log);
					}

                    // object names the referenced entity; it is skipped when that entity or its
                    // name is missing.
                    if (reference.Entity != null && !String.IsNullOrEmpty(reference.Entity.Name))
                    {
                        XmlUtils.AddAttribute(file, referNode, "object", reference.Entity.Name, log);
                    }
                    XmlUtils.AddAttributeIfNotNull(file, referNode, "expressionForCreation", reference.ExprForCreation, log);
                    XmlUtils.AddAttributeIfNotNull(file, referNode, "expressionForUpdate", reference.ExprForUpdate, log);
                    XmlUtils.AddAttributeIfNotNull(file, referNode, "createRole", reference.RoleForAttribute.createRoleToString, log);
                    XmlUtils.AddAttributeIfNotNull(file, referNode, "updateRole", reference.RoleForAttribute.updateRoleToString, log);
                    if (reference.Type == DataTypes.Text || reference.Type == DataTypes.ByteArray)
                    {
                        XmlUtils.AddIntAttribute(file, referNode, "length", reference.Length, 0, log);
                    }
                    XmlUtils.AddIntAttribute(file, referNode, "keyNumber", reference.KeyNumber, 0, log);
                    XmlUtils.AddAttributeIfNotNull(file, referNode, "parentFieldName", reference.ParentFieldName, log);

                    XmlUtils.AddAttribute(file, referNode, "visibleIndex", reference.VisibleIndex.ToString(), log);

					XmlUtils.AddIntAttribute(file, referNode, "autoSearchIndex", reference.AutoSearchIndex, -1, log);
                    
					// Linked attributes are nested inside their source reference's REFERENCE
					// element rather than under FIELDS.
					SaveXMLLinkedAttributes(file, referNode, entity, reference);
                }
            }
        }

        /// <summary>
        /// Scans all the entity's attributes for linked attributes whose SourceReference has the
        /// same name as sourceReference, so matching is by name, not by identity. LINKEDATTRIBUTES
        /// is created at the first match, and not at all when nothing matches.
        /// </summary>
        private void SaveXMLLinkedAttributes(XmlDocument file, XmlNode newElemParent, IServerEntity entity, IServerAttribute sourceReference)
        {
            XmlNode newElem = null;
            bool first = true;
            foreach (IServerAttribute field in entity.ServerAttributes)
            {
                // field and linked are the same object, so some values below are read through one
                // interface and some through the other.
                var linked = field as IServerLinkedAttribute;
                if (linked != null && linked.SourceReference.Name == sourceReference.Name)
                {
                    if (first)
                    {
                        newElem = XmlUtils.AddChild(file, newElemParent, "LINKEDATTRIBUTES", log);
                        first = false;
                    }

                    var newElem1 = XmlUtils.AddChild(file, newElem, "LINKEDATTRIBUTE", log);
                    XmlUtils.AddAttribute(file, newElem1, "name", linked.Name, log);
                    if (linked.Groups != null)
                    {
                        if (!Repository.Groups.TypeDefaultGroup.ContainsKey("LINKEDATTRIBUTE") || Repository.Groups.TypeDefaultGroup["LINKEDATTRIBUTE"].ToString() != MakeGroup(linked))
                        {
                            XmlUtils.AddAttributeIfNotNull(file, newElem1, "group", MakeGroup(linked), log);
                        }
                    }
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "attributeName", linked.SourceAttribute.Name, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "caption", linked.Caption, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "format", linked.FormatString, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "sqlFormat", field.SQLFormatString, log);
                    // Same default-sorting lookup as in SaveXMLFields, matched on the linked
                    // attribute's name.
                    if (entity.DefaultSorting.Count > 0)
                    {
                        foreach (var z in entity.DefaultSorting)
                        {
                            if (z.Attribute.Name == linked.Name)
                            {
                                string sortSign = "";
                                if (z.SortMode == SortModes.Ascending)
                                {
                                    sortSign = "+";
                                }
                                else if (z.SortMode == SortModes.Descending)
                                {
                                    sortSign = "-";
                                }
                                XmlUtils.AddAttributeIfNotNull(file, newElem1, "sort", sortSign, log);
                            }
                        }
                    }

                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "expressionForCreation", field.ExprForCreation, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "expressionForUpdate", field.ExprForUpdate, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "createRole", linked.RoleForAttribute.createRoleToString, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "updateRole", linked.RoleForAttribute.updateRoleToString, log);

                    XmlUtils.AddIntAttribute(file, newElem1, "width", linked.DefaultWidth, 0, log);
                    XmlUtils.AddAttribute(file, newElem1, "visibleIndex", linked.VisibleIndex.ToString(), log);

					XmlUtils.AddIntAttribute(file, newElem1, "autoSearchIndex", linked.AutoSearchIndex, -1, log);
                }
            }
        }

        /// <summary>
        /// Static because it reads no repository state. Writes JOINS only for server documents and
        /// only for joins that implement IAddedJoin. The element appears at the first such join, so
        /// an entity without added joins gets none.
        /// </summary>
        private static void SaveXmlJoins(XmlDocument file, XmlNode newElemParent, IServerEntity entity, bool forServer)
        {
            XmlNode newElem = null;
            bool first = true;
            if (!forServer)
            {
                return;
            }
            foreach(var x in entity.Joins)
            {
                var join = x as IAddedJoin;
                if (join != null)
                {
                    if (first)
                    {
                        newElem = XmlUtils.AddChild(file, newElemParent, "JOINS", log);
                        first = false;
                    }

                    var newElem1 = XmlUtils.AddChild(file, newElem, "JOIN", log);
                    XmlUtils.AddAttribute(file, newElem1, "alias", join.Alias, log);
                    if (join.Table != null)
                    {
                        XmlUtils.AddAttribute(file, newElem1, "joinTable", join.Table, log);
                    }
                    if (join.ToColumn != null)
                    {
                        XmlUtils.AddAttribute(file, newElem1, "joinTo", join.ToColumn, log);
                    }
                    if (join.FromColumn != null)
                    {
                        XmlUtils.AddAttribute(file, newElem1, "joinFrom", join.FromColumn, log);
                    }
                    // parentTable holds the alias of the join this one starts from.
                    if (join.FromJoin != null && join.FromJoin.Alias != null)
                    {
                        XmlUtils.AddAttribute(file, newElem1, "parentTable", join.FromJoin.Alias, log);
                    }
                    // required=true is written only for required joins. A required join that is
                    // not needed at creation also gets createRole=Unused.
                    if (join.Required)
                    {
                        XmlUtils.AddBoolAttribute(file, newElem1, "required", true, log);
						if(!join.RequiredForCreate)
						{
							XmlUtils.AddAttribute(file, newElem1, "createRole", "Unused", log);
						}
                    }
                }
            }
            
        }

        /// <summary>
        /// Writes CHILDS when the entity has children. Each child is checked separately against
        /// One2ManyChild and Many2ManyChild, giving a CHILD or a CHILDMANY2MANY element. A child of
        /// neither type adds nothing, though CHILDS is still created.
        /// </summary>
        private void SaveXMLChilds(XmlDocument file, XmlNode newElemParent, IEntity entity)
        {
            if (entity.Childs.Count > 0)
            {
                XmlNode childeNode = XmlUtils.AddChild(file, newElemParent, "CHILDS", log);
                foreach (var x in entity.Childs)
                {
                    var child = x as Many2ManyChild;
                    var attr = x as One2ManyChild;
                    if (attr != null)
                    {
                        XmlNode node = XmlUtils.AddChild(file, childeNode, "CHILD", log);
                        XmlUtils.AddAttribute(file, node, "name", x.Name, log);
                        if (x.Groups != null)
                        {
                            // One-to-many children use the CHILD key for the default-group rule.
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("CHILD") || Repository.Groups.TypeDefaultGroup["CHILD"].ToString() != MakeGroup(x))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, node, "group", MakeGroup(x), log);
                            }
                        }
                        if (x.Entity != null)
                        {
                            XmlUtils.AddAttribute(file, node, "class", attr.Entity.Name, log);
                        }
                        if (x.ViewOperationRight != null && x.ViewOperationRight.Name != null)
                        {
                            XmlUtils.AddAttribute(file, node, "viewOperation", attr.ViewOperationRight.Name, log);
                        }
                        if (!String.IsNullOrEmpty(attr.OwnerReferenceName))
                        {
                            XmlUtils.AddAttribute(file, node, "parentRef", attr.OwnerReferenceName, log);
                        }
                        if (!String.IsNullOrEmpty(attr.InternalCaption))
                        {
                            XmlUtils.AddAttribute(file, node, "caption", attr.InternalCaption, log);
                        }
                        if (x.Aggregation)
                        {
                            XmlUtils.AddBoolAttribute(file, node, "aggr", true, log);
                        }
                        if (x.IsModifying)
                        {
                            XmlUtils.AddBoolAttribute(file, node, "modifies", true, log);
                        }
                        // preload and defaultLoadMode go through AddEnumAttribute, with AlwaysLazy
                        // and NameAndKey passed as their defaults.
                        XmlUtils.AddEnumAttribute<PreloadMode>(file, node, "preload", PreloadMode.AlwaysLazy, x.Preload, log);
						XmlUtils.AddEnumAttribute<GroupAttributes>(file, node, "defaultLoadMode", GroupAttributes.NameAndKey, x.DefaultLoadMode, log);

                        // Constraints and sort order are nested inside the child's own element.
                        SaveXMLConstraints(file, node, x);
                        SaveXMLSort(file, node, x);
                    }
                    if (child != null)
                    {
                        XmlNode node = XmlUtils.AddChild(file, childeNode, "CHILDMANY2MANY", log);
                        XmlUtils.AddAttribute(file, node, "name", x.Name, log);
                        if (x.Groups != null)
                        {
                            // Many-to-many children use the CHILDMANY2MANY key for their default
                            // group.
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("CHILDMANY2MANY") || Repository.Groups.TypeDefaultGroup["CHILDMANY2MANY"].ToString() != MakeGroup(x))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, node, "group", MakeGroup(x), log);
                            }
                        }
                        if (x.Entity != null)
                        {
                            XmlUtils.AddAttribute(file, node, "class", child.Entity.Name, log); ;
                        }
                        if (x.ViewOperationRight != null && x.ViewOperationRight.Name != null)
                        {
                            XmlUtils.AddAttribute(file, node, "viewOperation", child.ViewOperationRight.Name, log);
                        }
                        // linkEntity, parentRef and toRef describe the link between the two sides;
                        // each is written only when set.
                        if (child.LinkEntityName != null)
                        {
                            XmlUtils.AddAttribute(file, node, "linkEntity", child.LinkEntityName, log);
                        }
                        if (child.ParentRefName != null)
                        {
                            XmlUtils.AddAttribute(file, node, "parentRef", child.ParentRefName, log);
                        }
                        if (child.ToRefName != null)
                        {
                            XmlUtils.AddAttribute(file, node, "toRef", child.ToRefName, log);
                        }
                        if (!String.IsNullOrEmpty(child.InternalCaption))
                        {
                            XmlUtils.AddAttribute(file, node, "caption", child.InternalCaption, log);
                        }
                        if (x.Aggregation)
                        {
                            XmlUtils.AddBoolAttribute(file, node, "aggr", true, log);
                        }
                        if (x.IsModifying)
                        {
                            XmlUtils.AddBoolAttribute(file, node, "modifies", true, log);
                        }
                        XmlUtils.AddEnumAttribute<PreloadMode>(file, node, "preload", PreloadMode.AlwaysLazy, x.Preload, log);
                        XmlUtils.AddEnumAttribute<GroupAttributes>(file, node, "defaultLoadMode", GroupAttributes.NameAndKey, x.DefaultLoadMode, log);

                        SaveXMLConstraints(file, node, x);
                        SaveXMLSort(file, node, x);
                        // Only many-to-many children get DETAILS, taken from the owning entity's
                        // detail attributes.
                        SaveXMLDetail(file, node, entity, x); 
                    }
                }
            }
        }

        /// <summary>
        /// Writes ORDER with one SORT per entry of the child's sorting, creating ORDER at the first
        /// entry. Unlike the field-level sort attribute, this sort is written with AddAttribute
        /// even when the sign is empty.
        /// </summary>
        private void SaveXMLSort(XmlDocument file, XmlNode newElemParent, IChild child)
        {
            XmlNode newElem = null;
            bool first = true;
            foreach (SortEntry z in child.Sorting)
            {
                if (first)
                {
                    newElem = XmlUtils.AddChild(file, newElemParent, "ORDER", log);
                    first = false;
                }
                XmlNode node = XmlUtils.AddChild(file, newElem, "SORT", log);
                XmlUtils.AddAttribute(file, node, "field", z.Attribute.Name, log);
                string str = "";
                if (z.SortMode == SortModes.Ascending)
                {
                    str = "+";
                }
                else if (z.SortMode == SortModes.Descending)
                {
                    str = "-";
                }
                XmlUtils.AddAttribute(file, node, "sort", str, log);
            }
        }

        /// <summary>
        /// Both constraint overloads add a CONSTRAINTS element only when a constraint exists, and
        /// leave its content to ConstraintSaver.
        /// </summary>
        private void SaveXMLConstraints(XmlDocument file, XmlNode newElemParent, IEntity entity)
        {
            if (entity.Constraint != null)
            {
                XmlNode constraintNode = XmlUtils.AddChild(file, newElemParent, "CONSTRAINTS", log);
				ConstraintSaver.ConstraintSave(file, constraintNode, entity.Constraint);
            }
        }

        private void SaveXMLConstraints(XmlDocument file, XmlNode newElemParent, IChild child)
        {
            if (child.Constraint != null)
            {
                XmlNode constraintNode = XmlUtils.AddChild(file, newElemParent, "CONSTRAINTS", log);
				ConstraintSaver.ConstraintSave(file, constraintNode, child.Constraint);
            }
        }

        /// <summary>
        /// Rights constraints use the same ConstraintSaver but go into a separate RIGHTCONSTRAINTS
        /// element.
        /// </summary>
        private void SaveXMLRightConstraints(XmlDocument file, XmlNode newElemParent, IEntity entity)
        {
            if (entity.RightConstraint != null)
            {
                XmlNode constraintNode = XmlUtils.AddChild(file, newElemParent, "RIGHTCONSTRAINTS", log);
				ConstraintSaver.ConstraintSave(file, constraintNode, entity.RightConstraint);
            }
        }


        /// <summary>
        /// Collects the entity's detail attributes whose SourceChild name matches sourceChild;
        /// attributes that are not IServerDetailAttribute are ignored. DETAILS appears only at the
        /// first match.
        /// </summary>
        private void SaveXMLDetail(XmlDocument file, XmlNode newElemParent, IEntity entity, IChild sourceChild)
        {
            XmlNode newElem = null;
            bool first = true;
            foreach (var z in entity.Attributes)
            {
                var detail = z as IServerDetailAttribute;
                if (detail != null && detail.SourceChild.Name == sourceChild.Name)
                {
                    if (first)
                    {
                        newElem = XmlUtils.AddChild(file, newElemParent, "DETAILS", log);
                        first = false;
                    }

                    var newElem1 = XmlUtils.AddChild(file, newElem, "DETAIL", log);
                    XmlUtils.AddAttribute(file, newElem1, "name", z.Name, log);
                    if (detail.Groups != null)
                    {
                        if (!Repository.Groups.TypeDefaultGroup.ContainsKey("DETAIL") || Repository.Groups.TypeDefaultGroup["DETAIL"].ToString() != MakeGroup(detail))
                        {
                            XmlUtils.AddAttributeIfNotNull(file, newElem1, "group", MakeGroup(detail), log);
                        }
                    }
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "attributeName", detail.SourceAttribute.Name, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "caption", detail.Caption, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "format", detail.FormatString, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "sqlFormat", detail.SQLFormatString, log);
                    // Same default-sorting lookup, matched on the detail's name.
                    if (entity.DefaultSorting.Count > 0)
                    {
                        foreach (var x in entity.DefaultSorting)
                        {
                            if (x.Attribute.Name == detail.Name)
                            {
                                string str = "";
                                if (x.SortMode == SortModes.Ascending)
                                {
                                    str = "+";
                                }
                                else if (x.SortMode == SortModes.Descending)
                                {
                                    str = "-";
                                }
                                XmlUtils.AddAttributeIfNotNull(file, newElem1, "sort", str, log);
                            }
                        }
                    }

                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "expressionForCreation", detail.ExprForCreation, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "expressionForUpdate", detail.ExprForUpdate, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "createRole", detail.RoleForAttribute.createRoleToString, log);
                    XmlUtils.AddAttributeIfNotNull(file, newElem1, "updateRole", detail.RoleForAttribute.updateRoleToString, log);

                    XmlUtils.AddIntAttribute(file, newElem1, "width", detail.DefaultWidth, 0, log);
                    XmlUtils.AddAttribute(file, newElem1, "visibleIndex", detail.VisibleIndex.ToString(), log);
					
					// linkPK marks a detail that is a link key and is written only when true.
					XmlUtils.AddBoolAttributeIfTrue(file, newElem1, "linkPK", detail.IsLinkKey, log);
					XmlUtils.AddIntAttribute(file, newElem1, "autoSearchIndex", detail.AutoSearchIndex, -1, log);
                }
            }
        }

        /// <summary>
        /// Returns without a METHODS element when the map is null or empty. Values are written in
        /// the map's enumeration order: database methods in the stored-procedure form, every other
        /// IMethod in the plain form.
        /// </summary>
        private void SaveXMLMethods(XmlDocument file, XmlNode entityNode, IEntity entity)
        {
            if (entity.Methods == null || entity.Methods.Count == 0)
            {
                return;
            }
            var methodsRoot = XmlUtils.AddChild(file, entityNode, "METHODS", log);
            foreach (var m in entity.Methods.Values)
            {
                var dbMethod = m as IDatabaseMethod;
                if (dbMethod != null)
                {
                    SaveXmlDatabaseMethod(file, methodsRoot, dbMethod);
                }
                else
                {
                    SaveXmlAnyMethod(file, methodsRoot, m);
                }
            }
        }

        /// <summary>
        /// Plain methods write their name, return type and usage, then a PARAMETERS element only
        /// when there are parameters.
        /// </summary>
        private void SaveXmlAnyMethod(XmlDocument file, XmlNode methodsRoot, IMethod method)
        {
            XmlNode methodNode = XmlUtils.AddChild(file, methodsRoot, "METHOD", log);
            XmlUtils.AddAttribute(file, methodNode, "name", method.Name, log);
            XmlUtils.AddAttribute(file, methodNode, "returnType", method.ReturnType.ToString(), log);
            XmlUtils.AddEnumAttribute<MemberUsage>(file, methodNode, "usage", MemberUsage.Predefined, method.Usage, log);
            if (method.Parameters != null && method.Parameters.Count > 0)
            {
                XmlNode paramsNode = XmlUtils.AddChild(file, methodNode, "PARAMETERS", log);
                foreach (var p in method.Parameters)
                {
                    SaveXmlMethodParameter(file, paramsNode, p);
                }
            }
        }

        /// <summary>
        /// A database method carries type=SP and an SP child describing the stored procedure,
        /// written before its PARAMETERS, so both method kinds share the same PARAMETERS layout.
        /// </summary>
        private void SaveXmlDatabaseMethod(XmlDocument file, XmlNode methodsRoot, IDatabaseMethod dbMethod)
        {
            XmlNode methodNode = XmlUtils.AddChild(file, methodsRoot, "METHOD", log);
            XmlUtils.AddAttribute(file, methodNode, "name", dbMethod.Name, log);
            XmlUtils.AddAttribute(file, methodNode, "type", "SP", log);

            XmlUtils.AddAttribute(file, methodNode, "returnType", dbMethod.ReturnType.ToString(), log);
            XmlUtils.AddEnumAttribute<MemberUsage>(file, methodNode, "usage", MemberUsage.Predefined, dbMethod.Usage, log);

            SaveXmlStoreProcNode(file, methodNode, dbMethod);
            if (dbMethod.Parameters != null && dbMethod.Parameters.Count > 0)
            {
                XmlNode paramsNode = XmlUtils.AddChild(file, methodNode, "PARAMETERS", log);
                foreach (var p in dbMethod.Parameters)
                {
                    SaveXmlMethodParameter(file, paramsNode, p);
                }
            }

        }

        /// <summary>
        /// direction goes through AddEnumAttribute with Input passed as the default; required is
        /// written only when true.
        /// </summary>
        private void SaveXmlMethodParameter(XmlDocument file, XmlNode paramsNode, IParameter parameter)
        {
            var paramNode = XmlUtils.AddChild(file, paramsNode, "PARAMETER", log);
            XmlUtils.AddAttribute(file, paramNode, "name", parameter.Name, log);
            XmlUtils.AddBoolAttributeIfTrue(file, paramNode, "required", parameter.Required, log);
            XmlUtils.AddEnumAttribute<ParameterDirection>(file, paramNode, "direction", ParameterDirection.Input, parameter.Direction, log);
            XmlUtils.AddAttribute(file, paramNode, "type", parameter.DataType.ToString(), log);
        }

        /// <summary>
        /// Writes the procedure name and the optional list column, then DBPARAMETERS and MAPPING
        /// sections, each only when non-empty.
        /// </summary>
        private void SaveXmlStoreProcNode(XmlDocument file, XmlNode methodNode, IDatabaseMethod dbMethod)
        {
            XmlNode spNode = XmlUtils.AddChild(file, methodNode, "SP", log);
            XmlUtils.AddAttribute(file, spNode, "name", dbMethod.ProcedureName, log);
            XmlUtils.AddAttributeIfNotNull(file, spNode, "listColumn", dbMethod.ListColumnName, log);
            if (dbMethod.ExtraDatabaseParameters != null && dbMethod.ExtraDatabaseParameters.Count > 0)
            {
                XmlNode dbParamsNode = XmlUtils.AddChild(file, spNode, "DBPARAMETERS", log);
                // Database parameters are sorted by Order, ascending. LINQ orderby is stable, so
                // parameters with equal Order keep their original sequence.
                foreach (var p in from x in dbMethod.ExtraDatabaseParameters orderby x.Order select x)
                {
                    SaveXmlDatabaseParameter(file, dbParamsNode, p);
                }
            }

            // Each mapping entry pairs a method parameter name, the key, with the database
            // parameter it feeds.
            if (dbMethod.ExternalParameterMap != null && dbMethod.ExternalParameterMap.Count > 0)
            {
                XmlNode mappingMode = XmlUtils.AddChild(file, spNode, "MAPPING", log);
                foreach (var x in dbMethod.ExternalParameterMap)
                {
                    SaveXmlMapItem(file, mappingMode, x);
                }
            }
        }

        /// <summary>
        /// MAP records one pairing of an external parameter with a database parameter; the database
        /// side is written by name.
        /// </summary>
        private void SaveXmlMapItem(XmlDocument file, XmlNode mappingMode, KeyValuePair<string, IDatabaseParameter> mapItem)
        {
            var mapNode = XmlUtils.AddChild(file, mappingMode, "MAP", log);
            XmlUtils.AddAttribute(file, mapNode, "parameter", mapItem.Key, log);
            XmlUtils.AddAttribute(file, mapNode, "dbParameter", mapItem.Value.Name, log);
        }

        private void SaveXmlDatabaseParameter(XmlDocument file, XmlNode dbParamsNode, IDatabaseParameter databaseParameter)
        {
            var dbParamNode = XmlUtils.AddChild(file, dbParamsNode, "DBPARAMETER", log);
            XmlUtils.AddAttribute(file, dbParamNode, "name", databaseParameter.Name, log);
            XmlUtils.AddEnumAttribute<ParameterDirection>(file, dbParamNode, "direction", ParameterDirection.Input, databaseParameter.Direction, log);
            XmlUtils.AddAttribute(file, dbParamNode, "type", databaseParameter.DataType.ToString(), log);
            XmlUtils.AddBoolAttributeIfTrue(file, dbParamNode, "required", databaseParameter.Required, log);
            // defaultValue is written only when set, isResult and required only when true, and
            // order with 0 passed as the default.
            if (databaseParameter.DefaultValue != null)
            {
                XmlUtils.AddAttribute(file, dbParamNode, "defaultValue", databaseParameter.DefaultValue, log);
            }
            XmlUtils.AddBoolAttributeIfTrue(file, dbParamNode, "isResult", databaseParameter.IsResult, log);

            XmlUtils.AddIntAttribute(file, dbParamNode, "order", databaseParameter.Order, 0, log);
        }
        #endregion Private methods

        #region OverlaysProcessing
        /// <summary>
        /// Writes an OVERLAYS element with one FIELD per overlay, holding its name and optional
        /// caption, visibleIndex and role attributes. An entity with no overlays gets no element.
        /// </summary>
        private void SaveXMLOverlays(XmlDocument file, XmlNode entityNode, Entity entity)
        {
            log.DebugFormat("SaveXMLOverlays: entity {0}", entity);
            // Утановка атрибутов для атрибутов
            if (entity.Overlays.Count == 0)
            {
                log.Debug("SaveXMLOverlays: нет оверлеев для сохранения, выход");
                return;
            }
            var overlaysNode = XmlUtils.AddChild(file, entityNode, "OVERLAYS", log);
            foreach (var overlay in entity.Overlays)
            {
                var xnode = XmlUtils.AddChild(file, overlaysNode, "FIELD", log);
                XmlUtils.AddAttribute(file, xnode, "fieldName", overlay.Name, log);
                XmlUtils.AddAttributeIfNotNull(file, xnode, "caption", overlay.Caption, log);
                // Here visibleIndex goes through AddIntAttribute with -1 as the default, while
                // regular fields always write it.
                XmlUtils.AddIntAttribute(file, xnode, "visibleIndex", overlay.VisibleIndex, -1, log);
                XmlUtils.AddAttributeIfNotNull(file, xnode, "createRole", overlay.CreateRole, log);
                XmlUtils.AddAttributeIfNotNull(file, xnode, "updateRole", overlay.UpdateRole, log);
            }
            log.Debug("SaveXMLOverlays, выход");
        }


        #endregion

        #region Groups
        /// <summary>
        /// Creates the detached GROUPS element that RepositoryGroupToXmlDocument appends to the
        /// root.
        /// </summary>
        private XmlNode Groups(XmlDocument file, bool forServer)
        {
            XmlNode newElem = file.CreateNode(XmlNodeType.Element, "GROUPS", "");
            SaveXMLGroups(file, newElem, forServer);
            return newElem;
        }

        private void SaveXMLGroups(XmlDocument file, XmlNode newElemParent, bool forServer)
        {
            // One GROUP per global group, in GlobalGroup's enumeration order, each with its
            // default member kinds and its subgroups.
            foreach (Group group in _repository.GlobalGroup)
            {
                XmlNode node = XmlUtils.AddChild(file, newElemParent, "GROUP", log);
                XmlUtils.AddAttribute(file, node, "name", group.Name, log);
                SaveXMLDefaultMemberTypes(file, node, group);
                SaveXMLSubGroup(file, node, group);
            }
        }

        /// <summary>
        /// TypeDefaultGroup maps member kinds such as FIELD or REFERENCE to a default group name.
        /// Every kind whose default is this group becomes a DEFAULTMEMBERTYPE here, matching the
        /// rule that lets member elements omit a group equal to that default.
        /// </summary>
        private void SaveXMLDefaultMemberTypes(XmlDocument file, XmlNode newElemParent, Group group)
        {
            if (Repository.Groups.TypeDefaultGroup.Values.Contains(group.Name))
            {
                XmlNode node1 = XmlUtils.AddChild(file, newElemParent, "DEFAULTMEMBERTYPES", log);
                foreach (var z in Repository.Groups.TypeDefaultGroup)
                {
                    if (z.Value == group.Name)
                    {
                        var str = z.Key;
                        XmlNode node2 = XmlUtils.AddChild(file, node1, "DEFAULTMEMBERTYPE", log);
                        XmlUtils.AddAttribute(file, node2, "name", str, log);
                    }
                }
            }

        }

        private void SaveXMLSubGroup(XmlDocument file, XmlNode newElemParent, Group group)
        {
            // Subgroup names are written as stored, inside an INCLUDES element that exists only
            // when there is at least one subgroup.
            if (group.SubGroups.Count > 0)
            {
                XmlNode node1 = XmlUtils.AddChild(file, newElemParent, "INCLUDES", log);
                foreach (var z in group.SubGroups)
                {
                    XmlNode node = XmlUtils.AddChild(file, node1, "INCLUDE", log);
                    XmlUtils.AddAttribute(file, node, "subgroup", z, log);
                }
            }
        }
        #endregion
    }
}
