/*
 * Builds objects of T from DataSet tables, given as serialized XML or as a DataSet, by passing
 * rows to the base mapper's CreateFromRow and GetObjectList. The overridden conversion hook turns
 * Guid, string and numeric cells into int, decimal, string, bool and enum properties. The post-set
 * hook keeps each written property's companion "<Name>Specified" flag in step.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Instructions;
using BraleMex.DataAdapter;
using TalbeVia.WebServices.Server.Interfaces;

// ReSharper disable CheckNamespace
namespace BraleMex.DataAdapter
// ReSharper restore CheckNamespace
{

    public class CommonAdapter<T>:DataTableMapper<T> where T:class,new()
    { 
        /// <summary>
        /// tableName is not used: the object always comes from the first row of the first table,
        /// and the method returns null when the DataSet has no tables.
        /// </summary>
        public T GetObjectFromXml(string dataSetXml, string tableName)
		{
		    var ds = DataSerializer.DeserializeDataSet(dataSetXml);
            if (ds.Tables.Count == 0)
                return null;

			return CreateFromRow(ds.Tables[0].FirstRow());
        }

        public T GetObjectFromXml(DataSet dataSet, string tableName)
        {
            if (dataSet == null)
                return null;

            if (dataSet.Tables.Count == 0)
                return null;

            return CreateFromRow(dataSet.Tables[0].FirstRow());
        }

		public T[] GetObjectArrayFromXml(string dataSetXml, string tableName)
		{
			return GetObjectListFromXml(dataSetXml, tableName).ToArray();
		}

		/// <summary>
		/// This overload looks the table up by name; an unknown name gives a null table, which
		/// GetObjectList turns into an empty list.
		/// </summary>
		public List<T> GetObjectListFromXml(string dataSetXml, string tableName)
        {
            var ds = DataSerializer.DeserializeDataSet(dataSetXml);

            return GetObjectList(ds.Tables[tableName]);            
        }


        public T[] GetObjectArrayFromXml(DataSet dataSetXml, string tableName)
        {
            return GetObjectListFromXml(dataSetXml, tableName).ToArray();
        }

        public List<T> GetObjectListFromXml(DataSet dataSet, string tableName)
        {
            return GetObjectList(dataSet.Tables[tableName]);
        }

        /// <summary>
        /// Only non-null values are coerced. Each branch that returns true skips
        /// base.ConvertDataValue, so a mapper ConvertFunction sees only nulls and values that reach
        /// the final ChangeType.
        /// </summary>
        protected override bool ConvertDataValue(T obj, PropertyInfo destinationProperty, ref object propertyValue)
        {
            if (propertyValue != null)
            {
				//преобразование Guid к int или string
				if (propertyValue is Guid)
				{
                    if (destinationProperty.PropertyType == typeof(int))
                    {
                        propertyValue = GuidHelper.ConvertToInt((Guid)propertyValue);
                        return true;
                    }
					else if (destinationProperty.PropertyType == typeof(decimal))
					{
						propertyValue = (decimal)GuidHelper.ConvertToInt((Guid)propertyValue);
						return true;
					}
					else if (destinationProperty.PropertyType == typeof(string))
					{
						propertyValue = propertyValue.ToString();
						return true;
					}
				}


                if (destinationProperty.PropertyType == typeof (bool) && propertyValue is string)
                {
                    propertyValue = CommonUtils.ParseBoolean((string) propertyValue);
                    return true;
                }

                if (destinationProperty.PropertyType.IsEnum)
				{
					//добывание специфических типов почты
                    if (destinationProperty.PropertyType == typeof(InstructionKind))
                    {
                        // The cell value is ignored and the kind is derived from CurrentRow, which
                        // is set only while a DataRow is being read; reader-based filling passes a
                        // null row.
                        propertyValue = WebEnumHelper.DetectMailType(CurrentRow);
                        return true;
                    }

					//добывание состояния поручения
                    if (destinationProperty.PropertyType == typeof(InstructionState))
                    {
                        var stateId = (propertyValue is Guid)
                                          ? GuidHelper.ConvertToInt((Guid) propertyValue)
                                          : Convert.ToInt32(propertyValue);

                        propertyValue = WebEnumHelper.DetectMailState(stateId);
                        return true;
                    }
				    
                    //просто конвертация перечислений
                    if (propertyValue is string)
				    {
                        // Names match case-insensitively; a name that matches no member makes
                        // Enum.Parse throw ArgumentException.
                        propertyValue = Enum.Parse(destinationProperty.PropertyType, (string)propertyValue, true);
                        return true;
				    }
					
					//конвертация одной фомы перечисления в другую по целочисленному значению
					if (propertyValue is Guid) 
					{
						// Other non-string values fall through to the numeric path below. For
						// example, a long 3 for an int-based enum becomes Int32 3 and then the
						// member with value 3.
						propertyValue = GuidHelper.ConvertToInt((Guid) propertyValue);
						return true;
					}

					//числовое значение приводится к перечислению через его базовый тип
					propertyValue = Enum.ToObject(destinationProperty.PropertyType,
						Convert.ChangeType(propertyValue, Enum.GetUnderlyingType(destinationProperty.PropertyType)));
					return true;
				}

                //по умолчанию пытаемся привести к типу стандартными средствами
                propertyValue = Convert.ChangeType(propertyValue, destinationProperty.PropertyType);
            }
            // For example, a long 5 for an int property becomes int 5 before the base hook decides
            // whether it is written.
            return base.ConvertDataValue(obj, destinationProperty, ref propertyValue);
        }

        /// <summary>
        /// Setting Amount to null sets AmountSpecified to false; nothing is written if T has no
        /// such property.
        /// </summary>
        protected override void PropertySetPostProcessing(T obj, PropertyInfo propertyInfo, object propertyValue)
        {
            //обвновляем значение результирующего состояния свойства, для свойств опциональной передачи
            WritePropertyValue(obj, propertyInfo.Name + "Specified", propertyValue != null);
            base.PropertySetPostProcessing(obj, propertyInfo, propertyValue);
        }
		
    }
}
