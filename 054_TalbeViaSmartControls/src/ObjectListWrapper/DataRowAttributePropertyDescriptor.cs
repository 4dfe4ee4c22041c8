/*
 * Exposes one attribute of a business entity as a read-only, bindable column over IDataRow items,
 * so list controls can read typed cell values through ComponentModel property descriptors. The
 * attribute's name becomes the descriptor's Name and is the key passed to every row getter. Its
 * data type decides both the reported PropertyType and which typed getter GetValue calls.
 */
using System;
using System.ComponentModel;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Repository;

namespace TalbeVia.SmartControls.ObjectListWrapper
{
	public class DataRowAttributePropertyDescriptor : PropertyDescriptor
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private readonly IAttribute _attribute;

		public DataRowAttributePropertyDescriptor(IAttribute attribute) : base(attribute.Name, null)
		{
			_attribute = attribute;
		}

		public override Type ComponentType
		{
			get { return typeof(IDataRow); }
		}

		public override Type PropertyType
		{
			get
			{
				var attrType = _attribute.Type;
				return DataTypesConverter.ToType(attrType);
			}
		}

		/// <summary>
		/// Types not listed here, such as long values, fall through to GetObject and come back
		/// untyped. A component that is null or not an IDataRow raises LoggedException rather than
		/// returning null.
		/// </summary>
		public override object GetValue(object component)
		{
			var r = component as IDataRow;
			if (r == null)
			{
                throw new LoggedException(log, "DataRowAttributePropertyDescriptor.GetValue неверный тип объекта (не IDataRow) или null");
			}
			switch (_attribute.Type)
			{
                case DataTypes.Int:
					return r.GetInt(Name);
				case DataTypes.String:
				case DataTypes.StringTableNum:
                case DataTypes.StringsTableNum:
					return r.GetString(Name);
				case DataTypes.Date:
				case DataTypes.DateFrom:
				case DataTypes.DateTo:
					return r.GetDate(Name);
				case DataTypes.GuidXL:
					return r.GetGuid(Name);
				case DataTypes.BLOB:
				case DataTypes.BLOBTableNum:
                case DataTypes.BLOBsTableNum:
                case DataTypes.Cifrogram:
					return r.GetBytes(Name);
				default:
					return r.GetObject(Name);
			}
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override void ResetValue(object component)
		{
		}

		/// <summary>
		/// Assignments from a bound editor are discarded, in line with IsReadOnly reporting true.
		/// </summary>
		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}
	}
}
