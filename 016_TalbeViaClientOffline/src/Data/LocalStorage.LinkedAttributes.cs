/*
 * Updates chosen columns of an object's header row in the local SQLite store and builds the
 * SELECT-column and JOIN fragments used to read blob, reference and linked attributes of an
 * entity. UpdateObjectHeader turns a name/value dictionary into typed parameters, checks any
 * entity change, then runs one UPDATE inside a transaction scope. The Fill...Parts methods share
 * one pattern: they append (SQL expression, attribute name) pairs to selectParts and LEFT JOIN
 * clauses to fromParts, all joined to the main alias "o". They join on the four ObjectID columns
 * plus EntityID when entity.IsMKey == 1 and on ObjectID plus EntityIDForSQL otherwise.
 * FillLinkedAttributesParts covers linked attributes whose source is a plain field, then calls the
 * two methods for sources that are references or linked attributes. ConstraintOperationsToSql
 * gives the operator text that follows a column in a condition.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO.Compression;
using System.Linq;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Documents;
using TalbeVia.BusinessObjects.Interfaces.Managers;
using TalbeVia.BusinessObjects.Interfaces.Offline;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Utils.Offline;
using TalbeVia.Client.Core.Converters;
using TalbeVia.Client.Core.Infrastructure.Transmission;
using TalbeVia.Client.Core.WcfInfrastructure;
using TalbeVia.Client.Offline.Common;
using TalbeVia.Client.Offline.Config;
using TalbeVia.Client.Offline.Converters;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Client.Offline.Utils;
using TalbeVia.CommonTypes.Data;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using log4net;
using TalbeVia.Repository;

namespace TalbeVia.Client.Offline.Data
{
	public partial class LocalStorage : ILocalDataStorage, ISchedulerDataStorage, IDisposable
	{
		/// <summary>
		/// Returns true when the UPDATE changed at least one row. Keys are matched
		/// case-insensitively, and any other key throws. members needs at least one entry, because
		/// the SET list is built from the collected parameters and then has one character trimmed
		/// off.
		/// </summary>
		public bool UpdateObjectHeader(long objectId, IDictionary<string, string> members)
		{
			// Each parameter is named after its target column, so the same name serves as the
			// bound parameter and as the column in the SET list.
			var args = new List<DbParameter>();
			foreach (var pair in members)
			{
				try
				{
					if (string.Compare(pair.Key, "ObjectID", StringComparison.OrdinalIgnoreCase) == 0)
					{
						args.Add(new SQLiteParameter("ObjectID", pair.Value.ConvertToLong()));
					}
					else if (string.Compare(pair.Key, "EntityName", StringComparison.OrdinalIgnoreCase) == 0)
					{
						// A new EntityName is stored as the EntityID column. The target entity
						// must have EntityIdForSql 0 and the same EntityIdForMap as the object's
						// current entity. A null value throws.
						if (pair.Value != null)
						{
							var newEntity = Entities.GetEntity(pair.Value);
							if (newEntity.EntityIdForSql != 0)
							{
								throw new InvalidInheritException(string.Format("Целевая сущность EntityName = '{0}' не является наследником от Object. ", pair.Value), Log);
							}

							// The current header is read before any change is written, so the
							// comparison uses the entity stored now.
							var oldObject = GetObjectHeader(objectId);
							var oldEntity = Entities.GetEntity(oldObject.EntityName);
							if (oldEntity.EntityIdForMap != newEntity.EntityIdForMap)
							{
								throw new InvalidInheritException(string.Format(
									"Целевая сущность EntityName='{0}',EntityIDForMap={1} не принадлежит разрешенному диапазону существующего объекта ObjectID={2},EntityIDForMap={3}",
									pair.Value, newEntity.EntityIdForMap, objectId, oldEntity.EntityIdForMap), Log);
							}

							args.Add(new SQLiteParameter("EntityID", newEntity.EntityId));
						}
						else
						{
							throw new LocalStorageException("UpdateHeader: Не определена целевая сущность", Log);
						}
					}
					else if (string.Compare(pair.Key, "SyncMode", StringComparison.OrdinalIgnoreCase) == 0)
					{
						args.Add(new SQLiteParameter("SyncMode", pair.Value.ConvertToLong()));
					}
					else if (string.Compare(pair.Key, "LocalStatus", StringComparison.OrdinalIgnoreCase) == 0)
					{
						args.Add(new SQLiteParameter("LocalStatus", pair.Value.ConvertToLong()));
					}
					else if (string.Compare(pair.Key, "LastAccessTime", StringComparison.OrdinalIgnoreCase) == 0)
					{
						// Every timestamp key is turned into a date value by GetDateTimeFromString
						// before binding.
						args.Add(new SQLiteParameter("LastAccessTime", GetDateTimeFromString(pair.Value)));
					}
					else if (string.Compare(pair.Key, "LastSyncTime", StringComparison.OrdinalIgnoreCase) == 0)
					{
						args.Add(new SQLiteParameter("LastSyncTime", GetDateTimeFromString(pair.Value)));
					}
					else if (string.Compare(pair.Key, "ServerLastUpdateTime", StringComparison.OrdinalIgnoreCase) == 0)
					{
						args.Add(new SQLiteParameter("ServerLastUpdateTime", GetDateTimeFromString(pair.Value)));
					}
					else
					{
						// Unknown keys raise a plain Exception, which the last catch below wraps.
						throw new Exception(string.Format("Атрибут '{0}' не определен", pair.Key));
					}
				}
				catch (InvalidCastException ex)
				{
					throw new InvalidCastException(string.Format("Метод 'UpdateObjectHeader'. Ошибка преобразования параметра '{0}'", pair.Key), ex);
				}
				catch (FormatException fex)
				{
					throw new FormatException(string.Format("Метод 'UpdateObjectHeader'. Ошибка преобразования параметра '{0}'", pair.Key), fex);
				}
				catch (InvalidInheritException iex)
				{
					throw new InvalidInheritException("Метод 'UpdateObjectHeader'. Неверный тип наследования", iex, Log);
				}
				catch (Exception e)
				{
					throw new Exception("Ошибка в методе 'UpdateObjectHeader':", e);
				}
			}
			int r;
			// Every parameter is validated and built before the transaction opens, so a bad key or
			// value stops the method before any SQL runs.
			using (var scope = OpenTransactionScope())
			using (var command = scope.Connection.CreateCommand())
			{
				command.Parameters.Add(new SQLiteParameter("@objectid", objectId));
				// Capacity is each name written twice plus "=@" and "," per argument. For SyncMode
				// and LocalStatus that is 19*2 + 2*3 = 44, which is exactly
				// "SyncMode=@SyncMode,LocalStatus=@LocalStatus,".
				var updateString = new StringBuilder(args.Sum(p => p.ParameterName.Length) * 2 + args.Count * 3);
				foreach (var arg in args)
				{
					command.Parameters.Add(arg);
					updateString.AppendFormat("{0}=@{0},", arg.ParameterName);
				}
				// Drops the trailing comma left by the loop.
				updateString.Length -= 1;
				// The EntityIDForSQL=0 filter limits the update to the header row of the object
				// itself. Example: "UPDATE ObjectHeader SET SyncMode=@SyncMode WHERE
				// ObjectID=@objectid AND EntityIDForSQL=0".
				command.CommandText = string.Format("UPDATE ObjectHeader SET {0} WHERE ObjectID=@objectid AND EntityIDForSQL=0", updateString);
				r = command.ExecuteNonQuery();
				scope.Complete();
				return r > 0;
			}
		}

		/// <summary>
		/// HasBlob attributes that are read become select items "rbN.FieldName", where N is their
		/// row number. One LEFT JOIN to ObjectRecordEx (or MKeyObjectRecordEx) is added for each
		/// distinct row number among both read and constraint attributes. This lets a blob
		/// attribute used only in a constraint still have its alias available. Example: row 2 gives
		/// alias rb2 joined with rb2.rowNumber=2.
		/// </summary>
		static private void FillBlobAttributesParts(LocalEntity entity, List<ILocalAttribute> readAttributes, IEnumerable<ILocalAttribute> constraintAttributes, List<Pair<string, string>> selectParts, List<string> fromParts)
		{
			selectParts.AddRange(readAttributes.Where(a => a.AttributeType == AttributeTypeEnum.HasBlob)
			                                   .Select(a => new Pair<string, string>(string.Format("\nrb{0}.{1}", a.RowNumber, a.FieldName),
			                                                                         a.Name))
			                                   .ToArray());
			// Union removes attributes present in both lists, and Distinct below makes attributes
			// sharing a row number share one join.
			var needJoinAttributes = readAttributes.Union(constraintAttributes).ToList();
			var rowNumbersToJoin = needJoinAttributes.Where(a => a.AttributeType == AttributeTypeEnum.HasBlob).Select(a => a.RowNumber).Distinct().ToList();
			foreach (var rowNumber in rowNumbersToJoin)
			{
				fromParts.Add(string.Format(entity.IsMKey == 1 
					? "\nLEFT JOIN MKeyObjectRecordEx rb{0} ON o.ObjectID1=rb{0}.ObjectID1 AND o.ObjectID2=rb{0}.ObjectID2 AND o.ObjectID3=rb{0}.ObjectID3 AND o.ObjectID4=rb{0}.ObjectID4 AND o.EntityID=rb{0}.EntityID AND rb{0}.rowNumber={0}"
					: "\nLEFT JOIN ObjectRecordEx rb{0} ON o.ObjectID=rb{0}.ObjectID AND o.EntityIDForSQL=rb{0}.EntityIDForSQL AND rb{0}.rowNumber={0}", rowNumber));
			}
		}
		/// <summary>
		/// Each reference attribute, whether read or constrained, gets its own join aliased
		/// R__{Name}, filtered on the attribute id. A read attribute selects that join's
		/// ReferencedObjectID. BaseAttributeId is used instead of AttributeId when it is set.
		/// </summary>
		static private void FillReferenceAttributesParts(LocalEntity entity, List<ILocalAttribute> readAttributes, IEnumerable<ILocalAttribute> constraintAttributes, List<Pair<string, string>> selectParts, List<string> fromParts)
		{
			selectParts.AddRange(readAttributes.Where(a => a.AttributeType == AttributeTypeEnum.Reference)
			                                   .Select(a => new Pair<string, string>(string.Format("R__{0}.ReferencedObjectID", a.Name), a.Name))
			                                   .ToArray());
			var needJoinAttributes = readAttributes.Union(constraintAttributes).ToList();
			foreach (var a in needJoinAttributes.Where(a => a.AttributeType == AttributeTypeEnum.Reference))
			{
				var onClause = string.Format(entity.IsMKey == 1
					? "o.ObjectID1=R__{0}.ObjectID1 AND o.ObjectID2=R__{0}.ObjectID2 AND o.ObjectID3=R__{0}.ObjectID3 AND o.ObjectID4=R__{0}.ObjectID4 AND o.EntityID=R__{0}.EntityID AND R__{0}.AttributeID={1}"
					: "o.ObjectID=R__{0}.ObjectID AND o.EntityIDForSQL=R__{0}.EntityIDForSQL AND R__{0}.AttributeID={1}", a.Name, a.BaseAttributeId ?? a.AttributeId);
				fromParts.Add(string.Format("\nLEFT JOIN {0} R__{1} ON {2}",
				                             entity.IsMKey == 1 ? "MKeyObjectReference" : "ObjectReference", a.Name, onClause));
			}
		}
		/// <summary>
		/// Linked attributes whose source is a plain field are grouped by their source reference.
		/// For each reference and row number, one LEFT JOIN subquery is added, aliased O__{Ref} for
		/// row 0 and O__{Ref}{row} otherwise. Row 0 reads from the referenced object's ObjectHeader
		/// and other rows from its ObjectRecord.
		/// </summary>
		private void FillLinkedAttributesParts(LocalEntity entity, List<ILocalAttribute> readAttributes, List<ILocalAttribute> constraintAttributes, List<Pair<string, string>> selectParts, List<string> fromParts)
		{
			var needJoinAttributes = readAttributes.Union(constraintAttributes).ToList();

			var joins = new Dictionary<IReferenceAttribute, List<ILocalAttribute>>();
			var linkedReadAttributes = readAttributes.Where(a => a.AttributeType == AttributeTypeEnum.LinkedAttribute).ToList();
			foreach (var linkedAttribute in needJoinAttributes.Where(a => a.AttributeType == AttributeTypeEnum.LinkedAttribute))
			{
				var linkedAttributeDefinition = (ILinkedAttribute)RepositoryManager.GetAttribute(entity.Name, linkedAttribute.Name);
				// Sources that are references or linked attributes are skipped here and handled by
				// the two calls at the end of this method.
				if ((linkedAttributeDefinition.SourceAttribute is ILinkedAttribute) == false
				    && (linkedAttributeDefinition.SourceAttribute is IReferenceAttribute) == false)
				{
					var sourceEntity = Entities.GetEntity(linkedAttributeDefinition.SourceAttribute.Owner.Name);
					var localSourceAttribute = Attributes.GetAttribute(sourceEntity.EntityId, linkedAttributeDefinition.SourceAttribute.Name);
					var sourceReference = (IReferenceAttribute)linkedAttributeDefinition.SourceReference;
					List<ILocalAttribute> reference;
					// Grouping by reference lets several linked attributes that go through the
					// same reference share subqueries instead of each adding joins.
					if (!joins.TryGetValue(sourceReference, out reference))
					{
						reference = new List<ILocalAttribute>();
						joins.Add(sourceReference, reference);
					}
					reference.Add(localSourceAttribute);
					if (linkedReadAttributes.Contains(linkedAttribute))
					{
						// Key sources are read by attribute name from the row-0 alias, whose
						// subquery names its columns after attributes. Other sources are read by
						// field name from the alias with the row number appended, whose subquery
						// names columns after fields.
						if (localSourceAttribute.AttributeType == AttributeTypeEnum.IsKey)
						{
							selectParts.Add(new Pair<string, string>(
								string.Format("\nO__{0}.{1}", sourceReference.Name, localSourceAttribute.Name), linkedAttribute.Name));
						}
						else
						{
							selectParts.Add(new Pair<string, string>(
								string.Format("\nO__{0}{1}.{2}", sourceReference.Name, localSourceAttribute.RowNumber, localSourceAttribute.FieldName), linkedAttribute.Name));
						}
					}
				}
			}

			foreach (var join in joins)
			{
				var reference = join.Key;
				// Each distinct row number becomes one subquery holding every field of that row
				// needed by this reference.
				var rowNumbers = join.Value.Select(a => a.RowNumber).Distinct().ToList();
				foreach (var rowNumber in rowNumbers)
				{
					// Copies the loop value into a local so the lambda below filters on this
					// iteration's row number.
					int rn = rowNumber;
					var attributesToJoin = join.Value.Where(a => a.RowNumber == rn).ToList();
					string f0Name = rowNumber > 0 ? string.Format("O__{0}{1}", reference.Name, rowNumber) : string.Format("O__{0}", reference.Name);
					var attributesToSelect = new List<string>();
					foreach (var attribute in attributesToJoin)
					{
						attributesToSelect.Add(rowNumber > 0
						       ? string.Format("orec.{0} as [{0}]", attribute.FieldName)
						       : string.Format("orec.{0} as [{1}]", attribute.FieldName, attribute.Name));
					}
					var refAttr = Attributes.GetAttribute(entity.EntityId, reference.Name);
					// Placeholders: {0} are the referencing object's key columns, {1} the selected
					// fields, {2} the reference table, {3} an optional RowNumber filter, {4} the
					// reference attribute id, and {5} ObjectHeader or ObjectRecord. The subquery
					// yields one row per referencing object with the referenced object's fields.
					string blobSql = @"SELECT {0},{1} 
FROM {2} oref0 
JOIN {5} orec ON orec.ObjectID=oref0.ReferencedObjectID AND orec.EntityIDForSQL=oref0.ReferencedEntityIDForSQL 
JOIN Attribute a0 ON oref0.AttributeID=a0.AttributeID
WHERE {3}(a0.AttributeID={4})";
					var sql = string.Format(blobSql, entity.IsMKey == 1
						                                 ? "oref0.ObjectID1 as [ObjectID1],oref0.ObjectID2 as [ObjectID2],oref0.ObjectID3 as [ObjectID3],oref0.ObjectID4 as [ObjectID4],oref0.EntityID as [EntityID]"
						                                 : "oref0.ObjectID as [ObjectID],oref0.EntityIDForSQL as [EntityIDForSQL]",
					                                 string.Join(",", attributesToSelect.ToArray()),
					                                 entity.IsMKey == 1 ? "MKeyObjectReference" : "ObjectReference",
					                                 rowNumber != 0 ? string.Format("orec.RowNumber={0} AND ", rowNumber) : "",
					                                 refAttr.BaseAttributeId ?? refAttr.AttributeId,
					                                 rowNumber != 0 ? "ObjectRecord" : "ObjectHeader");
					string onClause = entity.IsMKey == 1
						                  ? string.Format(
							                  "o.ObjectID1={0}.ObjectID1 AND o.ObjectID2={0}.ObjectID2 AND o.ObjectID3={0}.ObjectID3 AND o.ObjectID4={0}.ObjectID4 AND o.EntityID={0}.EntityID",
							                  f0Name)
						                  : string.Format("o.ObjectID={0}.ObjectID AND o.EntityIDForSQL={0}.EntityIDForSQL", f0Name);
					// LEFT keeps main rows whose reference is empty, with the linked values NULL.
					// Example for reference Client at row 3: "LEFT JOIN (...) O__Client3 ON
					// o.ObjectID=O__Client3.ObjectID AND
					// o.EntityIDForSQL=O__Client3.EntityIDForSQL".
					fromParts.Add(string.Format("\n{3}JOIN (\n{0}\n) {1} ON {2}", sql, f0Name, onClause, "LEFT "));
				}
			}
			// Both calls append after the plain-field joins and receive the same lists, so their
			// aliases must differ from the O__{Ref}/O__{Ref}{row} forms used above.
			FillLinkedReferenceAttributesParts(entity, readAttributes, constraintAttributes, selectParts, fromParts);
			FillLinkedLinkedAttributesParts(entity, readAttributes, constraintAttributes, selectParts, fromParts);
		}

		/// <summary>
		/// For a linked attribute whose source is a reference, the query follows two hops. oref0 is
		/// this entity's reference, and oref1 is the source entity's reference, which holds the
		/// final ReferencedObjectID. Each such attribute gets its own join aliased
		/// O__{SourceRef}_{LinkedName}. Only oref0 switches to MKeyObjectReference for multi-key
		/// entities, while oref1 always reads ObjectReference.
		/// </summary>
		private void FillLinkedReferenceAttributesParts(LocalEntity entity, List<ILocalAttribute> readAttributes, List<ILocalAttribute> constraintAttributes, List<Pair<string, string>> selectParts, List<string> fromParts)
		{
			var needAttributes = readAttributes.Union(constraintAttributes).ToList();
			var linkedReadAttributes = readAttributes.Where(a => a.AttributeType == AttributeTypeEnum.LinkedAttribute).ToList();
			foreach (var linkedAttribute in needAttributes.Where(a => a.AttributeType == AttributeTypeEnum.LinkedAttribute))
			{
				var linkedAttributeDefinition = (ILinkedAttribute)RepositoryManager.GetAttribute(entity.Name, linkedAttribute.Name);
				var sourceAttribute = linkedAttributeDefinition.SourceAttribute as IReferenceAttribute;
				if (sourceAttribute != null)
				{
					var sourceReference = linkedAttributeDefinition.SourceReference;
					var sourceEntity = Entities.GetEntity(sourceAttribute.Owner.Name);
					var localSourceAttribute = Attributes.GetAttribute(sourceEntity.EntityId, sourceAttribute.Name);
					
					var joinName = string.Format("O__{0}_{1}", sourceReference.Name, linkedAttribute.Name);
					if (linkedReadAttributes.Contains(linkedAttribute))
					{
						selectParts.Add(new Pair<string, string>(string.Format("\n{0}.ReferencedObjectID", joinName), linkedAttribute.Name));
					}

					// The first-hop id is looked up on this entity, and the second-hop id
					// (localSourceAttribute) on the source entity, because oref1 rows belong to
					// objects of the source entity.
					var refSourceAttr = Attributes.GetAttribute(entity.EntityId, sourceReference.Name);
					// Placeholders: {0} are the referencing key columns, {1} the first-hop
					// reference table, {2} the first reference attribute id, and {3} the source
					// reference attribute id.
					string select0Sql = @"SELECT {0},oref1.ReferencedObjectID as [ReferencedObjectID] 
FROM {1} oref0 
JOIN ObjectReference oref1 ON oref1.ObjectID=oref0.ReferencedObjectID AND oref1.EntityIDForSQL=oref0.ReferencedEntityIDForSQL 
JOIN Attribute a0 ON oref0.AttributeID=a0.AttributeID
JOIN Attribute a1 ON oref1.AttributeID=a1.AttributeID
WHERE (a0.AttributeID={2}) AND (a1.AttributeID={3})";
					string select0 = string.Format(select0Sql, entity.IsMKey == 1
						                                 ? "oref0.ObjectID1 as [ObjectID1],oref0.ObjectID2 as [ObjectID2],oref0.ObjectID3 as [ObjectID3],oref0.ObjectID4 as [ObjectID4],oref0.EntityID as [EntityID]"
						                                 : "oref0.ObjectID as [ObjectID],oref0.EntityIDForSQL as [EntityIDForSQL]",
						                                 entity.IsMKey == 1 ? "MKeyObjectReference" : "ObjectReference",
					                                 refSourceAttr.BaseAttributeId ?? refSourceAttr.AttributeId,
						                                 localSourceAttribute.BaseAttributeId ?? localSourceAttribute.AttributeId);
					var onClause = entity.IsMKey == 1
						                  ? string.Format(
							                  "o.ObjectID1={0}.ObjectID1 AND o.ObjectID2={0}.ObjectID2 AND o.ObjectID3={0}.ObjectID3 AND o.ObjectID4={0}.ObjectID4 AND o.EntityID={0}.EntityID",
							                  joinName)
						                  : string.Format("o.ObjectID={0}.ObjectID AND o.EntityIDForSQL={0}.EntityIDForSQL", joinName);
					fromParts.Add(string.Format("\n{3}JOIN (\n{0}\n) {1} ON {2}", select0, joinName, onClause, "LEFT "));
				}
			}
		}
		/// <summary>
		/// For a linked attribute whose source is itself a linked attribute, the query follows this
		/// entity's reference (oref0), then the inner linked attribute's reference (oref1). It
		/// reads the inner source's field from the final object's ObjectRecord. Only one level of
		/// nesting is resolved: the inner linked attribute's SourceAttribute is taken as the field
		/// to read.
		/// </summary>
		private void FillLinkedLinkedAttributesParts(LocalEntity entity, List<ILocalAttribute> readAttributes, List<ILocalAttribute> constraintAttributes, List<Pair<string, string>> selectParts, List<string> fromParts)
		{
			var needAttributes = readAttributes.Union(constraintAttributes).ToList();
			var linkedReadAttributes = readAttributes.Where(a => a.AttributeType == AttributeTypeEnum.LinkedAttribute).ToList();
			foreach (var linkedAttribute in needAttributes.Where(a => a.AttributeType == AttributeTypeEnum.LinkedAttribute))
			{
				var linkedAttributeDefinition = (ILinkedAttribute)RepositoryManager.GetAttribute(entity.Name, linkedAttribute.Name);
				var sourceAttribute = linkedAttributeDefinition.SourceAttribute as ILinkedAttribute;
				if (sourceAttribute != null)
				{
					var sourceEntity = Entities.GetEntity(linkedAttributeDefinition.SourceAttribute.Owner.Name);
					var sourceReference = linkedAttributeDefinition.SourceReference;
					var sourceSourceEntity = Entities.GetEntity(sourceAttribute.SourceAttribute.Owner.Name);
					var sourceSourceAttribute = Attributes.GetAttribute(sourceSourceEntity.EntityId, sourceAttribute.SourceAttribute.Name);
					var sourceSourceReference = sourceAttribute.SourceReference;

					var joinName = string.Format("O__{0}_{1}", sourceReference.Name, linkedAttribute.Name);
					if (linkedReadAttributes.Contains(linkedAttribute))
					{
						// The select item uses the field name because the subquery aliases that
						// column by field name.
						selectParts.Add(new Pair<string, string>(string.Format("\n{0}.{1}", joinName, sourceSourceAttribute.FieldName), linkedAttribute.Name));
					}

					string sourceSourceFieldName = string.Format("orec.{0} as [{0}]", sourceSourceAttribute.FieldName);

					var refAttr = Attributes.GetAttribute(entity.EntityId, sourceReference.Name);
					// The second-hop attribute id comes from the intermediate source entity, which
					// owns the inner reference.
					var refSourceAttr = Attributes.GetAttribute(sourceEntity.EntityId, sourceSourceReference.Name);
					// The field is read from the ObjectRecord of the object reached through oref1 at
					// the inner source attribute's row number. This query always uses
					// ObjectRecord, even when that row number is 0.
					string select0Sql = @"SELECT {0},{1} 
FROM {2} oref0 
JOIN ObjectReference oref1 ON oref1.ObjectID=oref0.ReferencedObjectID AND oref1.EntityIDForSQL=oref0.ReferencedEntityIDForSQL 
JOIN ObjectRecord orec ON orec.ObjectID=oref1.ReferencedObjectID AND orec.EntityIDForSQL=oref1.ReferencedEntityIDForSQL 
JOIN Attribute a0 ON oref0.AttributeID=a0.AttributeID
JOIN Attribute a1 ON oref1.AttributeID=a1.AttributeID
WHERE orec.RowNumber={3} AND (a0.AttributeID={4}) AND (a1.AttributeID={5})";
					// Argument order fills {0} key columns, {1} the field, {2} the first-hop
					// table, {3} the row number, {4} the first reference id and {5} the inner
					// reference id.
					string select0 = string.Format(select0Sql, entity.IsMKey == 1
						                                 ? "oref0.ObjectID1 as [ObjectID1],oref0.ObjectID2 as [ObjectID2],oref0.ObjectID3 as [ObjectID3],oref0.ObjectID4 as [ObjectID4],oref0.EntityID as [EntityID]"
						                                 : "oref0.ObjectID as [ObjectID],oref0.EntityIDForSQL as [EntityIDForSQL]",
					                                 sourceSourceFieldName,
						                                 entity.IsMKey == 1 ? "MKeyObjectReference" : "ObjectReference",
					                                 sourceSourceAttribute.RowNumber,
					                                 refAttr.BaseAttributeId ?? refAttr.AttributeId,
					                                 refSourceAttr.BaseAttributeId ?? refSourceAttr.AttributeId);
					var onClause = entity.IsMKey == 1
						                  ? string.Format(
							                  "o.ObjectID1={0}.ObjectID1 AND o.ObjectID2={0}.ObjectID2 AND o.ObjectID3={0}.ObjectID3 AND o.ObjectID4={0}.ObjectID4 AND o.EntityID={0}.EntityID",
							                  joinName)
						                  : string.Format("o.ObjectID={0}.ObjectID AND o.EntityIDForSQL={0}.EntityIDForSQL", joinName);
					fromParts.Add(string.Format("\n{3}JOIN (\n{0}\n) {1} ON {2}", select0, joinName, onClause, "LEFT "));
				}
			}
		}

		static private string ConstraintOperationsToSql(ConstraintOperations operation, string paramName)
		{
			switch (operation)
			{
				case ConstraintOperations.Equal: return string.Format("={0}", paramName);
				case ConstraintOperations.NotEqual: return string.Format("<>{0}", paramName);
				case ConstraintOperations.Less: return string.Format("<{0}", paramName);
				case ConstraintOperations.NotLess: return string.Format(">={0}", paramName);
				case ConstraintOperations.Great: return string.Format(">{0}", paramName);
				case ConstraintOperations.NotGreat: return string.Format("<={0}", paramName);
				case ConstraintOperations.StartsWith: return string.Format("LIKE {0}", paramName);
				case ConstraintOperations.NotLike: return string.Format("NOT LIKE {0}", paramName);
				case ConstraintOperations.In: return string.Format("IN ({0})", paramName);
				// Complex constraints cannot be expressed as one operator, so they are logged and
				// rejected.
				case ConstraintOperations.Complex:
					Log.Error("Сложное ограничение");
					throw new ArgumentOutOfRangeException("operation", "Сложное ограничение");
				case ConstraintOperations.IsNull: return string.Format("IS NULL");
				case ConstraintOperations.IsNotNull: return string.Format("IS NOT NULL");
				default: throw new ArgumentOutOfRangeException("operation");
			}
		}
	}
}
