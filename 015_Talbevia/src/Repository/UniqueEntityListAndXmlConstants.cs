/*
 * Holds two separate things: a list of entities that keeps at most one entity per name, and the
 * string names of the elements and attributes in the repository XML. UniqueEntityList has only
 * explicit IList<IEntity> members, and each one forwards to a private KeyedCollection that indexes
 * entities by Name, ignoring case under the current culture. Add quietly skips a name that is
 * already present. The positional and equality-based members pass straight through and follow the
 * keyed collection's own rules. XmlConstants is a flat table of const strings: element names in
 * upper case, attribute names mostly in camel case.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Every member is an explicit interface implementation, so callers reach the list only through
    /// an IList&lt;IEntity&gt;, ICollection&lt;IEntity&gt; or IEnumerable reference, never through
    /// the class type.
    /// </summary>
    [Serializable]
    internal class UniqueEntityList : IList<IEntity>
    {
        // IList members
            int IList<IEntity>.IndexOf(IEntity item)
            {
                // Uses the item's own equality (Collection<T>.IndexOf), not its name, so a
                // different object that carries an existing name still gives -1 unless IEntity's
                // Equals says otherwise.
                return list.IndexOf(item);
            }

            void IList<IEntity>.Insert(int index, IEntity item)
            {
                // Unlike Add, this does not skip a duplicate: KeyedCollection throws
                // ArgumentException when the item's name is already a key. A null item fails in
                // GetKeyForItem.
                list.Insert(index, item);
            }

            void IList<IEntity>.RemoveAt(int index)
            {
                // KeyedCollection also drops the name from its key lookup, so the same name can be
                // added again afterwards.
                list.RemoveAt(index);
            }

            IEntity IList<IEntity>.this[int index]
            {
                get { return list[index]; }
                // Replacing an item with one of another name throws if that name is already used
                // elsewhere. A name equal under the comparer is allowed: setting slot 0, which
                // holds "Orders", to an entity named "ORDERS" just replaces it.
                set { list[index] = value; }
            }




        // ICollection members
            void ICollection<IEntity>.Add(IEntity item)
            {
                // Contains checks by key (the entity name), so an entity whose name is already
                // present is silently skipped instead of throwing; a null item would fail on
                // item.Name.
                if (!list.Contains(item.Name)) list.Add(item);
            }

            void ICollection<IEntity>.Clear()
            {
                list.Clear();
            }

            bool ICollection<IEntity>.Contains(IEntity item)
            {
                // Searches by item equality, linearly, not by name, so this can return false for
                // an entity whose name Add would still refuse.
                return list.Contains(item);
            }

            void ICollection<IEntity>.CopyTo(IEntity[] array, int arrayIndex)
            {
                list.CopyTo(array, arrayIndex);
            }

            int ICollection<IEntity>.Count 
            {
                get { return list.Count; }
            }

            bool ICollection<IEntity>.IsReadOnly 
            {
                // Goes through coll because Collection<T> implements IsReadOnly only explicitly. A
                // KeyedCollection built with its parameterless base gives false here.
                get { return coll.IsReadOnly; }
            }

            bool ICollection<IEntity>.Remove(IEntity item)
            {
                return list.Remove(item);
            }

        // IEnumerable members
            IEnumerator<IEntity> IEnumerable<IEntity>.GetEnumerator()
            {
                return list.GetEnumerator();
            }

            System.Collections.IEnumerator IEnumerable.GetEnumerator()
            {
                // Also goes through the interface view, which returns the same enumerator as the
                // generic GetEnumerator.
                return coll.GetEnumerator();
            }

            /// <summary>
            /// Interface view of the inner list, needed to reach members that Collection&lt;T&gt;
            /// implements explicitly.
            /// </summary>
            ICollection<IEntity> coll
            {
                get { return list; }
            }

        /// <summary>
        /// The only storage, created with each instance and never replaced, so every interface
        /// member above works on the same collection.
        /// </summary>
        private readonly List list = new List();

        #region inner classes
            /// <summary>
            /// The outer class is [Serializable] and keeps an instance of this type in a field, and
            /// binary serialization needs every field's type to be serializable, so this class
            /// carries the attribute too.
            /// </summary>
            [Serializable()]
            private class List: KeyedCollection<string, IEntity>
            {
                /// <summary>
                /// Keys compare case-insensitively under the current culture: "Customer" and
                /// "CUSTOMER" are the same key, so Add keeps only the first of them.
                /// </summary>
                public List() : base(StringComparer.CurrentCultureIgnoreCase) { }
                protected override string GetKeyForItem(IEntity item)
                {
                    // The name is cached as the lookup key when the item is added, so renaming an
                    // entity while it is in the list leaves the lookup under its old name.
                    return item.Name;
                }
            }
        #endregion
    }

    /// <summary>
    /// These are const fields, so assemblies that use them embed the values when they compile;
    /// changing a value takes effect in other assemblies only after they are rebuilt. Several
    /// constants share one value, so a value alone does not tell you which constant it came from.
    /// </summary>
    public class XmlConstants
    {
        public const string RepositoryModulesPath = "RepositoryModulesPath";
        public const string BackupRepository = "BackupRepository";

        public const string RepositoryXML = "Repository";
        public const string NewRepositoryXML = "NewRepository";
        public const string NodeREPOSITORY = "REPOSITORY";

        public const string NodeGROUPS = "GROUPS";
        public const string NodeGROUP = "GROUP";

        public const string NodeDEFAULTMEMBERTYPES = "DEFAULTMEMBERTYPES";
        public const string NodeDEFAULTMEMBERTYPE = "DEFAULTMEMBERTYPE";
        public const string NodeMEMBERTYPEATTRIBUTE = "MEMBERTYPEATTRIBUTE";

        public const string NodeINCLUDES = "INCLUDES";
        public const string NodeINCLUDE = "INCLUDE";

        /// <summary>
        /// The element names differ from the constant names: entities are written as OBJECTS and
        /// OBJECT.
        /// </summary>
        public const string NodeENTITIES = "OBJECTS";
        public const string NodeENTITIY = "OBJECT";

        public const string NodeENTITIUpdate = "UPDATE";

        public const string NodeCHILDS = "CHILDS";
        public const string NodeCHILD = "CHILD";

        public const string NodeFIELDS = "FIELDS";
        public const string NodeFIELD = "FIELD";

        public const string NodeOVERLAYS = "OVERLAYS";

        public const string NodeVIEWFIELD = "VIEWFIELD";

        public const string NodeCONSTRAINTS = "CONSTRAINTS";

        public const string NodeREFERENCES = "REFERENCES";

        public const string NodeENUM = "ENUM";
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

        /// <summary>
        /// Attribute names are case-sensitive in XML, so "version" and "Version" count as different
        /// attributes.
        /// </summary>
        public const string AttrVersionID = "version";

        public const string AttrGroupName = "name";

        /// <summary>
        /// The group, member type, entity, child, linked, method, stored procedure and parameter
        /// constants all have the value "name". Each one is used on its own element.
        /// </summary>
        public const string AttrDefaultMemberTypeName = "name";
        public const string AttrMemberTypeAttribute = "name";

        public const string AttrSubgroupName = "subgroup";

        public const string AttrEntityName = "name";
        public const string AttrEntityTable = "table";
        public const string AttrEntityView = "view";
        public const string AttrEntityAlias = "alias";
        public const string AttrEntityParent = "parent";
        public const string AttrEntityIsAbstract = "abstract";
        public const string AttrMemberGroup = "group";
        public const string AttrMemberCaption = "caption";
        public const string AttrEntityCategory = "typeCategory";
        public const string AttrEntityType = "type";
        public const string AttrEntityIsLocable = "locable";
        public const string AttrEntityIsTableOwner = "tableOwner";

        public const string AttrSort = "sort";

        public const string AttrField = "field";
        /// <summary>
        /// AttrRefName (208) has this same value, "fieldName".
        /// </summary>
        public const string AttrFieldName = "fieldName";
        public const string AttrFieldColumn = "column";
        public const string AttrFieldDbPK = "databasePK";
        public const string AttrFieldModelPK = "modelPK";
        public const string AttrFieldType = "type";
        public const string AttrFieldRequired = "required";
        public const string AttrFieldCalculated = "calculated";
        public const string AttrFieldcreateRole = "createRole";
        public const string AttrFieldupdateRole = "updateRole";
        public const string AttrFieldFormat = "format";
        public const string AttrFieldSQLFormat = "sqlFormat";
        public const string AttrFieldVisibleIndex = "visibleIndex";
        public const string AttrFieldLength = "length";
        public const string AttrFieldWidth = "width";
        public const string AttrFieldAutoSearchIndex = "autoSearchIndex";


        public const string AttrRefName = "fieldName";

        public const string AttrEnumIntValue = "intValue";
        public const string AttrEnumStringValue = "stringValue";
        public const string AttrEnumResName = "resName";

        public const string AttrRefEntity = "object";
        public const string AttrRefModel = "modelRef";

        public const string AttrJoinAlias = "alias";
        public const string AttrJoinCreateRole = "createRole";
        /// <summary>
        /// An attribute value, not a name: the text that createRole on a join can hold.
        /// </summary>
        public const string JoinCreateRoleUnused = "Unused";

        public const string AttrChildName = "name";
        public const string AttrChildEntity = "class";
        public const string AttrChildLinkEntity = "linkEntity";
        public const string AttrChildToRef = "toRef";
        public const string AttrChildParentRef = "parentRef";
        public const string AttrChildViewOperation = "viewOperation";
        /// <summary>
        /// Same value as AttrChildParentRef, so both constants read and write the same attribute.
        /// </summary>
        public const string AttrChildRef = "parentRef";
        public const string AttrChildAgr = "aggr";
        public const string AttrChildModifies = "modifies";
        public const string AttrChildPreload = "preload";
        public const string AttrChildDefaultLoadMode = "defaultLoadMode";

        public const string AttrMChildTable = "linkTable";
        public const string AttrMChildRefColumn = "refColumn";
        public const string AttrMChildOwnerColumn = "ownerColumn";

        /// <summary>
        /// Same value as AttrField, "field".
        /// </summary>
        public const string AttrSortAttributeColumn = "field";

        public const string AttrLinkedName = "name";
        public const string AttrSourceAttributeName = "attributeName";

        public const string AttrKeyNumber = "keyNumber";

        public const string AttrLinkPrimaryKey = "linkPK";

        public const string Kind = "kind";

        public const string SwitchViewAttrType = "switch";
        public const string SwitchViewMainElement = "SWITCH";
        /// <summary>
        /// Same element name as NodeVALUE, which is listed under the ENUM element.
        /// </summary>
        public const string SwitchViewValueElement = "VALUE";
        public const string SwitchViewDataAttr = "data";
        public const string SwitchViewValueAttr = "value";
        public const string SwitchViewDefValue = "defaultValue";
        public const string SwitchViewSwitchField = "switchField";

        /// <summary>
        /// A column name, not an XML name.
        /// </summary>
        public const string DefaultIdColumn = "ID";

        public const string NodeMETHODS = "METHODS";
        public const string NodeMETHOD = "METHOD";

        public const string NodeSP = "SP";

        public const string NodeDBPARAMETERS = "DBPARAMETERS";
        public const string NodeDBPARAMETER = "DBPARAMETER";

        public const string NodeMAPPING = "MAPPING";
        public const string NodeMAP = "MAP";

        public const string NodePARAMETERS = "PARAMETERS";
        public const string NodePARAMETER = "PARAMETER";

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

        public const string AttrMapMethodParameter = "parameter";
        public const string AttrMapDBParameter = "dbParameter";
    }
}
