using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// The forms in which the card converter adds entities, attributes and references and sets an
    /// attribute's SQL format and type: each hands on to the repository's own method of the same
    /// order of arguments.
    /// </summary>
    public static class ServerRepositoryExtensions
    {
        /// <summary>
        /// An entity that cannot be locked.
        /// </summary>
        public static Entity AddEntity(this RepositoryModule module, string name, bool isAbstract, string table, string tableAlias,
                                       string view, string parent, string optionalParents, string caption, string type)
        {
            return module.AddEntity(name, isAbstract, table, tableAlias, view, parent, optionalParents, caption, type, false);
        }

        public static Entity AddEntity(this RepositoryModule module, string name, bool isBase, string table, string alias,
                                       string view, string parent, string childs, string caption, string form, bool isSingle)
        {
            return module.AddEntity(name, isBase, table, alias, view, parent, childs, caption, form, isSingle);
        }

        public static Attribute AddAttribute(this Entity entity, string name, DataTypes datatype, string styleId, string column,
                                             string join, bool isKey, bool usedInView, bool isParent, string controlType,
                                             string validate, string defaultValue, string GuestEditStatus, string AdminEditStatus,
                                             SortModes sort, string caption, string action, int width, string formula,
                                             string VisibleIndex, string valueLength, int KeyNumber, string ParentFieldName,
                                             DataTypes listDataType, string AutoSearchIndex)
        {
            return entity.AddAttribute(name, datatype, styleId, column, join, isKey, usedInView, isParent, controlType, validate,
                                       defaultValue, GuestEditStatus, AdminEditStatus, sort, caption, action, width, formula,
                                       VisibleIndex, valueLength, KeyNumber, ParentFieldName, listDataType, AutoSearchIndex);
        }

        /// <summary>
        /// A reference with no parent field, no own physical type and no place in the auto search.
        /// </summary>
        public static ReferenceAttribute AddReference(this Entity entity, string name, string group, string column, string table,
                                                      bool isModelPK, bool isDatabasePK, bool columnIsdbPK, bool isRequired,
                                                      string calculatedExpression, string exprForCreation, string exprForUpdate,
                                                      string attrcreateRole, string attrupdateRole, string toEntity,
                                                      string visibleIndex, string length, int keyNumber)
        {
            return entity.AddReference(name, group, column, table, isModelPK, isDatabasePK, columnIsdbPK, isRequired,
                                       calculatedExpression, exprForCreation, exprForUpdate, attrcreateRole, attrupdateRole,
                                       toEntity, visibleIndex, length, keyNumber, string.Empty, DataTypes.Unknown, "-1");
        }

        /// <summary>
        /// Only a server attribute holds a SQL format; any other attribute is left as it is.
        /// </summary>
        public static void SetSQLFormatString(this IAttribute attribute, string value)
        {
            Attribute attr = attribute as Attribute;
            if (attr != null)
            {
                attr.SQLFormatString = value;
            }
        }

        public static void SetAttributeType(this IAttribute attribute, DataTypes type)
        {
            Attribute attr = attribute as Attribute;
            if (attr != null)
            {
                attr.Type = type;
            }
        }
    }
}
