/*
 * Writes a constraint tree as XML elements. ConstraintSave is the entry point: groups become
 * AND/OR elements with one child per subconstraint, and every other constraint goes to
 * SaveXMLConstraint, which picks an element by the first interface the object implements. NOT and
 * IN-query elements call back into ConstraintSave for their inner constraint, so the XML nests as
 * deep as the tree. The string overload builds a detached CONSTRAINTS node and returns its markup.
 * Values are turned into text by GetFormattedValue; an unknown constraint type throws
 * RepositorySavingException, while the shared empty constraint adds nothing.
 */
using System;
using System.Collections;
using System.Text;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using System.Globalization;
using System.Collections.Generic;
using System.Xml;

namespace TalbeVia.Repository
{
    using System.Reflection;

    /// <summary>
    /// Занимается сохранением ограничений в XML.
    /// </summary>
    public class ConstraintSaver
    {
        /// <summary>
        /// One logger for the class, handed to every XmlUtils call and exception so problems are
        /// reported under this type.
        /// </summary>
        private static ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private static readonly CultureInfo[] Cultures =
            new CultureInfo[] { new CultureInfo("en-US"), new CultureInfo("ru-ru") };

        /// <summary>
        /// Добавить информацию об ограничении в XML
        /// </summary>
        /// <param name="file">XML-документ</param>
        /// <param name="xmlNode">Родительский XML-узел, к которому нужно добавить информацию о классификаторе</param>
        /// <param name="constraint">Классификатор, информации о котором нужно добавить в  XML</param>
        public static void ConstraintSave(XmlDocument file, XmlNode xmlNode, IConstraint constraint)
        {
            // Groups are tested before any other interface, so an object that is both a group and
            // something else is always written as AND/OR.
            if (constraint is IGroupConstraint)
            {
                SaveXMLConstraintsGroup(file, xmlNode, constraint as IGroupConstraint);
                return;
            }
            SaveXMLConstraint(file, xmlNode, constraint);
        }

        /// ReSharper disable SuggestBaseTypeForParameter
        public static string ConstraintSave(TalbeVia.Repository.IConstraint constraint)
        /// ReSharper restore SuggestBaseTypeForParameter
        {
            // Null gives an empty string, not an empty CONSTRAINTS element.
            if (constraint == null)
                return string.Empty;
            // Создаем документ
            XmlDocument file = new XmlDocument();
            // The node is created by the document but never appended to it; only its OuterXml is
            // returned, so the XmlDocument serves just to create nodes.
            XmlNode attributesNode = file.CreateNode(XmlNodeType.Element, ConstrConstants.NodeCONSTRAINTS, string.Empty);
            ConstraintSave(file, attributesNode, constraint);
            return attributesNode.OuterXml;
        }

        #region Внутренние вспомогательные методы

        private static void SaveXMLConstraintsGroup(XmlDocument file, XmlNode newElemParent, IGroupConstraint constraintsGroup)
        {            
			string name = constraintsGroup.GroupType == ConstraintGroups.Or
                              ? ConstrConstants.Or : ConstrConstants.And;
			XmlNode newElem = XmlUtils.AddChild(file, newElemParent, name, log);
			// An empty group, or one holding only the empty constraint, produces an AND/OR element
			// with no children.
			foreach (IConstraint constraint in constraintsGroup.SubConstraints)
            {
				ConstraintSave(file, newElem, constraint);
            }
        }
		
        private static void SaveXMLConstraint(XmlDocument file, XmlNode newElemParent, IConstraint constraint)
        {
			// The checks run in a fixed order and the first match wins, so a type implementing
			// several of these interfaces is written by the earliest one.
			var attrConstraint = constraint as IAttributeConstraint;
			if (attrConstraint != null)
            {
				SaveXMLAttributeConstraint(file, newElemParent, attrConstraint);
                return;
            }
			
			var notConstraint = constraint as INotConstraint;
			if (notConstraint != null)
			{
			  // NOT gets a single child built by recursion, which may itself be a group, another
			  // NOT, and so on.
			  XmlNode newElem = XmlUtils.AddChild(file, newElemParent, ConstrConstants.Not, log);
              ConstraintSave(file, newElem, notConstraint.SubConstraint);
			  return;
			}

			var inQueryConstraint = constraint as IInQueryConstraint;
			if (inQueryConstraint != null)
			{
			    SaveXMLInQueryConstraint(file, newElemParent, inQueryConstraint);
                return;
			}

			var inFunctionConstraint = constraint as IInFunctionConstraint;
			if (inFunctionConstraint != null)
			{
				SaveXMLInFunctionConstraint(file, newElemParent, inFunctionConstraint);
                return;
			}

            if (constraint is IFilterConstraint)
            {
                SaveXMLFilterConstraint(file, newElemParent, constraint as IFilterConstraint);
                return;
            }

            if (constraint is IFileContentConstraint)
            {
                SaveXMLFileContentConstraint(file, newElemParent, constraint as IFileContentConstraint);
                return;
            }

            // The shared empty constraint produces no element at all, so a NOT holding it comes
            // out empty.
            if (constraint == ConstrConstants.Empty) return;

			// Any other type aborts the save; elements already added to the parent stay there, and
			// the string overload returns nothing because the exception propagates.
			throw new RepositorySavingException(log, "Ограничение неизвестного  типа: [{0}]", constraint);
        }

		private static void SaveXMLInQueryConstraint(XmlDocument file, XmlNode newElemParent
			,IInQueryConstraint inQueryConstraint)
		{
			// Заглавный элемент - IN
			XmlNode newElem = XmlUtils.AddChild(file, newElemParent, ConstrConstants.InQuery, log);
			// Обязательные аттрибуты
			XmlUtils.AddAttribute(file, newElem, ConstrConstants.RestrictedField, inQueryConstraint.AttributeName, log);
			// The other table goes in "objectName" and its attribute in "objectField", both
			// written even when empty.
			XmlUtils.AddAttribute(file, newElem, ConstrConstants.NestedObject, inQueryConstraint.EntityName, log);
			XmlUtils.AddAttribute(file, newElem, ConstrConstants.NestedField, inQueryConstraint.EntityAttributeName, log);
			// аттрибуты разрешающие produce-exclude запросы
			if (!string.IsNullOrEmpty(inQueryConstraint.BoundOperTypeName))
				XmlUtils.AddAttribute(file, newElem, ConstrConstants.BoundOperType, inQueryConstraint.BoundOperTypeName, log);
			// дополнительное ограничение
			if (inQueryConstraint.Constraint != null)
			{
				// The nested constraint sits under its own CONSTRAINTS child, the same root the
				// string form uses.
				var constraintsNode = XmlUtils.AddChild(file, newElem, ConstrConstants.NodeCONSTRAINTS, log);
				ConstraintSave(file, constraintsNode, inQueryConstraint.Constraint);
			}
		}

		private static void SaveXMLInFunctionConstraint(XmlDocument file, XmlNode newElemParent
			,IInFunctionConstraint inFuncConstraint)
		{
			// Заглавный элемент
			XmlNode newElem = XmlUtils.AddChild(file, newElemParent, ConstrConstants.InFunction, log);
			// Обязательные аттрибуты
			XmlUtils.AddAttribute(file, newElem, ConstrConstants.RestrictedField, inFuncConstraint.AttributeName, log);
			// The method owner is stored under the same "objectName" attribute that IN-query uses
			// for its table.
			XmlUtils.AddAttribute(file, newElem, ConstrConstants.NestedObject, inFuncConstraint.MethodOwnerName, log);
			XmlUtils.AddAttribute(file, newElem, ConstrConstants.MethodName, inFuncConstraint.MethodName, log);
			// Атрибуты Параметров

			foreach (var paramValue in inFuncConstraint.ParameterValues)
			{
				var paramNode = XmlUtils.AddChild(file, newElem, ConstrConstants.Parameter, log);
				XmlUtils.AddAttribute(file, paramNode, ConstrConstants.ParamName, paramValue.Key, log);
				// A null parameter value leaves the PARAMETER element with a name only, which
				// differs from a value written as "".
				if (paramValue.Value != null)
				{
					var value = GetFormattedValue(paramValue.Value);
					XmlUtils.AddAttribute(file, paramNode, ConstrConstants.ParamValue, value, log);
				}
			}
		}

        private static void SaveXMLAttributeConstraint(XmlDocument file, XmlNode newElemParent, IAttributeConstraint constraint)
        {
			string name;
			// The element names are written as literals matching the ConstrConstants values; an
			// operation without a case here reaches the default and throws RepositoryException.
			switch (constraint.Operation)
            {
                case ConstraintOperations.Equal: name = "EQUAL"; break;
                case ConstraintOperations.Great: name = "GREAT"; break;
                case ConstraintOperations.In: name = "IN"; break;
                case ConstraintOperations.IsNull: name = "ISNULL"; break;
                case ConstraintOperations.Less: name = "LESS"; break;
                case ConstraintOperations.NotEqual: name = "NOTEQUAL"; break;
                case ConstraintOperations.NotGreat: name = "NOTGREAT"; break;
                case ConstraintOperations.Contains: name = "CONTAINS"; break;
                case ConstraintOperations.StartsWith: name = "STARTSWITH"; break;
                case ConstraintOperations.Like: name = "LIKE"; break;
                case ConstraintOperations.NotLike: name = "NOTLIKE"; break;
                case ConstraintOperations.IsNotNull: name = "ISNOTNULL"; break;
                case ConstraintOperations.NotLess: name = "NOTLESS"; break;
				default: throw new RepositoryException("Неизвестный тип ограничения: " + constraint.Operation, log);
            }

			XmlNode newElem = XmlUtils.AddChild(file, newElemParent, name, log);
			XmlUtils.AddAttribute(file, newElem, ConstrConstants.Field, constraint.Attribute.Name, log);


			// Null leaves out the value attribute; an empty list still writes value="" because
			// GetFormattedValue returns an empty string for it.
			if (constraint.Value != null)
			{
				var value = GetFormattedValue(constraint.Value);
				XmlUtils.AddAttribute(file, newElem, ConstrConstants.Value, value, log);
			}

			var formatable = constraint as IFormattableConstraint;
			// With WriteDefaults both flags are always written; otherwise only true flags appear.
			// Example: DatabaseValue false and ConstantValue true give no flag attributes without
			// WriteDefaults, and isDatabaseValue false plus isNotConstant false with it.
			bool writeDefaults = formatable != null && formatable.WriteDefaults;
			if (writeDefaults)
			{
				XmlUtils.AddBoolAttribute(file, newElem, ConstrConstants.databaseValue, constraint.DatabaseValue, log);
				XmlUtils.AddBoolAttribute(file, newElem, ConstrConstants.notConstantValue, !constraint.ConstantValue, log);
			}
			else
			{
				if (constraint.DatabaseValue)
					XmlUtils.AddBoolAttribute(file, newElem, ConstrConstants.databaseValue, true, log);
				if (!constraint.ConstantValue)
					XmlUtils.AddBoolAttribute(file, newElem, ConstrConstants.notConstantValue, true, log);
			}

        }

        // bug 320917: добавлено сохранение идентификаторов фильтров
        private static void SaveXMLFilterConstraint(XmlDocument file, XmlNode newElemParent, IFilterConstraint constraint)
        {
            string id = string.Empty;
                // The ID is turned into text with its own ToString, so it must not be null.
                id = constraint.ID.ToString();
            XmlNode newElem = XmlUtils.AddChild(file, newElemParent, ConstrConstants.Filter, log);
            XmlUtils.AddAttribute(file, newElem, constraint.IsDatabaseID ? ConstrConstants.FilterID : ConstrConstants.FilterObjectID, id, log);
            // Convert.ToString on a bool yields "True" or "False".
            XmlUtils.AddAttribute(file, newElem, ConstrConstants.FilterIsDatabaseID, Convert.ToString(constraint.IsDatabaseID), log);

            // With no parameters no PARAMETERS element is written at all.
            if (constraint.Parameters.Count > 0)
            {
                // newElem is reassigned to the PARAMETERS node, so the loop below adds its
                // children there instead of under FILTER.
                newElem = XmlUtils.AddChild(file, newElem, ConstrConstants.Parameters, log);
                for (int i = 0; i < constraint.Parameters.Count; i++)
                {
                    // Every PARAMETER is added as a sibling under PARAMETERS.
                    XmlNode paramElem = XmlUtils.AddChild(file, newElem, ConstrConstants.Parameter, log);
                    XmlUtils.AddAttribute(file, paramElem, ConstrConstants.ParamName, constraint.Parameters.GetKey(i), log);
                    XmlUtils.AddAttribute(file, paramElem, ConstrConstants.ParamValue, constraint.Parameters.Get(i), log);
                }
            }
        }

        private static void SaveXMLFileContentConstraint(XmlDocument file, XmlNode newElemParent, IFileContentConstraint constraint)
        {
            XmlNode newElem = XmlUtils.AddChild(file, newElemParent, ConstrConstants.FullTextSearch, log);
            // The query text is written as given, without GetFormattedValue.
            XmlUtils.AddAttribute(file, newElem, ConstrConstants.Query, constraint.Query, log);
        }

        #endregion

        /// <summary>
        /// Strings pass through; dates use the sortable "s" form; other enumerables are joined with
        /// commas, e.g. {1, 2, 3} gives "1,2,3" and an empty list gives "". Other values use
        /// ToString with the invariant culture, as do list items.
        /// </summary>
        private static string GetFormattedValue(object value)
        {
            // Callers check for null first, so this branch is only a guard.
            if (value == null) return null;

            // Strings must be caught before the IEnumerable check, since a string is enumerable;
            // otherwise "ab" would come out as "a,b".
            string svalue = value as string;
            if (svalue != null) return svalue;

            if (value is DateTime) return DateToString((DateTime)value);

            IEnumerable evalue = value as IEnumerable;
            if (evalue != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach(object item in evalue)
                    sb.Append(Convert.ToString(item, CultureInfo.InvariantCulture)).Append(',');
                // Each item is followed by a comma and the last comma is trimmed; an empty
                // sequence leaves the builder empty, so nothing is removed.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);
                return sb.ToString();
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string DateToString(DateTime value)
        {
            // The "s" format gives the yyyy-MM-ddTHH:mm:ss pattern with no fractions or time zone,
            // so milliseconds and DateTime.Kind are not written.
            return value.ToString("s");
        }
    }
}
