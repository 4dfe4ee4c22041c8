/*
 * Turns a repository constraint tree into a SQL condition fragment for the local store and lists
 * the schema attributes that the tree refers to. BuildConstraint walks the tree recursively. It
 * adds parameters to the caller's command as it goes, so the returned text and the command's
 * parameter list must be used together. GetConstraintAttributes walks the same tree but only
 * gathers attributes. The GetObjectList overload forwards to the fuller GetObjectList with fixed
 * extra arguments.
 */
#region using...
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.XPath;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.CommonTypes;
using TalbeVia.Client.CommonTypes.Convertors;
using TalbeVia.Client.CommonTypes.DataStorage;
using TalbeVia.Client.Core.Client;
using TalbeVia.Client.Offline.Core;
using TalbeVia.Client.Offline.Data.Commands;
using TalbeVia.Client.Offline.Data.ObjectBuilders;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes.Local.Constants;
using TalbeVia.CommonTypes.Local.Constraints;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Offline.Core;
using ObdeRa;
using RepositoryNamespace = TalbeVia.Repository;
#endregion
namespace TalbeVia.Client.Offline.Data {
	public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable {
		/// <summary>
		/// Returns empty text for a null constraint. An attribute constraint becomes
		/// "&lt;column&gt; &lt;operation&gt;", with the column picked by the kind of attribute; a
		/// group is built from its children. Any other kind of constraint throws.
		/// </summary>
		private string BuildConstraint(RepositoryNamespace.IConstraint constraint, IEnumerable<ILocalAttribute> schema, IDbCommand command, bool listMode) {
			if(constraint == null)
				return string.Empty;
			if(schema == null)
				throw new ArgumentNullException("schema");
			var attributeConstraint = constraint as RepositoryNamespace.IAttributeConstraint;
			if (attributeConstraint != null) {
				var constraintAttributeName = attributeConstraint.Attribute.Name;
				// Single throws if the constraint's attribute is missing from the schema or
				// appears in it more than once.
				var c = schema.Single(a => a.Name == constraintAttributeName);

				string value;
				var values = attributeConstraint.Value as IEnumerable;
				// A string is also IEnumerable, so it is excluded here and treated as one scalar
				// value rather than a list of characters.
				if(values == null || attributeConstraint.Value is string) {
					if (attributeConstraint.Value != null) {
						// The name comes from the current parameter count. If the command already
						// holds two parameters, this one is "@param2", so names stay unique as
						// long as parameters are only ever added.
						var paramNumber = command.Parameters.Count;
						var param = command.CreateParameter();
						param.ParameterName = string.Format("@param{0}", paramNumber);
						// DateTime columns get text in DB_DATETIME_FORMAT; every other column gets
						// the value converted to the column's value type.
						param.Value = c.ValueType == typeof(DateTime) ? attributeConstraint.Value.ConvertTo<DateTime>().ToString(DB_DATETIME_FORMAT) : attributeConstraint.Value.ConvertTo(c.ValueType);
						command.Parameters.Add(param);
						value = param.ParameterName;
					} else {
						// A null value becomes the literal NULL, and ConstraintOperationsToSql
						// decides how to compare against it.
						value = "NULL";
					}
				} else {
					var valuesCast = values.Cast<object>().ToList();
					// The type of the first element decides how the whole list is rendered. An
					// empty list has no type and gives no parameters, so "IN ()" matches nothing.
					var firstValueType = valuesCast.Count == 0 ? null : valuesCast.First().GetType();
					if(firstValueType == typeof(int) || firstValueType == typeof(long) || firstValueType == typeof(decimal) || firstValueType == typeof(double) || firstValueType == typeof(float)) {
						// Numeric lists are written inline, for example 1, 2 and 3 become "1,2,3".
						value = string.Join(",", valuesCast.Select(o => o.ConvertTo(c.ValueType).ToString()).ToArray());
					} else {
						if(firstValueType == typeof(DateTime)) {
							// DateTime lists are written inline as quoted text in
							// DB_DATETIME_FORMAT.
							value = string.Join(",", valuesCast.Select(o => string.Format("'{0}'", o.ConvertTo<DateTime>().ToString(DB_DATETIME_FORMAT))).ToArray());
						} else {
							// Every other list gets one parameter per element, stored as text.
							// ToArray makes the names be created in order: with one existing
							// parameter, ["a","b"] gives "@param1,@param2".
							value = string.Join(",", valuesCast.Select(o => {
								var listParam = command.CreateParameter();
								listParam.ParameterName = string.Format("@param{0}", command.Parameters.Count);
								listParam.Value = string.Format("{0}", o.ConvertTo(c.ValueType));
								command.Parameters.Add(listParam);
								return listParam.ParameterName;
							}).ToArray());
						}
					}
				}

				// System header attributes, and EntityName when the schema holds it, compare the
				// attribute name directly on the main alias "o".
				if(Attributes.SystemHeaderAttributes.ContainsKey(attributeConstraint.Attribute.Name) || (constraintAttributeName == "EntityName" && schema.Any(a => a.Name == constraintAttributeName))) {
					return string.Format("o.{0} {1}", constraintAttributeName, ConstraintOperationsToSql(attributeConstraint.Operation, value));
				}

				if(attributeConstraint.Attribute.ModelPrimaryKey) {
					return string.Format("o.{0} {1}", c.FieldName, ConstraintOperationsToSql(attributeConstraint.Operation, value));
				}

				var linkedAttribute = attributeConstraint.Attribute as RepositoryNamespace.ILinkedAttribute;
				// A linked attribute reads from the join alias O__<reference>. Key attributes use
				// the attribute name; others add the row number, so reference "Owner", row 2,
				// field F3 gives "O__Owner2.F3".
				if(linkedAttribute != null) {
					var attr = linkedAttribute.SourceAttribute;
					var reference = linkedAttribute.SourceReference;
					var attribute = Attributes.GetAttribute(attr.Owner.Name, attr.Name);
					if (attribute.AttributeType == AttributeTypeEnum.IsKey) {
						return string.Format("O__{0}.{1} {2}", reference.Name, attribute.Name, ConstraintOperationsToSql(attributeConstraint.Operation, value));
					} else {
						return string.Format("O__{0}{1}.{2} {3}", reference.Name, attribute.RowNumber, attribute.FieldName, ConstraintOperationsToSql(attributeConstraint.Operation, value));
					}
				}

				var referenceAttribute = attributeConstraint.Attribute as RepositoryNamespace.IReferenceAttribute;
				if(referenceAttribute != null) {
					// A reference attribute compares the referenced object ID in the alias
					// R__<name>.
					return string.Format("R__{0}.ReferencedObjectID {1}", referenceAttribute.Name, ConstraintOperationsToSql(attributeConstraint.Operation, value));
				}

				// Any other attribute reads from row alias r<RowNumber>, using ListFieldName in
				// list mode. For example, row 1 and field F5 give "(r1.F5 ...)".
				return string.Format("(r{1}.{0} {2})", listMode ? c.ListFieldName : c.FieldName, c.RowNumber, ConstraintOperationsToSql(attributeConstraint.Operation, value));
			}

			var groupConstraint = constraint as RepositoryNamespace.IGroupConstraint;
			if (groupConstraint != null) {
				var subConstraintsArray = new string[groupConstraint.SubConstraints.Count];
				int index = 0;
				// Children are built in order, so parameter numbers follow the order of the
				// traversal.
				foreach (var subConstraint in groupConstraint.SubConstraints) {
					subConstraintsArray[index++] = BuildConstraint(subConstraint, schema, command, listMode);
				}
				// Sub-conditions are joined with the group type name, for example " And ". A
				// non-empty group is wrapped in parentheses.
				return subConstraintsArray.Length == 0 ? string.Empty : string.Format("({0})", string.Join(string.Format(" {0} ", groupConstraint.GroupType.ToString()), subConstraintsArray));
			}

			throw new LoggedArgumentException("Сложный constaint", "constraint", Log);
		}

		/// <summary>
		/// Gathers the schema entry of each attribute constraint in the tree. Union drops
		/// attributes that are repeated, and a null constraint gives an empty list.
		/// </summary>
		private IEnumerable<ILocalAttribute> GetConstraintAttributes(RepositoryNamespace.IConstraint constraint, IEnumerable<ILocalAttribute> schema) {
			var result = new List<ILocalAttribute>();
			if(constraint == null)
				return result;
			if(schema == null)
				throw new LoggedArgumentOutOfRangeException("Не задана схема атрибутов для построения Constraint", Log);

			var attributeConstraint = constraint as RepositoryNamespace.IAttributeConstraint;
			if(attributeConstraint != null) {
				var c = schema.Single(a => a.Name == attributeConstraint.Attribute.Name);
				result.Add(c);
				return result;
			}
			var groupConstraint = constraint as RepositoryNamespace.IGroupConstraint;
			if(groupConstraint != null) {
				foreach(var subConstraint in groupConstraint.SubConstraints) {
					var subResult = GetConstraintAttributes(subConstraint, schema);
					result = result.Union(subResult).ToList();
				}
				return result;
			}
			throw new LocalStorageComplexConstraintException("Сложный constaint", Log);
		}

		public DataSet GetObjectList(string objectType, string[] members, RepositoryNamespace.IConstraint constraint, int skip, int count) {
			// Passes null for the two extra arguments and true for the last one.
			return GetObjectList(objectType, members, constraint, skip, count, null, null, true);
		}
	}
}
