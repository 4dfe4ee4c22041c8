/*
 * Builds a constraint tree from XML in which each element names a constraint type. Load reads
 * every element nested under the reader's current element and returns null, the single constraint,
 * or an AND group of them. LoadXmlConstraint dispatches on the element name to helpers for groups,
 * NOT, INQUERY, filters, functions, file content and plain attribute comparisons. Each helper
 * consumes its element and children and leaves the reader on the following element, which the
 * depth checks in the callers rely on. Nested parts are read by a fresh loader from CreateClone,
 * so subclasses keep their overrides at every level.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Repository;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using log4net;

namespace TalbeVia.Repository.Constraints 
{
    /// <summary>
    /// Загрузчик ограничений из XML.
    /// </summary>
    internal class ClientSideLoader
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IConstraint Load(XmlReader reader)
        {
            // Depth of the parent element; any later element at this depth or shallower lies
            // outside this constraint list.
            int oldDepth = reader.Depth;
            // No further element, or one that is a sibling or ancestor, means the parent has no
            // child constraints.
            if (!reader.MoveToNextElement() || reader.Depth <= oldDepth)
            {
                return null; // no constraints
            }

            IConstraint firstConstraint = LoadXmlConstraint(reader);
            // After the first child the reader sits on the next element; if that is no longer
            // deeper, there was exactly one child and it is returned unwrapped.
            if (reader.Depth <= oldDepth)
            {
                return firstConstraint; // Only one constraint
            }

            // Gather other constraints
            GroupConstraint constraint = new GroupConstraint(ConstraintGroups.And);
            // Two or more children are combined with AND. The second is loaded before the loop
            // because the check above already showed it exists.
            constraint.AddSubConstraint(firstConstraint);
            constraint.AddSubConstraint(LoadXmlConstraint(reader));

            while (reader.Depth > oldDepth)
            {
                constraint.AddSubConstraint(LoadXmlConstraint(reader));
            }

            return constraint;
        }


        #region Xml load
        /// <summary>
        /// Загружает ограничение из текущего тега. Если ограничение состоит их нескольких ограничений, 
        /// то создаётся композитное ограничение. 
        /// </summary>
        /// <param name="reader">откуда загружается ограничение</param>
        private IConstraint LoadXmlConstraint(XmlReader reader)
        {
            IConstraint constraint = null;
            

            // Names are compared case-sensitively, so only upper-case tags match these cases; any
            // other name falls through to the attribute loader, which throws for names it does not
            // know.
            switch (reader.LocalName)
            {
                case "AND":
                    {
                        GroupConstraint andConstraint = new GroupConstraint(ConstraintGroups.And);
                        LoadXmlConstraintGroup(reader, andConstraint);
                        constraint = andConstraint;                        
                    }

                    break;
                case "OR":
                    {
                        GroupConstraint orConstraint = new GroupConstraint(ConstraintGroups.Or);
                        LoadXmlConstraintGroup(reader, orConstraint);
                        constraint = orConstraint;
                    }
                    break;

                case "NOT":
                    // The nested loader treats NOT's children as a list, so several children are
                    // combined with AND before negation.
                    constraint = new NotConstraint(LoadXmlConstraints(reader));
                    break;

                case "INQUERY":
                    // field, objectName and objectField are required; boundOperTypeName may be
                    // absent and is then null.
                    constraint = new InQueryConstraint(XmlUtils.GetRequiredAttribute(reader, "field", log), XmlUtils.GetRequiredAttribute(reader, "objectName", log), XmlUtils.GetRequiredAttribute(reader, "objectField", log), XmlUtils.GetDefaultAttribute(reader, "boundOperTypeName", null, log));
                    var ic = constraint as InQueryConstraint;
                    // Depth of the INQUERY element itself, used to tell its children from what
                    // follows it.
                    int depth = reader.Depth;
                    reader.MoveToNextElement();
                    // A deeper next element means INQUERY has an inner constraint. It is loaded by
                    // a nested loader, and any deeper elements still left afterwards are skipped
                    // so the reader ends after INQUERY.
                    if (reader.Depth > depth)
                    {
                        ic.Constraint = LoadXmlConstraints(reader);
                        while (reader.Depth > depth)
                            reader.MoveToNextElement();
                    }
                    break;

                case "FILTER":
                    constraint = LoadXmlFilterConstraint(reader);
                    break;
                
                case "INFUNCTION":
                    constraint = LoadXmlFunctionConstraint(reader);
                    break;

                case "FILECONTENT":
                    constraint = LoadXmlFileContentConstraint(reader);
                    break;

                default:
                    return LoadXmlAttributeConstraint(reader);
            }

            return constraint;
        }

        private IConstraint LoadXmlFunctionConstraint(XmlReader reader)
        {
            // Starts with no parameters; PARAMETER children are added one by one below.
            var constraint = new InFunctionConstraint(
                XmlUtils.GetRequiredAttribute(reader, "field", log),
                XmlUtils.GetRequiredAttribute(reader, "objectName", log),
                XmlUtils.GetRequiredAttribute(reader, "methodName", log),
                new KeyValuePair<string, object>[0]);

            int depth = reader.Depth;
            reader.MoveToNextElement();
            // Walks every element deeper than the INFUNCTION element and skips children with other
            // names. Names go through AddParameterValue, which rejects a repeated name compared
            // without case.
            while (reader.Depth > depth)
            {
                if (reader.LocalName == "PARAMETER")
                {
                    var name = XmlUtils.GetRequiredAttribute(reader, "name", log);
                    // value is optional and may be null; name is required.
                    string value = XmlUtils.GetAttribute(reader, "value", log);
                    constraint.AddParameterValue(name, value);
                }
                reader.MoveToNextElement();
            }
            return constraint;
        }

        private IConstraint LoadXmlFileContentConstraint(XmlReader reader)
        {
            var constraint = new FileContentConstraint(XmlUtils.GetRequiredAttribute(reader, "string", log));
            // The constraint needs only the attribute, so the reader just moves past the element.
            reader.MoveToNextElement();
            return constraint;
        }

        private void LoadXmlConstraintGroup(XmlReader reader, GroupConstraint group)
        {
            int oldDepth = reader.Depth;

            // Only the end of input raises here. If the next element is a sibling rather than a
            // child, the loop body never runs and the group stays empty.
            if (!reader.MoveToNextElement())
                throw new RepositoryLoadingException("Ожидались дочерние узлы в ограничении, не обнаружено ни одного", log);

            // Each LoadXmlConstraint call consumes one child and its subtree, so the loop ends
            // when the reader returns to the group's depth or above.
            while (reader.Depth > oldDepth)
            {
                group.AddSubConstraint(LoadXmlConstraint(reader));
            }
        }

        private IConstraint LoadXmlAttributeConstraint(XmlReader reader)
        {
            ConstraintOperations operation;
            switch (reader.LocalName)
            {
                case "EQUAL":
                    operation=ConstraintOperations.Equal;
                    break;
                case "GREAT":
                    operation=ConstraintOperations.Great;
                    break;
                case "IN":
                    operation=ConstraintOperations.In;
                    break;
                case "INQUERY":
                    operation=ConstraintOperations.InQuery;
                    break;
                case "ISNULL":
                    operation=ConstraintOperations.IsNull;
                    break;
                case "LESS":
                    operation=ConstraintOperations.Less;
                    break;
                case "NOTEQUAL":
                    operation=ConstraintOperations.NotEqual;
                    break;
                case "NOTGREAT":
                    operation=ConstraintOperations.NotGreat;
                    break;
                case "CONTAINS":
                    operation = ConstraintOperations.Contains;
                    break;
                case "STARTSWITH":
                    operation = ConstraintOperations.StartsWith;
                    break;
                case "LIKE":
                    operation = ConstraintOperations.Like;
                    break;
                case "NOTLIKE":
                    operation = ConstraintOperations.NotLike;
                    break;
                case "ISNOTNULL":
                    operation=ConstraintOperations.IsNotNull;
                    break;
                case "NOTLESS":
                    operation=ConstraintOperations.NotLess;
                    break;
                default:
                    throw new RepositoryLoadingException("Неожиданный узел '" + reader.LocalName + "', ожидалось ограничение", log);
            }
     
            // value may be absent; it is transformed according to the operation before the
            // constraint is built.
            string paramValue = XmlUtils.GetAttribute(reader, "value", log);
            object value = TransformValue(operation, paramValue);

            string attributeName = XmlUtils.GetRequiredAttribute(reader, "field", log);

            bool isDatabaseValue = XmlUtils.GetBoolAttribute(reader, "isDatabaseValue", log);
            // The XML flag is inverted: isNotConstant defaults to the negation of
            // DefaultConstantValue. With the base default false, a missing isNotConstant reads as
            // true and the constraint is not constant; a subclass returning true flips both.
            bool isConstantValue = !XmlUtils.GetBoolAttribute(reader, "isNotConstant", !DefaultConstantValue, log);

            var constraint = CreateAttributeConstraint(operation, attributeName, value, isDatabaseValue, isConstantValue);

            // move to next node
            reader.MoveToNextElement();

            return constraint;
        }

        /// <summary>
        /// Hook for subclasses; consulted only when the isNotConstant attribute is missing.
        /// </summary>
        protected virtual bool DefaultConstantValue
        {
            get { return false; }
        }

        private object TransformValue(ConstraintOperations operation, string value)
        {
            // The quoted signs lose their quotes for any operation, so "'-'" becomes "-". This
            // check runs before the In handling.
            if (value == "'-'" || value == "'+'")
                return value.Substring(1, 1);

            // For In the text becomes a string array. Null or "" gives an empty array; "(1,2,3)"
            // loses its first and last characters and gives "1", "2", "3"; "1,2" gives "1", "2".
            // Items are not trimmed, so "1, 2" gives "1" and " 2". A value starting with '%' stays
            // a plain string.
            if (operation == ConstraintOperations.In)
            {
                if (string.IsNullOrEmpty(value))
                    return new string[0];

                if (value[0] == '%')
                    return value;

                if (value[0] == '(')
                    return (value.Substring(1, value.Length - 2)).Split(',');

                return value.Split(',');
            }

            // Other operations keep the raw string, which is null when the attribute was missing.
            return value;
        }

        private IConstraint LoadXmlFilterConstraint(XmlReader reader)
        {
            bool isDatabaseID;
            // Two forms exist: ID holds an object key and filterID a database key. IsDatabaseID is
            // read only to warn when it contradicts the form used and is then overridden, so the
            // form alone decides the result.
            string id = XmlUtils.GetAttribute(reader, "ID", log);
            if (string.IsNullOrEmpty(id))
            {
                isDatabaseID = XmlUtils.GetBoolAttribute(reader, "IsDatabaseID", true, log);
                id = XmlUtils.GetRequiredAttribute(reader, "filterID", log);
                if (isDatabaseID)
                {
                    log.Debug("Идентификатор фильтра задан базаданческим ключом");
                }
                else
                {
                    log.WarnFormat("Ошибочно задано значение атрибута IsDatabaseID для фильтра с ID = {0}", id);
                    isDatabaseID = true;
                }
            }
            else
            {
                isDatabaseID = XmlUtils.GetBoolAttribute(reader, "IsDatabaseID", false, log);

                if (!isDatabaseID)
                {
                    log.DebugFormat("Идентификатор фильтра {0} задан объектным ключом", id);
                }
                else
                {
                    log.WarnFormat("Ошибочно задано значение атрибута IsDatabaseID для фильтра с ID = {0}", id);
                    isDatabaseID = false;
                }
            }

            // The constrained attribute defaults to "ID"; the key text is turned into a long by
            // CommonTools.ConvertToLong.
            var constraint = new FilterConstraint(
                XmlUtils.GetDefaultAttribute(reader, "attribute", "ID", log),
                CommonTools.ConvertToLong(id), isDatabaseID);

            int oldDepth = reader.Depth;
            // Parameters sit two levels down: the first deeper element is taken as a container
            // whatever its name, and each element inside it gives a required name and value.
            // Reading stops when the depth returns to the container's level or the input ends.
            if (reader.MoveToNextElement() && reader.Depth > oldDepth)
            {
                oldDepth = reader.Depth;
                var constraintParams = constraint.Parameters;
                if (reader.MoveToNextElement())
                    while (reader.Depth > oldDepth)
                    {
                        constraintParams.Add(
                            XmlUtils.GetRequiredAttribute(reader, "name", log),
                            XmlUtils.GetRequiredAttribute(reader, "value", log)
                            );
                        if (!reader.MoveToNextElement())
                            break;
                    }
            }
            return constraint;
        }

        /// <summary>
        /// Загружает объединение ограничений вложенным загрузчиком
        /// </summary>
        /// <param name="reader"> откуда загружается ограничение</param>
        private IConstraint LoadXmlConstraints(XmlReader reader)
        {
            // Uses CreateClone so a subclass loader parses nested constraints with its own
            // overrides; the nested Load measures depth from the current element.
            var loader = CreateClone();
            return loader.Load(reader);
        }

        /// <summary>
        /// A subclass returns its own type here, so that nested parts are parsed with its
        /// overrides.
        /// </summary>
        protected virtual ClientSideLoader CreateClone()
        {
            return new ClientSideLoader();
        }

        /// <summary>
        /// Hook for subclasses to build a different AttributeConstraint type for plain attribute
        /// elements.
        /// </summary>
        protected virtual AttributeConstraint CreateAttributeConstraint(ConstraintOperations operation, string attributeName, object value, bool databaseValue, bool constantValue)
        {
            return new AttributeConstraint(operation, attributeName, value, databaseValue, constantValue);
        }

        #endregion
    }
}
