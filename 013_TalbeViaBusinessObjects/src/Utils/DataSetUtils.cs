namespace TalbeVia.BusinessObjects.Utils
{
    using System;
    using System.Collections;
    using System.Data;
	using System.Reflection;
	using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes;
	using log4net;
	using TalbeVia.Repository;
    using TalbeVia.BusinessObjects.Interfaces;

    /// <summary>
    /// Provides extension methods to simplify DataSet manipulation
    /// 
    /// </summary>
    public static class DataSetUtils
    {
        // fields / константы

        public const bool GenerateShadowReferenceColumn = true;

		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #region Table Definition Tools

        /// <summary>
        /// With replaceReferenceName set, a reference attribute takes the name of the referenced
        /// model's primary key instead of its own. Model primary keys and non-reference members
        /// always keep their own name.
        /// </summary>
        public static String GetColumnName(ISimpleDataMember member, bool replaceReferenceName)
        {
            var attr = member as IAttribute;
            if (!replaceReferenceName || (attr != null && attr.ModelPrimaryKey))
            	return member.Name;

            var reference = member as IReferenceAttribute;

            return reference == null ? member.Name : reference.ReferencedModelPK.Name;
        }

        /// <summary>
        /// Добавляет в таблицу новую колонку (если она там еще не существует), с именем и типом взятыми из member
        /// </summary>
        /// <remarks>
        /// Создаемая колонка не является ExtendedProperty. 
        /// </remarks>
        public static Boolean AddMemberColumn(DataTable table, ISimpleDataMember member, bool replaceReferenceName = false)
        {
            String columnName = GetColumnName(member, replaceReferenceName);
            // An existing column of that name is kept as is, even if its type differs; false tells
            // the caller nothing was added.
            if (table.Columns.Contains(columnName)) return false;
            table.Columns.Add(columnName, DataSetTools.GetColumnType(member));
            return true;
        }
        #endregion

        #region DataTable manipulation tools

        /// <summary>
        /// The value is converted to the column's type before storing. The column must already
        /// exist, because it is not added here.
        /// </summary>
        public static void SetRowValue(this DataRow row, String columnName, Object value)
        {
            DataColumn column = row.Table.Columns[columnName];
            row[column] = DataSetTools.ConvertToColumnType(value, column);
        }


        /// <summary>
        /// Copies into dest every linked attribute of the reference owner whose source reference is
        /// importedReference. A null source, or one lacking the source column, clears the dest
        /// value, and only when dest already has that column.
        /// </summary>
        public static void ImportReference(DataRow dest, DataRow source, IReferenceAttribute importedReference)
        {
            DataColumnCollection sourceColumns = source != null ? source.Table.Columns : null;

            //обновим таблицу - ищем все пришедшие заполнители полей ссылки, и такие же имеющиеся в хвосте
            //если имеем такие, заполняем их или обнуляем, если таковых нет в пришедших данных.
            foreach (IAttribute attr in importedReference.Owner.AllAttributes)
            {
                var linked = attr as ILinkedAttribute;
                // Interfaces cannot overload !=, so this is a reference comparison. Only
                // attributes linked through this exact reference instance are touched.
                if (linked == null || linked.SourceReference != importedReference) continue;
                var sourceColumnName = linked.SourceAttribute.Name;

                if (sourceColumns == null || !sourceColumns.Contains(sourceColumnName))
                {
                    // The source is read by SourceAttribute.Name and dest is written by
                    // linked.Name, so the two rows may name the same value differently.
                    if (dest.Table.Columns.Contains(linked.Name)) SetRowValue(dest, linked.Name, null);
                }
                else
                {
                    // The column is added under the linked attribute's own name
                    // (replaceReferenceName false), so the next line finds it. Dest columns are
                    // created only when there is a value to copy.
                    AddMemberColumn(dest.Table, linked, false);
                    SetRowValue(dest, linked.Name, source[sourceColumnName]);
                }
            }
        }

        public static void ImportReference(DataRow dest, IAttributeCollection source, IReferenceAttribute importedReference)
        {
            // A non-null source must be an AttributeCollection or the cast throws. A null source
            // clears the linked values as described above.
            DataRow s = source != null ? ((AttributeCollection)source).Source : null;
            ImportReference(dest, s, importedReference);
        }


        /// <summary>
        /// Извлечь ключ из строки.
        /// 
        /// Если отсутствует колонка с PK, то будет возвращено значение null
        /// </summary>
        /// <param name="objectData">Данные для существующего объекта</param>
        /// <param name="entity"></param>
        /// <returns>Ключ</returns>
        public static CompoundKey ExtractKey(DataRow objectData, IEntity entity)
        {
            // Values are taken in ModelKeys order, and that order defines the CompoundKey.
            ArrayList keys = new ArrayList();
            DataColumnCollection columns = objectData.Table.Columns;
            for (int i = 0; i < entity.ModelKeys.Count; i++)
            {
                // One missing key column gives null for the whole key, never a partial key.
                if (!columns.Contains(entity.ModelKeys[i].Name))
                    return null;
                // A deleted row has no current version to read, so its key comes from the Original
                // version.
                if (objectData.RowState == DataRowState.Deleted) keys.Add(objectData[entity.ModelKeys[i].Name, DataRowVersion.Original]);
                else keys.Add(objectData[entity.ModelKeys[i].Name]);
            }

            return new CompoundKey(keys.ToArray());
        }
        #endregion

        #region Data generation and manipulations

        public static DataTable BuildTable(String tableName, IEntity entity, BuildDataTableOptions options)
        {
            DataTable ret = new DataTable(tableName);
            ret.Build(entity, options);
            return ret;
        }

        /// <summary>
        /// The EntityName column comes first. ModelKeysOnly limits attributes to model primary keys
        /// and skips view attributes, and ListItemMode limits both to the "ListItem" group.
        /// Duplicate names are skipped by AddMemberColumn, so the first definition wins.
        /// </summary>
        static void Build(this DataTable table, IEntity entity, BuildDataTableOptions options)
        {
            //Включить в результат имя сущности?
            if ((options & BuildDataTableOptions.AppendEntityName) != 0)
                table.Columns.Add("EntityName", typeof(String));

            //Добавим в таблицу первичные ключи модели
            //Если ранее они были добавлены, то новые колонки не создаются
            foreach (IAttribute attr in entity.AllAttributes)
                if ((options & BuildDataTableOptions.ModelKeysOnly) == 0 || attr.ModelPrimaryKey)
                    if ((options & BuildDataTableOptions.ListItemMode) == 0 || attr.IsMemberOfGroup("ListItem"))
                        AddMemberColumn(table, attr, false);

            //Добавим все View атрибуты 
            if ((options & BuildDataTableOptions.ModelKeysOnly) == 0)
                foreach (IViewAttribute attr in entity.ViewAttributes)
                    if ((options & BuildDataTableOptions.ListItemMode) == 0 || attr.IsMemberOfGroup("ListItem"))
                        AddMemberColumn(table, attr, false);

            //Определим ключ таблицы - создадим новый массив самостоятельно, так как есть возможность ошибки
            //на предыдущих этапах мы могли определить одинаковое название колонок, и тогда будет сгенерилова ошибка iCode=13
            if ((options & BuildDataTableOptions.DefinePrimaryKey) != 0)
            {
                DataColumn[] dcol = new DataColumn[entity.ModelKeys.Count];
                for (int i = 0; i < entity.ModelKeys.Count; i++)
                {
                    // If the options above did not create a key attribute's column, it is added
                    // here so the key can be defined.
                    AddMemberColumn(table, (ISimpleDataMember)entity.ModelKeys[i], false);
                    DataColumn col = table.Columns[entity.ModelKeys[i].Name];
                    dcol[i] = col;
                }
                table.PrimaryKey = dcol;
            }
        }

        /// <summary>
        /// Сгенерировать фильтр для селекта по конкретной таблице
        /// </summary>
        /// <param name="table">Таблица данных, которая будет осуществлять выборку</param>
        /// <param name="column">Колонка</param>
        /// <param name="value">Значение</param>
        /// <returns>Строка фильтра</returns>
        public static String EqualFilter(this DataTable table, String column, Object value)
        {
            return DataSetTools.BuildFilter(AttributeConstraint.Equal(column, value), table);
        }

        /// <summary>
        /// Выполнить отбор строк в таблице
        /// </summary>
        /// <param name="table">Таблица</param>
        /// <param name="column">Колонка</param>
        /// <param name="value">Значение</param>
        /// <returns>Выборка строк</returns>
        public static DataRow[] SelectEqual(this DataTable table, String column, Object value)
        {
            // Select returns an empty array when no row matches.
            return table.Select(table.EqualFilter(column, value));
        }
        #endregion

    }
}
