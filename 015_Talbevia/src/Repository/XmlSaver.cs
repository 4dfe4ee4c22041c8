/*
 * Serializes an in-memory repository model to XML and writes it out. The output is one document
 * for the group hierarchy and one document for each module's entities, each saved to a storage
 * stream named "Groups" or after its module. GetXML drives the build. RepositoryGroupToXmlDocument
 * and RepositoryModuleToXmlDocument each create a REPOSITORY root carrying a version attribute,
 * and GetXML then stamps every root with the repository's GenerationRepository value. Module
 * documents are built top-down: OBJECTS, then one OBJECT per entity with fields, view fields,
 * references with their linked attributes, children with their details, constraints, methods and
 * overlays. A member gets a group attribute only when it differs from the repository's default
 * group for its member kind, and the groups document records those defaults under each GROUP.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Data;

using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Additional;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Each instance is bound to one repository and one storage for its whole life, and both come
    /// from a constructor. There is no other way to swap them, so saving the same model to another
    /// place takes a new instance.
    /// </summary>
    public sealed class XmlSaver
    {
        /// <summary>
        /// Destination for the output. It is asked for one write stream per document, keyed
        /// "Groups" for the group hierarchy and the module name for each module. This class opens
        /// and closes those streams but never disposes the storage itself.
        /// </summary>
        private readonly Client.Core.Repository.Interfaces.IModuleStorage _storage;
        /// <summary>
        /// Source model being serialized. It is assigned only in the constructor, after the null
        /// check there.
        /// </summary>
        private TalbeVia.Repository.Interfaces.IRepository _repository;

        /// <summary>
        /// Every serialization step reads the model through this getter, including the group
        /// lookups done by MakeGroup and the default-group comparisons.
        /// </summary>
        private TalbeVia.Repository.Interfaces.IRepository Repository
        {
            get { return _repository; }
        }

        /// <param name="path">Path to the repository data.</param>
        /// <exception cref="TalbeVia.Common.Interfaces.Exceptions.LoggedArgumentNullException">
        /// repository is null
        /// </exception>
        public XmlSaver(TalbeVia.Repository.Interfaces.IRepository repository, string path)
            : this(repository, (Client.Core.Repository.Interfaces.IModuleStorage)new Client.Core.Repository.FileStorage(path))
        {
        }

        /// <summary>
        /// Конструктор для сохрания XML репозитория поверх другого хранилища
        /// (без автоматического сохранения)
        /// </summary>
        /// <exception cref="TalbeVia.Common.Interfaces.Exceptions.LoggedArgumentNullException">
        /// repository is null
        /// </exception>
        public XmlSaver(TalbeVia.Repository.Interfaces.IRepository repository, Client.Core.Repository.Interfaces.IModuleStorage storage)
        {
            // 2. Проверка правильности логики вызова
            if (repository == null)
            {
                // The path-based constructor chains here too, so a null repository is rejected the
                // same way whichever constructor is used.
                throw new LoggedArgumentNullException("ctor. repository is null", log);
            }

            // The path-based constructor always passes a freshly created FileStorage, so this
            // check can only fail when a caller uses this constructor directly.
            if (storage == null)
            {
                throw new LoggedArgumentNullException("ctor. storage is null", log);
            }

            _repository = CommonTools.Cast<TalbeVia.Repository.Interfaces.IRepository>(repository);
            // The storage is kept by reference. Whatever state it holds at save time is what
            // receives the streams.
            _storage = storage;
        }

        /// <summary>
        /// A static field, so it is initialized before any constructor body runs. That is why the
        /// constructors can already hand it to LoggedArgumentNullException.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Public entry point for persisting the whole repository. It logs entry and exit around
        /// SaveXMLRepository, which does the actual building and writing.
        /// </summary>
        public void SaveXML()
        {
            log.Debug("Метод SaveXML(), вход");
            // Raises a LoggedException instead of letting SaveXMLRepository fail with a null
            // reference deeper inside.
            if (this.Repository == null)
                throw new LoggedException("Репозиторий не существует", log);

            // Any exception thrown while building or writing a document propagates out of here, so
            // the exit debug line is logged only after a complete save.
            SaveXMLRepository();

            log.Debug("Метод SaveXML(), выход");
        }

        /// <summary>
        /// Получение Xml документа репозитория.
        /// </summary>
        /// <returns>Ассоциативный массив. Ключ-строка, название файла. Значние - XmlDocument</returns>
        public IDictionary<string, XmlDocument> GetXML()
        {
            log.Debug("Метод GetXML(), вход");

            // A SortedList keeps the keys in sorted string order, whatever order the modules are
            // in. Its Add throws ArgumentException on a repeated key, so two modules with the same
            // name, or a module named "Groups", make GetXML throw.
            IDictionary<string, XmlDocument> result = new SortedList<string, XmlDocument>();

            // forServer is passed as true. The flag is threaded down into the module and group
            // builders.
            XmlDocument doc = RepositoryGroupToXmlDocument(true);
            // The GenerationRepository attribute is added here and not in the two public builders.
            // Documents taken directly from RepositoryGroupToXmlDocument or
            // RepositoryModuleToXmlDocument therefore carry only the version attribute.
            XmlAttribute attr = doc.CreateAttribute("GenerationRepository");
            attr.InnerText = Repository.GenerationRepository.ToString();
            doc.DocumentElement.Attributes.Append(attr);
            result.Add("Groups", doc);

            // Every module yields its own document, stamped with the same GenerationRepository
            // value as the groups document. All files produced in one call therefore share one
            // generation value.
            foreach (var module in Repository.Modules)
            {
                doc = RepositoryModuleToXmlDocument(module, true);
                attr = doc.CreateAttribute("GenerationRepository");
                attr.InnerText = Repository.GenerationRepository.ToString();
                doc.DocumentElement.Attributes.Append(attr);
                // The module name becomes both the dictionary key and, in SaveXMLRepository, the
                // storage stream name.
                result.Add(module.Name, doc);
            }

            return result;
        }

        /// <summary>
        /// Builds the groups document: a REPOSITORY root with a single GROUPS child. The root's
        /// version comes from the repository's GroupsVersionID.
        /// </summary>
        public XmlDocument RepositoryGroupToXmlDocument(bool forServer)
        {
            // XmlUtils supplies the document with its root element already created. The
            // DocumentElement below relies on that root being present.
            var newFile = XmlUtils.CreateXMLRepositoryDocument("REPOSITORY", log);
            XmlElement root = newFile.DocumentElement;

            // The GROUPS element is created unattached by Groups, already filled with GROUP
            // children, and only then appended under the root.
            root.AppendChild(Groups(newFile, forServer));

            // The version attribute is set after the children are appended. Its position among the
            // root's attributes does not depend on that order.
            root.SetAttribute("version", _repository.GroupsVersionID.ConvertTo<string>());

            return newFile;
        }

        /// <summary>
        /// Builds one module's document: a REPOSITORY root holding an OBJECTS element with one
        /// OBJECT per entity of that module.
        /// </summary>
        public XmlDocument RepositoryModuleToXmlDocument(TalbeVia.Repository.Interfaces.IRepositoryModule module, bool forServer)
        {
            var newFile = XmlUtils.CreateXMLRepositoryDocument("REPOSITORY", log);
            XmlElement root = newFile.DocumentElement;

            root.AppendChild(Module(newFile, module, forServer));

            // Each module carries its own version, taken from module.VersionID. The groups
            // document uses the repository-wide GroupsVersionID instead.
            root.SetAttribute("version", module.VersionID.ConvertTo<string>());

            return newFile;
        }

        #region Приватные методы

        /// <summary>
        /// Writes all documents to storage. The groups document goes first, then one stream per
        /// module.
        /// </summary>
        private void SaveXMLRepository()
        {
            log.Debug("Метод SaveXML(), вход");

            // Every document is built before any stream is opened. If an entity fails to
            // serialize, for example with an unknown view attribute type, nothing is written at
            // all.
            IDictionary<string, XmlDocument> nodes = GetXML();

            XmlDocument doc = nodes["Groups"];
            // The using block closes the groups stream before any module stream is opened, so only
            // one write stream is open at a time.
            using (var str = _storage.OpenForWrite("Groups"))
            {
                XmlUtils.SaveXml(str, "Новый репозиторий", log, doc);
            }

            // The module list is enumerated a second time and each document is looked up by name.
            // A module whose name is missing from the dictionary makes the indexer throw
            // KeyNotFoundException.
            foreach (var module in Repository.Modules)
            {
                doc = nodes[module.Name];
                // Opening a stream named after the module lets the storage keep each module as a
                // separate unit. Disposal at the end of the block closes the stream before the
                // next module.
                using (Stream modStr = _storage.OpenForWrite(module.Name))
                {
                    XmlUtils.SaveXml(modStr, "Новый репозиторий", log, doc);
                }
            }
        }

        /// <summary>
        /// Returns an OBJECTS element that is not yet attached to the document.
        /// RepositoryModuleToXmlDocument appends it under the root.
        /// </summary>
        private XmlNode Module(XmlDocument file, TalbeVia.Repository.Interfaces.IRepositoryModule module, bool forServer)
        {
            XmlNode elements = file.CreateNode(XmlNodeType.Element, "OBJECTS", "");
            SaveXMLEntities(file, elements, module, forServer);
            return elements;
        }

        /// <summary>
        /// Объекты
        /// </summary>
        private void SaveXMLEntities(XmlDocument file, XmlNode newElemParent, TalbeVia.Repository.Interfaces.IRepositoryModule module, bool forServer)
        {
            // Entities are written in the module's own enumeration order. Each one becomes an
            // OBJECT element appended after the previous one.
            foreach (IEntity loopTo in module.Entities)
                SaveXMLEntity(file, newElemParent, loopTo, forServer);
        }

        /// <summary>
        /// Writes one OBJECT element. First come its scalar attributes, then nested sections in a
        /// fixed order: FIELDS, REFERENCES, CHILDS, CONSTRAINTS, RIGHTCONSTRAINTS, METHODS and
        /// OVERLAYS, each only when there is something to put in it.
        /// </summary>
        private void SaveXMLEntity(XmlDocument file, XmlNode newElemParent, IEntity entity, bool forServer)
        {
            var newElem = XmlUtils.AddChild(file, newElemParent, "OBJECT", log);
            XmlUtils.AddAttribute(file, newElem, "name", entity.Name, log);

            // Parent names are joined with "%" and no separator in front of the first. For
            // example, ParentNames ["Base", "Doc"] gives parent="Base%Doc" and a single name gives
            // just that name.
            string parents = "";
            string parentsSeparator = "";
            var parentList = entity.ParentNames;
            // A null list writes no parent attribute. An empty, non-null list leaves parents as an
            // empty string, which is still written.
            if (parentList != null)
            {
                foreach (var parent in parentList)
                {
                    parents = parents + parentsSeparator + parent;
                    parentsSeparator = "%";
                }
                XmlUtils.AddAttribute(file, newElem, "parent", parents, log);
            }

            // Boolean markers such as abstract are written only when true.
            if (entity.Abstract)
            {
                XmlUtils.AddBoolAttribute(file, newElem, "abstract", true, log);
            }

            // Caption is tested only for null, so an empty caption is still written. Type, below,
            // is skipped when it is empty.
            if (entity.Caption != null)
            {
                XmlUtils.AddAttribute(file, newElem, "caption", entity.Caption, log);
            }

            if (!string.IsNullOrEmpty(entity.Type))
            {
                XmlUtils.AddAttribute(file, newElem, "type", entity.Type, log);
            }

            if (entity.IsLockable)
            {
                XmlUtils.AddBoolAttribute(file, newElem, "locable", true, log);
            }

            // typeCategory is written for every entity, as the enum's ToString name.
            XmlUtils.AddAttribute(file, newElem, "typeCategory", entity.Category.ToString(), log);

            // Usage
            XmlUtils.AddEnumAttribute(file, newElem, "usage", MemberUsage.NotDefined, entity.Usage, log);

            // The FIELDS node returned here, possibly null, is handed on so view fields land in
            // the same FIELDS element as the plain fields.
            var fieldNode = SaveXMLFields(file, newElem, entity, forServer);
            SaveXMLViewFields(file, fieldNode, newElem, entity);

            // References and children are written after the fields.
            SaveXMLReference(file, newElem, entity);
            SaveXMLChilds(file, newElem, entity);

            SaveXMLConstraints(file, newElem, entity);
            SaveXMLRightConstraints(file, newElem, entity);
            SaveXMLMethods(file, newElem, entity);
            // The entity is cast to the concrete Entity class to reach Overlays. Any other IEntity
            // implementation makes this cast throw InvalidCastException.
            SaveXMLOverlays(file, newElem, (Entity)entity);
        }

        /// <summary>
        /// Writes the plain stored attributes of an entity as FIELD elements and returns their
        /// FIELDS container. It returns null when no attribute qualifies.
        /// </summary>
        private XmlNode SaveXMLFields(XmlDocument file, XmlNode newElemParent, IEntity entity, bool forSerevr)
        {
            XmlNode fields = null;

            if (entity.Attributes.Count > 0)
            {
                bool first = true;
                foreach (IAttribute field in entity.Attributes)
                {
                    string fName = field.Name;
                    // An attribute whose name ends with this suffix is left out. For example,
                    // "Owner$DBID" has length 10, pos = 5, and Substring(5, 5) is "$DBID", so it
                    // is skipped.
                    string suffix = "$DBID";
                    int pos = fName.Length - suffix.Length;

                    bool fNameEqualDBID = false;

                    // pos must be strictly positive. A name exactly equal to "$DBID" (pos 0) or
                    // shorter is therefore never treated as a $DBID column and is written as a
                    // field.
                    if (pos > 0)
                    {
                        fNameEqualDBID = (string.Compare(fName.Substring(pos, suffix.Length), suffix) == 0);
                    }

                    // These checks test concrete classes. The attribute kinds they exclude are
                    // written elsewhere: references by SaveXMLReference, linked attributes by
                    // SaveXMLLinkedAttributes, details by SaveXMLDetail.
                    bool amI_Link = field is LinkedAttribute;

                    bool amIRef = field is ReferenceAttribute;

                    bool amIDetail = field is DetailAttribute;

                    // Only attributes that are none of reference, linked or detail, and that do
                    // not end in $DBID, become FIELD elements.
                    if (!amIRef && !fNameEqualDBID && !amI_Link && !amIDetail)
                    {
                        // FIELDS is created only on the first qualifying attribute, so an entity
                        // with nothing to write gets no empty FIELDS element from here.
                        if (first)
                        {
                            fields = XmlUtils.AddChild(file, newElemParent, "FIELDS", log);
                            first = false;
                        }

                        var fieldsFORSERVER = XmlUtils.AddChild(file, fields, "FIELD", log);
                        XmlUtils.AddAttribute(file, fieldsFORSERVER, "fieldName", field.Name, log);

                        // Column
                        if (field.Column != null)
                        {
                            XmlUtils.AddAttribute(file, fieldsFORSERVER, "column", field.Column, log);
                        }

                        if (field.DatabasePrimaryKey)
                        {
                            XmlUtils.AddBoolAttribute(file, fieldsFORSERVER,
                                "databasePK", true, log);
                        }

                        if (field.ModelPrimaryKey)
                        {
                            XmlUtils.AddBoolAttribute(file, fieldsFORSERVER,
                                "modelPK", true, log);
                        }

                        // Plain fields get their type token from DataTypesConverter. View fields
                        // build their token with the switch in SaveXMLCommonViewAttrFields
                        // instead.
                        var sType = DataTypesConverter.ToXmlString(field.Type);

                        XmlUtils.AddAttribute(file, fieldsFORSERVER,
                            "type", sType, log);

                        if (field.Calculated)
                        {
                            XmlUtils.AddBoolAttribute(file, fieldsFORSERVER,
                                "calculated", true, log);
                        }

                        // Group
                        if (field.Groups != null)
                        {
                            // The group is written only when no default group is registered for
                            // "FIELD" or the field's resolved group differs from that default.
                            // SaveXMLDefaultMemberTypes writes the default into the groups
                            // document.
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("FIELD") ||
                                (Repository.Groups.TypeDefaultGroup["FIELD"] != MakeGroup(field)))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "group", MakeGroup(field), log);
                            }
                        }

                        // Sorting
                        if (entity.DefaultSorting.Count > 0)
                        {
                            // Default sorting is matched to the field by attribute name. A match
                            // adds a sort attribute built from the entry's mode.
                            foreach (var sortEntry in entity.DefaultSorting)
                            {
                                if (sortEntry.Attribute.Name == field.Name)
                                {
                                    string sortMod = "";
                                    // Ascending becomes "+" and Descending becomes "-". Any other
                                    // mode leaves sortMod as an empty string, which is not null
                                    // and so is passed on.
                                    if (sortEntry.SortMode == SortModes.Ascending)
                                        sortMod = "+";
                                    else if (sortEntry.SortMode == SortModes.Descending)
                                        sortMod = "-";
                                    XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "sort", sortMod, log);
                                }
                            }
                        }

                        // caption
                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "caption", field.Caption, log);

                        // Create and update roles come from the attribute's role object as
                        // strings.
                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "createRole", field.RoleForAttribute.createRoleToString, log);

                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "updateRole", field.RoleForAttribute.updateRoleToString, log);

                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "format", field.FormatString, log);

                        // Width is passed with 0 as the companion integer argument. The same
                        // pattern, with 0 or -1, is used for the other numeric attributes.
                        XmlUtils.AddIntAttribute(file, fieldsFORSERVER, "width", field.DefaultWidth, 0, log);

                        // length is emitted only for Integer and String attributes.
                        if (field.Type == DataTypes.Integer ||
                            field.Type == DataTypes.String)
                        {
                            XmlUtils.AddIntAttribute(file, fieldsFORSERVER, "length", field.Length, 0, log);
                        }

                        // visibleIndex is always written as its decimal string, unlike the integer
                        // attributes around it that go through AddIntAttribute.
                        XmlUtils.AddAttribute(file, fieldsFORSERVER, "visibleIndex", field.VisibleIndex.ToString(),log);

                        XmlUtils.AddIntAttribute(file, fieldsFORSERVER, "keyNumber", field.KeyNumber, 0, log);

                        // autoSearchIndex uses -1 as the companion value, not the 0 used for width
                        // and keyNumber.
                        XmlUtils.AddIntAttribute(file, fieldsFORSERVER, "autoSearchIndex", field.AutoSearchIndex, -1, log);

                        // Enum members are nested inside this FIELD element. The call does nothing
                        // for non-enum types.
                        SaveXMLEnumValues(file, fieldsFORSERVER, field);
                    }
                }
            }

            // Null here tells SaveXMLViewFields that no FIELDS element exists yet for this entity.
            return fields;
        }

        /// <summary>
        /// Appends VIEWFIELD elements into the entity's FIELDS element. FIELDS is created only if
        /// SaveXMLFields produced none and there is at least one view attribute.
        /// </summary>
        private void SaveXMLViewFields(XmlDocument file, XmlNode xmlNode, XmlNode newElemParent, IEntity entity)
        {
            if (entity.ViewAttributes.Count > 0)
            {
                bool first = true;
                foreach (IViewAttribute field in entity.ViewAttributes)
                {
                    // When xmlNode arrives non-null, first stays true but the null test keeps this
                    // from running. Once the node is created it is non-null, so it runs at most
                    // once.
                    if (first && xmlNode == null)
                    {
                        xmlNode = XmlUtils.AddChild(file, newElemParent, "FIELDS", log);
                        first = false;
                    }
                    var fieldsFORSERVER = XmlUtils.AddChild(file, xmlNode, "VIEWFIELD", log);
                    // A ViewSwitchAttribute is written with the common attributes plus a kind
                    // marker and a SWITCH table. Every other view attribute gets only the common
                    // attributes.
                    if (field is ViewSwitchAttribute)
                    {
                        SaveXMLSwitchViewAttrFields(file, fieldsFORSERVER, field as ViewSwitchAttribute);
                    }
                    else
                    {
                        SaveXMLCommonViewAttrFields(file, fieldsFORSERVER, field);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a switch view attribute. The common attributes come first, then kind="switch",
        /// then a SWITCH child naming the switch field and listing its mapping.
        /// </summary>
        private void SaveXMLSwitchViewAttrFields(XmlDocument file, XmlNode xmlNode, ViewSwitchAttribute field)
        {
            SaveXMLCommonViewAttrFields(file, xmlNode, field);

            XmlUtils.AddAttribute(file, xmlNode, "kind", "switch", log);

            var switchNode = XmlUtils.AddChild(file, xmlNode, "SWITCH", log);
            XmlUtils.AddAttribute(file, switchNode, "switchField", field.SwitchField.Name, log);
            if (field.DefaultValue != null)
            {
                XmlUtils.AddAttribute(file, switchNode, "defaultValue", field.DefaultValue, log);
            }
            var switchTable = field.SwitchTable;
            // Each entry of the switch table becomes a VALUE element, with the key in data and the
            // mapped value in value.
            foreach (var item in switchTable)
            {
                var valueNode = XmlUtils.AddChild(file, switchNode, "VALUE", log);
                XmlUtils.AddAttribute(file, valueNode, "data", item.Key, log);
                XmlUtils.AddAttribute(file, valueNode, "value", item.Value, log);
            }
        }

        /// <summary>
        /// Writes the attributes shared by every view field: name, optional column, an XML type
        /// token, an optional group, caption and width.
        /// </summary>
        private void SaveXMLCommonViewAttrFields(XmlDocument file, XmlNode xmlNode, IViewAttribute field)
        {
            XmlUtils.AddAttribute(file, xmlNode, "fieldName", field.Name, log);

            // Column
            if (field.Column != null)
            {
                XmlUtils.AddAttribute(file, xmlNode, "column", field.Column, log);
            }

            var sType = "";

            // The enum name picks the token. For example, Integer becomes "INT", Date becomes
            // "DATE" and String becomes "STRING", while GUID, ENUM, BINARY and LONGTEXT pass
            // through unchanged.
            switch (field.Type.ToString())
            {
                case "Date":
                    sType = "DATE";
                    break;
                case "DateTime":
                    sType = "DATETIME";
                    break;
                case "Float":
                    sType = "FLOAT";
                    break;
                case "GUID":
                    sType = "GUID";
                    break;
                case "ENUM":
                    sType = "ENUM";
                    break;
                case "Integer":
                    sType = "INT";
                    break;
                case "String":
                    sType = "STRING";
                    break;
                case "Text":
                    sType = "TEXT";
                    break;
                case "BINARY":
                    sType = "BINARY";
                    break;
                case "LONGTEXT":
                    sType = "LONGTEXT";
                    break;
                case "Time":
                    sType = "TIME";
                    break;
                case "ByteArray":
                    sType = "BYTEARRAY";
                    break;
                // A type name without a case here raises RepositorySavingException. That exception
                // stops the whole GetXML run, so no file is written.
                default:
                    throw new RepositorySavingException("Неизвестный тип атрибута '" + field.Type + "'", log);
            }

            XmlUtils.AddAttribute(file, xmlNode,
                "type", sType, log);

            // Group
            if (field.Groups != null)
            {
                // Same default-group rule as plain fields, using the "FIELD" key, because view
                // fields are also written under FIELDS.
                if (!Repository.Groups.TypeDefaultGroup.ContainsKey("FIELD") ||
                    (Repository.Groups.TypeDefaultGroup["FIELD"] != MakeGroup(field)))
                {
                    XmlUtils.AddAttributeIfNotNull(file, xmlNode, "group", MakeGroup(field), log);
                }
            }
            XmlUtils.AddAttributeIfNotNull(file, xmlNode, "caption", field.Caption, log);
            XmlUtils.AddIntAttribute(file, xmlNode, "width", field.DefaultWidth, 0, log);
        }

        /// <summary>
        /// Writes an ENUM child listing the allowed values. It does so only for attributes of type
        /// DataTypes.ENUM.
        /// </summary>
        private void SaveXMLEnumValues(XmlDocument file, XmlNode newElemParent, IAttribute attribute)
        {
            if (attribute.Type != DataTypes.ENUM)
                return;

            // The ENUM element is created even when EnumValues is empty, so an enum attribute
            // always carries an ENUM child.
            var enumNode = XmlUtils.AddChild(file, newElemParent, "ENUM", log);
            // EnumValues is enumerated as key/value entries, and only the value part is written.
            // Null values are skipped by SaveXMLEnumValue.
            foreach (var enumValueEntry in attribute.EnumValues)
            {
                var enumValue = enumValueEntry.Value;
                SaveXMLEnumValue(file, enumNode, enumValue);
            }
        }

        private void SaveXMLEnumValue(XmlDocument file, XmlNode newElemParent, EnumValue enumValue)
        {
            // A null entry is skipped silently and writes no VALUE element.
            if (enumValue == null)
                return;

            var valNode = XmlUtils.AddChild(file, newElemParent, "VALUE", log);

            // intValue is written unconditionally. stringValue and resName go through the
            // IfNotNull variant.
            XmlUtils.AddAttribute(file, valNode,
                "intValue", enumValue.IntValue, log);

            XmlUtils.AddAttributeIfNotNull(file, valNode,
                "stringValue", enumValue.StringValue, log);

            XmlUtils.AddAttributeIfNotNull(file, valNode,
                "resName", enumValue.ResName, log);
        }

        /// <summary>
        /// Picks one group name from the member's group list, moving to a later group whenever it
        /// lists the current pick as a supergroup. For example, with ["Base", "Detail"], where
        /// Detail has supergroup Base, the result is "Detail".
        /// </summary>
        private string MakeGroup(IDataMember field)
        {
            string group = null;
            foreach (var sourceGroup in field.Groups)
            {
                // The first listed group is the starting candidate. With an empty list the loop
                // never runs and the method returns null.
                if (group == null)
                {
                    group = sourceGroup;
                }
                // Groups unknown to the repository are never chosen after the first pick. The
                // result therefore depends on list order and on the supergroup relations recorded
                // in the repository.
                if ((Repository.Groups.Contains(sourceGroup)) &&
                    (Repository.Groups[sourceGroup].ContainSupergroup(group)))
                    group = sourceGroup;
            }

            return group;
        }

        /// <summary>
        /// Ссылки
        /// </summary>
        private void SaveXMLReference(XmlDocument file, XmlNode newElemParent, IEntity entity)
        {
            // REFERENCES is created whenever the Referencies collection is non-empty, even if none
            // of its items is a ReferenceAttribute and it ends up with no children.
            if (entity.Referencies.Count > 0)
            {
                var referenceNode = XmlUtils.AddChild(file, newElemParent, "REFERENCES", log);
                foreach (var field in entity.Referencies)
                {
                    // Only ReferenceAttribute instances are written. Other entries in Referencies
                    // produce nothing.
                    bool amIRef = field is ReferenceAttribute;

                    if (amIRef)
                    {
                        var refereceNode = XmlUtils.AddChild(file, referenceNode, "REFERENCE", log);
                        XmlUtils.AddAttribute(file, refereceNode, "fieldName", field.Name, log);
                        // Group
                        if (field.Groups != null)
                        {
                            // Uses the "REFERENCE" default-group key, matching a DEFAULTMEMBERTYPE
                            // name of REFERENCE in the groups document.
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("REFERENCE") ||
                                (Repository.Groups.TypeDefaultGroup["REFERENCE"] != MakeGroup(field)))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, refereceNode, "group", MakeGroup(field),log);
                            }
                        }

                        // Column
                        if (field.Column != null) 
                        {
                            XmlUtils.AddAttribute(file, refereceNode,
                                "column", field.Column, log);
                        }

                        if (field.DatabasePrimaryKey)
                        {
                            XmlUtils.AddBoolAttribute(file, refereceNode,
                                "databasePK", true, log);
                        }

                        if (field.ModelPrimaryKey)
                        {
                            XmlUtils.AddBoolAttribute(file, refereceNode,
                                "modelPK", true, log);
                        }

                        if (field.Required)
                        {
                            XmlUtils.AddBoolAttribute(file, refereceNode,
                                "required", true, log);
                        }

                        if (field.Calculated)
                        {
                            XmlUtils.AddBoolAttribute(file, refereceNode,
                                "calculated", true, log);
                        }

                        // The target entity's name goes into object, and only when the target
                        // exists and has a non-empty name.
                        if ((field.Entity != null) && !string.IsNullOrEmpty(field.Entity.Name))
                        {
                            XmlUtils.AddAttribute(file, refereceNode,
                                "object", field.Entity.Name, log);
                        }

                        XmlUtils.AddAttributeIfNotNull(file, refereceNode, "createRole", field.RoleForAttribute.createRoleToString, log);

                        XmlUtils.AddAttributeIfNotNull(file, refereceNode, "updateRole", field.RoleForAttribute.updateRoleToString, log);

                        // Same length rule as plain fields: only Integer and String references get
                        // a length.
                        if (field.Type == DataTypes.Integer ||
                            field.Type == DataTypes.String)
                        {
                            XmlUtils.AddIntAttribute(file, refereceNode, "length", field.Length, 0, log);
                        }

                        XmlUtils.AddIntAttribute(file, refereceNode, "keyNumber", field.KeyNumber, 0, log);

                        XmlUtils.AddAttribute(file, refereceNode, "visibleIndex", field.VisibleIndex.ToString(),log);

                        XmlUtils.AddIntAttribute(file, refereceNode, "autoSearchIndex", field.AutoSearchIndex, -1, log);

                        // The linked attributes that read through this reference are nested inside
                        // its REFERENCE element.
                        SaveXMLLinkedAttributes(file, refereceNode, entity, field);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the entity attributes that are linked through sourceReference and writes them as
        /// LINKEDATTRIBUTE elements. The wrapping LINKEDATTRIBUTES element is created only when at
        /// least one matches.
        /// </summary>
        private void SaveXMLLinkedAttributes(XmlDocument file, XmlNode newElemParent, IEntity entity, IAttribute sourceReference)
        {
            XmlNode linkedNode = null;
            bool first = true;
            foreach (var field in entity.Attributes)
            {
                if (field is ILinkedAttribute)
                {
                    // Matching is by reference name, not object identity. The full attribute list
                    // is scanned once for every reference written.
                    if ((field as ILinkedAttribute).SourceReference.Name == sourceReference.Name)
                    {
                        if (first)
                        {
                            linkedNode = XmlUtils.AddChild(file, newElemParent, "LINKEDATTRIBUTES", log);
                            first = false;
                        }
                        var fieldsFORSERVER = XmlUtils.AddChild(file, linkedNode, "LINKEDATTRIBUTE", log);
                        XmlUtils.AddAttribute(file, fieldsFORSERVER, "name", field.Name, log);

                        // Group
                        if (field.Groups != null)
                        {
                            // Uses the "LINKEDATTRIBUTE" default-group key.
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("LINKEDATTRIBUTE") ||
                                (Repository.Groups.TypeDefaultGroup["LINKEDATTRIBUTE"] != MakeGroup(field)))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "group", MakeGroup(field), log);
                            }
                        }

                        // attributeName is the name of the attribute on the referenced entity that
                        // this linked attribute shows.
                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER,
                            "attributeName",
                            (field as ILinkedAttribute).SourceAttribute.Name, log);

                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "caption", field.Caption, log);

                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "format", field.FormatString, log);

                        // Sorting
                        if (entity.DefaultSorting.Count > 0)
                        {
                            // Default sorting is looked up by name here as well, so a linked
                            // attribute can carry a sort marker just like a plain field.
                            foreach (var sortEntry in entity.DefaultSorting)
                            {
                                if (sortEntry.Attribute.Name == field.Name)
                                {
                                    string sortMod = "";
                                    if (sortEntry.SortMode == SortModes.Ascending)
                                        sortMod = "+";
                                    else if (sortEntry.SortMode == SortModes.Descending)
                                        sortMod = "-";
                                    XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "sort", sortMod, log);
                                }
                            }
                        }

                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "createRole", field.RoleForAttribute.createRoleToString, log);

                        XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "updateRole", field.RoleForAttribute.updateRoleToString, log);

                        XmlUtils.AddIntAttribute(file, fieldsFORSERVER, "width", field.DefaultWidth, 0, log);

                        XmlUtils.AddAttribute(file, fieldsFORSERVER, "visibleIndex", field.VisibleIndex.ToString(),log);

                        // Linked attributes carry width, visibleIndex and autoSearchIndex, but no
                        // type or length.
                        XmlUtils.AddIntAttribute(file, fieldsFORSERVER, "autoSearchIndex", field.AutoSearchIndex, -1, log);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the CHILDS section, where each child becomes CHILD for one-to-many or
        /// CHILDMANY2MANY for many-to-many. CHILDS exists whenever Childs is non-empty, even if no
        /// child matches either kind.
        /// </summary>
        private void SaveXMLChilds(XmlDocument file, XmlNode newElemParent, IEntity entity)
        {
            if (entity.Childs.Count > 0)
            {
                var childsNode = XmlUtils.AddChild(file, newElemParent, "CHILDS", log);
                foreach (var child in entity.Childs)
                {
                    XmlNode childNode;

                    // Both as-casts are tried. A child of neither class produces no element.
                    var m2mChild = (child as Many2ManyChild);
                    var o2mChild = (child as One2ManyChild);
                    
                    // One-to-many children name the owning reference with parentRef, taken from
                    // OwnerReferenceName.
                    if (o2mChild != null) // one-to-many
                    {
                        childNode = XmlUtils.AddChild(file, childsNode, "CHILD", log);
                        XmlUtils.AddAttribute(file, childNode, "name", child.Name, log);

                        // Group
                        if (child.Groups != null)
                        {
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("CHILD") ||
                                (Repository.Groups.TypeDefaultGroup["CHILD"] != MakeGroup(child)))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, childNode, "group", MakeGroup(child), log);
                            }
                        }

                        if (child.Entity != null)
                        {
                            // class is the child entity's name, written only when the child has an
                            // entity.
                            XmlUtils.AddAttribute(file, childNode, "class", o2mChild.Entity.Name, log);
                        }
                        if (child.ViewOperationRight != null)
                        {
                            if (child.ViewOperationRight.Name != null)
                            {
                                // viewOperation is written only when both the right object and its
                                // name are non-null.
                                XmlUtils.AddAttribute(file, childNode, "viewOperation", o2mChild.ViewOperationRight.Name, log);
                            }
                        }
                        // Empty owner reference names are treated like null and omitted.
                        if (!string.IsNullOrEmpty(o2mChild.OwnerReferenceName))
                        {
                            XmlUtils.AddAttribute(file, childNode, "parentRef", o2mChild.OwnerReferenceName, log);
                        }

                        // The caption is taken from InternalCaption and omitted when it is null or
                        // empty.
                        if (!string.IsNullOrEmpty(o2mChild.InternalCaption))
                        {
                            XmlUtils.AddAttribute(file, childNode, "caption", o2mChild.InternalCaption, log);
                        }

                        if (child.Aggregation)
                        {
                            XmlUtils.AddBoolAttribute(file, childNode, "aggr", true, log);
                        }

                        if (child.IsModifying)
                        {
                            XmlUtils.AddBoolAttribute(file, childNode, "modifies", true, log);
                        }

                        // preload passes PreloadMode.DoNotUse and defaultLoadMode passes
                        // GroupAttributes.Standard as their companion default arguments.
                        XmlUtils.AddEnumAttribute(file, childNode, "preload", PreloadMode.DoNotUse, child.Preload, log);

                        XmlUtils.AddEnumAttribute(file, childNode, "defaultLoadMode", TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Standard, child.DefaultLoadMode, log);

                        // Resolves to the IChild overload, so child-level constraints go under
                        // this CHILD element.
                        SaveXMLConstraints(file, childNode, child);

                        // The child's own ordering goes after its constraints, in an ORDER
                        // element.
                        SaveXMLSort(file, childNode, child);
                    }
                   
                    // Many-to-many children also record the link entity and both reference names,
                    // and they are the only children that get a DETAILS section.
                    if (m2mChild != null) // many-to-many
                    {
                        childNode = XmlUtils.AddChild(file, childsNode,
                            "CHILDMANY2MANY", log);

                        XmlUtils.AddAttribute(file, childNode,
                            "name", child.Name, log);

                        // Group
                        if (child.Groups != null)
                        {
                            if (!Repository.Groups.TypeDefaultGroup.ContainsKey("CHILDMANY2MANY") ||
                                (Repository.Groups.TypeDefaultGroup["CHILDMANY2MANY"] != MakeGroup(child)))
                            {
                                XmlUtils.AddAttributeIfNotNull(file, childNode, "group", MakeGroup(child), log);
                            }
                        }

                        if (child.Entity != null)
                        {
                            XmlUtils.AddAttribute(file, childNode,
                                "class", m2mChild.Entity.Name, log);
                        }

                        if (child.ViewOperationRight != null)
                        {
                            if (child.ViewOperationRight.Name != null)
                            {
                                XmlUtils.AddAttribute(file, childNode, "viewOperation", m2mChild.ViewOperationRight.Name, log);
                            }
                        }

                        // linkEntity, parentRef and toRef are each skipped only when null. Unlike
                        // the one-to-many parentRef, an empty string is still written.
                        if (m2mChild.LinkEntityName != null)
                        {
                            XmlUtils.AddAttribute(file, childNode,
                                "linkEntity", m2mChild.LinkEntityName, log);
                        }

                        if (m2mChild.ParentRefName != null)
                        {
                            XmlUtils.AddAttribute(file, childNode,
                                "parentRef", m2mChild.ParentRefName, log);
                        }

                        if (m2mChild.ToRefName != null)
                        {
                            XmlUtils.AddAttribute(file, childNode,
                                "toRef", m2mChild.ToRefName, log);
                        }

                        if (!string.IsNullOrEmpty(m2mChild.InternalCaption))
                        {
                            XmlUtils.AddAttribute(file, childNode, "caption", m2mChild.InternalCaption, log);
                        }

                        if (child.Aggregation)
                        {
                            XmlUtils.AddBoolAttribute(file, childNode, "aggr", true, log);
                        }

                        if (child.IsModifying)
                        {
                            XmlUtils.AddBoolAttribute(file, childNode, "modifies", true, log);
                        }

                        XmlUtils.AddEnumAttribute(file, childNode, "preload", PreloadMode.DoNotUse, child.Preload, log);

                        XmlUtils.AddEnumAttribute(file, childNode, "defaultLoadMode", TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Standard, child.DefaultLoadMode, log);

                        SaveXMLConstraints(file, childNode, child);

                        SaveXMLSort(file, childNode, child);

                        // The detail attributes are looked up on the owning entity, not on the
                        // child, and are matched to this child by name.
                        SaveXMLDetail(file, childNode, entity, child);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the child's sort order as an ORDER element holding SORT entries. ORDER is created
        /// only if Sorting yields at least one entry.
        /// </summary>
        private void SaveXMLSort(XmlDocument file, XmlNode newElemParent, IChild child)
        {
            XmlNode sorted = null;
            bool first = true;
            foreach (var sort in child.Sorting)
            {
                if (first)
                {
                    sorted = XmlUtils.AddChild(file, newElemParent, "ORDER", log);
                    first = false;
                }
                var sortNode = XmlUtils.AddChild(file, sorted, "SORT", log);
                XmlUtils.AddAttribute(file, sortNode, "field", sort.Attribute.Name, log);
                string sortMod = "";
                // The mode maps to "+" or "-", and any other mode writes an empty sort value. The
                // plain AddAttribute is used here, unlike the default-sorting code.
                if (sort.SortMode == SortModes.Ascending)
                    sortMod = "+";
                else if (sort.SortMode == SortModes.Descending)
                    sortMod = "-";
                XmlUtils.AddAttribute(file, sortNode, "sort", sortMod,log);
            }
        }

        /// <summary>
        /// Writes the entity's filter constraint under CONSTRAINTS. The tree inside is produced by
        /// ConstraintSaver.
        /// </summary>
        private void SaveXMLConstraints(XmlDocument file, XmlNode newElemParent, IEntity entity)
        {
            if (entity.Constraint != null)
            {
                var constrNode = XmlUtils.AddChild(file, newElemParent, "CONSTRAINTS", log);
                ConstraintSaver.ConstraintSave(file, constrNode, entity.Constraint);
            }
        }

        /// <summary>
        /// Overload for children. It emits the same CONSTRAINTS layout under the CHILD or
        /// CHILDMANY2MANY element.
        /// </summary>
        private void SaveXMLConstraints(XmlDocument file, XmlNode newElemParent, IChild child)
        {
            if (child.Constraint != null)
            {
                var constrNode = XmlUtils.AddChild(file, newElemParent, "CONSTRAINTS", log);
                ConstraintSaver.ConstraintSave(file, constrNode, child.Constraint);
            }
        }

        /// <summary>
        /// The right constraint goes into its own RIGHTCONSTRAINTS element, serialized by the same
        /// ConstraintSaver.
        /// </summary>
        private void SaveXMLRightConstraints(XmlDocument file, XmlNode newElemParent, IEntity entity)
        {
            if (entity.RightConstraint != null)
            {
                var constrNode = XmlUtils.AddChild(file, newElemParent, "RIGHTCONSTRAINTS", log);
                ConstraintSaver.ConstraintSave(file, constrNode, entity.RightConstraint);
            }
        }

        /// <summary>
        /// Writes the entity's detail attributes that come through sourceChild as DETAIL elements.
        /// The wrapping DETAILS element is created only on the first match.
        /// </summary>
        private void SaveXMLDetail(XmlDocument file, XmlNode newElemParent, IEntity entity, IChild sourceChild)
        {
            XmlNode details = null;
            bool first = true;
            foreach (var field in entity.Attributes)
            {
                IDetailAttribute detailField = field as IDetailAttribute;
                // Detail attributes are recognized through the IDetailAttribute interface and
                // paired with the child by SourceChild name.
                if ((detailField != null) &&
                    (detailField.SourceChild.Name == sourceChild.Name))
                {
                    if (first)
                    {
                        details = XmlUtils.AddChild(file, newElemParent, "DETAILS", log);
                        first = false;
                    }
                    var attrNode = XmlUtils.AddChild(file, details, "DETAIL", log);
                    XmlUtils.AddAttribute(file, attrNode, "name", field.Name, log);

                    // Group
                    if (field.Groups != null)
                    {
                        if (!Repository.Groups.TypeDefaultGroup.ContainsKey("DETAIL") ||
                            (Repository.Groups.TypeDefaultGroup["DETAIL"] != MakeGroup(field)))
                        {
                            XmlUtils.AddAttributeIfNotNull(file, attrNode, "group", MakeGroup(field), log);
                        }
                    }

                    XmlUtils.AddAttributeIfNotNull(file, attrNode,
                        "attributeName",
                        detailField.SourceAttribute.Name, log);

                    XmlUtils.AddAttributeIfNotNull(file, attrNode,
                        "caption", detailField.Caption, log);

                    XmlUtils.AddAttributeIfNotNull(file, attrNode,
                        "format", detailField.FormatString, log);

                    // Sorting
                    if (entity.DefaultSorting.Count > 0)
                    {
                        foreach (var sortEntry in entity.DefaultSorting)
                        {
                            if (sortEntry.Attribute.Name == field.Name)
                            {
                                string sortMod = "";
                                if (sortEntry.SortMode == SortModes.Ascending)
                                    sortMod = "+";
                                else if (sortEntry.SortMode == SortModes.Descending)
                                    sortMod = "-";
                                XmlUtils.AddAttributeIfNotNull(file, attrNode, "sort", sortMod, log);
                            }
                        }
                    }

                    XmlUtils.AddAttributeIfNotNull(file, attrNode, "createRole", field.RoleForAttribute.createRoleToString, log);

                    XmlUtils.AddAttributeIfNotNull(file, attrNode, "updateRole", field.RoleForAttribute.updateRoleToString, log);

                    XmlUtils.AddIntAttribute(file, attrNode, "width", field.DefaultWidth, 0, log);

                    XmlUtils.AddAttribute(file, attrNode, 
                        "visibleIndex",
                        field.VisibleIndex.ToString(),
                        log);

                    // linkPK appears only when IsLinkKey is true.
                    XmlUtils.AddBoolAttributeIfTrue(file, attrNode,
                        "linkPK",
                        detailField.IsLinkKey, log);

                    XmlUtils.AddIntAttribute(file, attrNode,
                        "autoSearchIndex",
                        field.AutoSearchIndex, -1, log);
                }
            }
        }

        /// <summary>
        /// Writes the METHODS section. It returns early for a null or empty method collection, so
        /// no empty METHODS element is written.
        /// </summary>
        private void SaveXMLMethods(XmlDocument file, XmlNode entityNode, IEntity entity)
        {
            if (entity.Methods == null || entity.Methods.Count == 0)
                return;

            XmlNode methodsRoot = XmlUtils.AddChild(file, entityNode, "METHODS", log);

            // Only the dictionary's values are written. Each method's own Name supplies its name
            // attribute.
            foreach (var method in entity.Methods.Values)
            {
                SaveXmlAnyMethod(file, methodsRoot, method);
            }
        }

        /// <summary>
        /// Writes one METHOD element with its name, return type and usage. PARAMETERS is added only
        /// if the method has at least one parameter.
        /// </summary>
        private void SaveXmlAnyMethod(XmlDocument file, XmlNode methodsRoot, TalbeVia.Repository.Interfaces.IMethod method)
        {
            XmlNode methodNode = XmlUtils.AddChild(file, methodsRoot, "METHOD", log);

            XmlUtils.AddAttribute(file, methodNode, "name", method.Name, log);
            // The return type is written as its ToString text.
            XmlUtils.AddAttribute(file, methodNode, "returnType", method.ReturnType.ToString(), log);

            // Usage
            XmlUtils.AddEnumAttribute(file, methodNode, "usage", MemberUsage.NotDefined, method.Usage, log);

            // Парамтеры
            if (method.Parameters != null && method.Parameters.Count > 0)
            {
                var parametersNode = XmlUtils.AddChild(file, methodNode, "PARAMETERS", log);
                foreach (var parameter in method.Parameters)
                {
                    SaveXmlMethodParameter(file, parametersNode, parameter);
                }
            }
        }

        /// <summary>
        /// Writes one PARAMETER element. required appears only when true, and direction passes
        /// System.Data's ParameterDirection.Input as its companion default.
        /// </summary>
        private void SaveXmlMethodParameter(XmlDocument file, XmlNode paramsNode, TalbeVia.Repository.Interfaces.IParameter parameter)
        {
            var parameterNode = XmlUtils.AddChild(file, paramsNode, "PARAMETER", log);

            XmlUtils.AddAttribute(file, parameterNode, "name", parameter.Name, log);
            XmlUtils.AddBoolAttributeIfTrue(file, parameterNode, "required", parameter.Required, log);

            XmlUtils.AddEnumAttribute(file, parameterNode, "direction", ParameterDirection.Input, parameter.Direction, log);

            // The parameter type is written as the DataType's ToString text. This is not the token
            // mapping used for view fields.
            XmlUtils.AddAttribute(file, parameterNode, "type", parameter.DataType.ToString(), log);
        }

        /// <summary>
        /// Writes the OVERLAYS section from the concrete Entity's overlay list, one FIELD element
        /// per overlay, and logs entry and exit.
        /// </summary>
        private void SaveXMLOverlays(XmlDocument file, XmlNode entityNode, Entity entity)
        {
            log.DebugFormat("SaveXMLOverlays: entity {0}", entity);
            // With no overlays the method logs and returns, so no empty OVERLAYS element is
            // produced.
            if (entity.Overlays.Count == 0)
            {
                log.Debug("SaveXMLOverlays: нет оверлеев для сохранения, выход");
                return;
            }
            XmlNode overlaysNode = XmlUtils.AddChild(file, entityNode,
                "OVERLAYS", log);

            foreach (var over in entity.Overlays)
            {
                var fieldsFORSERVER = XmlUtils.AddChild(file, overlaysNode,
                    "FIELD", log);

                XmlUtils.AddAttribute(file, fieldsFORSERVER,
                    "fieldName", over.Name, log);

                // caption
                XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER,
                    "caption",
                    over.Caption, log);

                // For overlays visibleIndex goes through AddIntAttribute with -1 as the companion
                // value. Regular fields write it unconditionally as a string.
                XmlUtils.AddIntAttribute(file, fieldsFORSERVER,
                    "visibleIndex",
                    over.VisibleIndex, -1, log);

                // Overlay roles are written from CreateRole and UpdateRole directly, not through a
                // RoleForAttribute object.
                XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "createRole", over.CreateRole, log);

                XmlUtils.AddAttributeIfNotNull(file, fieldsFORSERVER, "updateRole", over.UpdateRole, log);
            }
            log.Debug("SaveXMLOverlays, выход");
        }

        /// <summary>
        /// Группы
        /// </summary>
        private XmlNode Groups(XmlDocument file, bool forServer)
        {
            // Returns a GROUPS element that is not yet attached. RepositoryGroupToXmlDocument
            // appends it under the root.
            XmlNode elements = file.CreateNode(XmlNodeType.Element, "GROUPS", "");
            SaveXMLGroups(file, elements, forServer);
            return elements;
        }


        /// <summary>
        /// Группы
        /// </summary>
        private void SaveXMLGroups(XmlDocument file, XmlNode newElemParent, bool forServer)
        {
            // The foreach casts each item to Group, so a non-Group item in the collection throws
            // InvalidCastException.
            foreach (Group group in Repository.Groups)
            {
                var newElemGroup = XmlUtils.AddChild(file, newElemParent, "GROUP", log);
                XmlUtils.AddAttribute(file, newElemGroup,
                    "name", group.Name, log);
                // Each GROUP lists the member kinds it is the default for, then the subgroups it
                // includes.
                SaveXMLDefaultMemberTypes(file, newElemGroup, group);

                SaveXMLSubGroup(file, newElemGroup, group);
            }
        }

        /// <summary>
        /// Inverts the TypeDefaultGroup map for one group. For example, with {FIELD: "Main", CHILD:
        /// "Main", REFERENCE: "Refs"}, group Main gets DEFAULTMEMBERTYPE elements FIELD and CHILD.
        /// </summary>
        private void SaveXMLDefaultMemberTypes(XmlDocument file, XmlNode newElemParent, Group group)
        {
            // This pre-check keeps groups that are not a default for any kind from getting an
            // empty DEFAULTMEMBERTYPES element.
            if (Repository.Groups.TypeDefaultGroup.Values.Contains(group.Name))
            {
                XmlNode defaultMemberTypes = XmlUtils.AddChild(file, newElemParent,
                    "DEFAULTMEMBERTYPES", log);
                foreach (KeyValuePair<string, string> memberTypeKey in Repository.Groups.TypeDefaultGroup)
                {
                    if (memberTypeKey.Value == group.Name)
                    {
                        string memberType = memberTypeKey.Key;
                        XmlNode memberTypeNode = XmlUtils.AddChild(file, defaultMemberTypes,
                            "DEFAULTMEMBERTYPE", log);
                        XmlUtils.AddAttribute(file, memberTypeNode,
                            "name", memberType, log);
                    }
                }
            }
        }

        /// <summary>
        /// Подгруппы
        /// </summary>
        private void SaveXMLSubGroup(XmlDocument file, XmlNode newElemParent, Group group)
        {
            // INCLUDES is written only when the group has subgroups. Each INCLUDE carries one
            // subgroup name.
            if (group.SubGroups.Count > 0)
            {
                var newElemSubGroup = XmlUtils.AddChild(file, newElemParent,
                    "INCLUDES", log);
                foreach (var subGroup in group.SubGroups)
                {
                    var subGroupNode = XmlUtils.AddChild(file, newElemSubGroup,
                        "INCLUDE", log);
                    XmlUtils.AddAttribute(file, subGroupNode,
                        "subgroup", subGroup, log);
                }
            }
        }
        #endregion
    }
}
