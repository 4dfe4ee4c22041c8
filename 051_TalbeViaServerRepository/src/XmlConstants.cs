/*
 * Gathers, as compile-time string constants, the element and attribute names of the repository
 * XML, along with a few fixed attribute values and setting names. Element names are uppercase and
 * most attribute names are camelCase. XML names are case-sensitive, so each value must match the
 * document's spelling exactly. Many constants share one value, such as the many "name" attributes
 * or the two "UPDATE" elements, and changing one of them leaves its twins unchanged. Because these
 * are const fields, other assemblies embed the values when they compile and must be rebuilt after
 * any change.
 */
namespace TalbeVia.Server.Repository
{
    public class XmlConstants
    {
        // root path to include repository
        public const string RepositoryModulesPath = "RepositoryModulesPath";

        public const string BackupRepository = "BackupRepository";
        public const string RepositoryXML = "Repository";
        public const string NewRepositoryXML = "NewRepository";
        /// <summary>
        /// Unlike the other values here, this one carries an .xml extension, so it reads as the end
        /// of a file name rather than as an element or attribute name.
        /// </summary>
        public const string DefaultNewRepositorySuffix = "NewRepository.xml";

        public const string NodeREPOSITORY = "REPOSITORY";
        public const string NodeGROUPS = "GROUPS";
        public const string NodeGROUP = "GROUP";
        public const string NodeDEFAULTMEMBERTYPES = "DEFAULTMEMBERTYPES";
        public const string NodeDEFAULTMEMBERTYPE = "DEFAULTMEMBERTYPE";
        public const string NodeMEMBERTYPEATTRIBUTE = "MEMBERTYPEATTRIBUTE";
        public const string NodeINCLUDES = "INCLUDES";
        public const string NodeINCLUDE = "INCLUDE";
        /// <summary>
        /// The constant names say ENTITIES and ENTITIY, but the XML elements they match are spelled
        /// OBJECTS and OBJECT.
        /// </summary>
        public const string NodeENTITIES = "OBJECTS";
        public const string NodeENTITIY = "OBJECT";
        /// <summary>
        /// This has the same value as NodeReferenceUpdate, so both constants match one element
        /// name, and only the place where it is read tells them apart.
        /// </summary>
        public const string NodeENTITIUpdate = "UPDATE";
        public const string NodeReferenceUpdate = "UPDATE";
        public const string NodeCHILDS = "CHILDS";
        public const string NodeCHILD = "CHILD";
        public const string NodeFIELDS = "FIELDS";
        public const string NodeFIELD = "FIELD";
        public const string NodeOVERLAYS = "OVERLAYS";
        public const string NodeVIEWFIELD = "VIEWFIELD";

        public const string NodeCONSTRAINTS = "CONSTRAINTS";
        public const string NodeREFERENCES = "REFERENCES";
        public const string NodeENUM = "ENUM";
        /// <summary>
        /// This is the same string as SwitchViewValueElement, so a VALUE element is matched by
        /// either constant.
        /// </summary>
        public const string NodeVALUE = "VALUE";
        public const string NodeREFERENCE = "REFERENCE";
        public const string NodeLINKEDATTRIBUTES = "LINKEDATTRIBUTES";

        public const string NodeLINKEDATTRIBUTE = "LINKEDATTRIBUTE";



        public const string NodeJOINS = "JOINS";
        public const string NodeJOIN = "JOIN";
        public const string NodeRIGHTCONSTRAINTS = "RIGHTCONSTRAINTS";

        public const string NodeCHILDMANY2MANY = "CHILDMANY2MANY";

        public const string NodeORDER = "ORDER";
        public const string NodeSORT = "SORT";

        public const string NodeDETAILS = "DETAILS";
        public const string NodeDETAIL = "DETAIL";

        public const string AttrVersionID = "version";

        /// <summary>
        /// The value "name" is shared by AttrDefaultMemberTypeName, AttrMemberTypeAttribute,
        /// AttrEntityName, AttrChildName, AttrLinkedName, AttrMethodName, AttrStoredProcName and
        /// AttrParameterName, so a search by value finds all of them.
        /// </summary>
        public const string AttrGroupName = "name";

        public const string AttrDefaultMemberTypeName = "name";

        public const string AttrMemberTypeAttribute = "name";

        public const string AttrSubgroupName = "subgroup";

        public const string AttrEntityName = "name";
        public const string AttrEntityTable = "table";
        public const string AttrEntityView = "view";
        public const string AttrEntityAlias = "alias";
        public const string AttrEntityParent = "parent";
        public const string AttrEntityOptionalParent = "optionalParent";
        public const string AttrEntityIsAbstract = "abstract";
        public const string AttrMemberGroup = "group";

        public const string AttrMemberCaption = "caption";
        public const string AttrEntityCategory = "typeCategory";
        /// <summary>
        /// AttrFieldType, AttrMethodType and AttrParameterType use the same value "type", so the
        /// element being read decides what the attribute means.
        /// </summary>
        public const string AttrEntityType = "type";
        public const string AttrEntityIsLocable = "locable";


        public const string AttrEntityIsTableOwner = "tableOwner";


        public const string AttrSort = "sort";

        public const string AttrField = "field";
        /// <summary>
        /// This holds the same value, "fieldName", as AttrRefName. Likewise AttrField equals
        /// AttrSortAttributeColumn, both being "field".
        /// </summary>
        public const string AttrFieldName = "fieldName";
        public const string AttrFieldColumn = "column";
        public const string AttrFieldDbPK = "databasePK";
        public const string AttrFieldModelPK = "modelPK";
        public const string AttrFieldType = "type";
        public const string AttrFieldPhysType = "physType";
        public const string AttrFieldRequired = "required";
        public const string AttrFieldCalculatedExpression = "calculatedExpression";
        public const string AttrFieldCalculated = "calculated";
        public const string AttrFieldExprForCreation = "expressionForCreation";
        public const string AttrFieldExprForUpdate = "expressionForUpdate";

        /// <summary>
        /// Имя роли, которой должен обладать клиент, чтобы получить право создавать (а также и редактировать)
        /// записи в полях, если эти поля - внешние ключи (влияет на реферальные поля и на множественные наследования).
        /// Если кроме этого запись должны создавать клиенты, у которых есть роль NEW_FOO, где FOO - имя
        /// наследуемой сущности, то перед именем роли следует поставить '+', - таких ролей может быть перечислено несколько,
        /// - соответственно, поля для создания записей этих сущностей будут заполнены.
        /// </summary>
        public const string AttrFieldcreateRole = "createRole";

        /// <summary>
        /// Имя роли, которой должен обладать клиент, чтобы получить право редактировать записи, если эти поля -
        /// внешние ключи (влияет на реферальные поля и на множественные наследования).
        /// Если кроме этого записи должны редактировать клиенты, у которых есть роль NEW_FOO, где FOO - имя
        /// наследуемой сущности, то перед именем роли следует поставить '+', - таких ролей может быть перечислено несколько,
        /// - соответственно, поля для создания записей этих сущностей будут заполнены.
        /// </summary>
        public const string AttrFieldupdateRole = "updateRole";

        /// <summary>
        /// The constant is named for a table, but the attribute it matches is spelled "join".
        /// </summary>
        public const string AttrFieldTable = "join";
        public const string AttrFieldFormat = "format";
        public const string AttrFieldSQLFormat = "sqlFormat"; // формат для сортировки по полю на SQL-сервере
        public const string AttrFieldVisibleIndex = "visibleIndex";
        public const string AttrFieldLength = "length";
        public const string AttrFieldWidth = "width";
        public const string AttrFieldAutoIncrement = "autoIncrement";
        public const string AttrFieldAutoSearchIndex = "autoSearchIndex";

        public const string AttrRefName = "fieldName";

        public const string AttrEnumIntValue = "intValue";
        public const string AttrEnumStringValue = "stringValue";
        public const string AttrEnumResName = "resName";

        /// <summary>
        /// This attribute is spelled "object", the lowercase form of the OBJECT element name that
        /// NodeENTITIY holds.
        /// </summary>
        public const string AttrRefEntity = "object";
        public const string AttrRefModel = "modelRef";


        public const string AttrJoinAlias = "alias";
        public const string AttrJoinTable = "joinTable";
        public const string AttrJoinFromColumn = "joinFrom";
        public const string AttrJoinFromTable = "parentTable";
        public const string AttrJoinToColumn = "joinTo";

        /// <summary>
        /// This has the same value as AttrFieldcreateRole. JoinCreateRoleUnused, placed below it,
        /// is a value rather than an attribute name.
        /// </summary>
        public const string AttrJoinCreateRole = "createRole";
        public const string JoinCreateRoleUnused = "Unused";

        public const string AttrChildName = "name";
        public const string AttrChildEntity = "class";
        public const string AttrChildLinkEntity = "linkEntity";
        public const string AttrChildToRef = "toRef";
        public const string AttrChildParentRef = "parentRef";
        public const string AttrChildViewOperation = "viewOperation";
        /// <summary>
        /// This duplicates AttrChildParentRef exactly, and both match the parentRef attribute.
        /// </summary>
        public const string AttrChildRef = "parentRef";
        public const string AttrChildAgr = "aggr";
        public const string AttrChildModifies = "modifies";
        public const string AttrChildPreload = "preload";
        public const string AttrChildDefaultLoadMode = "defaultLoadMode";

        public const string AttrMChildTable = "linkTable";

        public const string AttrMChildRefColumn = "refColumn";

        public const string AttrMChildOwnerColumn = "ownerColumn";


        public const string AttrSortAttributeColumn = "field";

        public const string AttrLinkedName = "name";

        public const string AttrSourceAttributeName = "attributeName";

        public const string AttrKeyNumber = "keyNumber";

        public const string AttrParentFieldName = "parentFieldName";

        public const string AttrLinkPrimaryKey = "linkPK";

        public const string AttrEntityLimitLists = "limitLists";



        // Тип представления для объекта. По умолчанию - обычное представление. Если тип "switch" - возможные
        // представления определяются в блоке SWITCH и его подэлементах.
        public const string Kind = "kind";
        /// <summary>
        /// This is a value of the kind attribute rather than a name. It is lowercase while
        /// SwitchViewMainElement is uppercase, so the two strings can't stand in for each other.
        /// </summary>
        public const string SwitchViewAttrType = "switch";

        public const string SwitchViewMainElement = "SWITCH";
        public const string SwitchViewValueElement = "VALUE";

        // - имя поля с данными о представлении
        public const string SwitchViewDataAttr = "data";

        public const string SwitchViewValueAttr = "value";

        /// <summary>
        /// This is the same string as AttrParameterDefault, so "defaultValue" is matched under
        /// either constant.
        /// </summary>
        public const string SwitchViewDefValue = "defaultValue";

        public const string SwitchViewSwitchField = "switchField";

        // Имена полей, используемое в репозитории по умолчанию
        public const string DefaultIdColumn = "ID";


        public const string NodeMETHODS = "METHODS";
        public const string NodeMETHOD = "METHOD";
        /// <summary>
        /// NodeSP and MethodTypeStoredProc both equal "SP". One names an element, and the other is
        /// a method type value listed next to MethodTypeNativeCode.
        /// </summary>
        public const string NodeSP = "SP";

        public const string NodeDBPARAMETERS = "DBPARAMETERS";
        public const string NodeDBPARAMETER = "DBPARAMETER";

        public const string NodeMAPPING = "MAPPING";
        public const string NodeMAP = "MAP";

        public const string NodePARAMETERS = "PARAMETERS";
        public const string NodePARAMETER = "PARAMETER";

        /// <summary>
        /// These method type values sit apart from the attribute names. "Native" starts with a
        /// capital letter, unlike the camelCase attribute names around it.
        /// </summary>
        public const string MethodTypeStoredProc = "SP";
        public const string MethodTypeNativeCode = "Native";


        public const string AttrMethodName = "name";
        public const string AttrMethodType = "type";
        public const string AttrMethodUsage = "usage";
        public const string AttrMethodReturnType = "returnType";

        public const string AttrStoredProcName = "name";

        public const string AttrListColumnName = "listColumn";

        public const string AttrParameterName = "name";
        public const string AttrParameterType = "type";
        public const string AttrParameterDirection = "direction";
        public const string AttrParameterDefault = "defaultValue";
        public const string AttrParameterIsResult = "isResult";


        public const string AttrOrder = "order";

        /// <summary>
        /// These two attribute names differ only by the "db" prefix, which mirrors the split
        /// between the PARAMETERS and DBPARAMETERS nodes.
        /// </summary>
        public const string AttrMapMethodParameter = "parameter";
        public const string AttrMapDBParameter = "dbParameter";
    }

}
