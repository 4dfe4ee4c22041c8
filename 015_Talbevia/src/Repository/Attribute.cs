/*
 * Holds one attribute of an entity in the repository model: its column, data type, key flags,
 * display settings and an optional set of enumeration values. The constructor stores the loaded
 * settings and, when the type is Unknown, infers one from the key flag and the column name.
 * AddEnumValue keeps two maps in step: values keyed by number, and a case-insensitive
 * text-to-number map that TryParseEnumValue reads. After loading, UpdateData resets validity, runs
 * the base update, then fills the visible index and then the length from same-named attributes of
 * parent entities, walking up the parent chain recursively.
 */
namespace TalbeVia.Repository
{
	using System;
	using System.Reflection;
	using System.Collections.Generic;

	using TalbeVia.Common.Interfaces.CommonTypes.Utils;
	using TalbeVia.CommonTypes.Utils;
	using TalbeVia.Repository.Interfaces;

	using log4net;

	public class Attribute : DataMember, IAttribute
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		protected string column;
		protected DataTypes type;
		protected bool modelPrimaryKey;
		protected bool databasePrimaryKey;
		protected bool calculated;

		protected AttributeRole AttrRole;

		/// <summary>
		/// Wraps a SortedList, so EnumValues lists values in ascending number order; AddEnumValue
		/// fills it through Source while callers only get the wrapper.
		/// </summary>
		private readonly ReadOnlyDictionary<int, EnumValue> _enumValuesRO = new ReadOnlyDictionary<int, EnumValue>(new SortedList<int, EnumValue>());
		/// <summary>
		/// Case-insensitive, so "Open" and "OPEN" count as one value both for the duplicate check
		/// and for TryParseEnumValue.
		/// </summary>
		private readonly Dictionary<string, int> _stringToEnumKey = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		private int keyNumber;
		private string _autoSearchIndex;

		protected string formatString = "";
		/// <summary>
		/// Visible index and length are kept as text and parsed on each read by the matching
		/// properties.
		/// </summary>
		protected string visibleIndex = "-1";
		protected string length = "0";
		private bool isValid = true;

		public Attribute(Entity owner, string name, DataTypes type, string group, string column, bool modelPK, bool dbPK, bool calculated, string attrcreateRole, string attrupdateRole, string caption, string formatString, int defaultWidth, string visibleIndex, string length, int keyNumber, string autoSearchIndex)
			: base(owner, name, modelPK ? "None" : group, caption, defaultWidth)
		{
			log.Debug("Конструктор, вход owner='" + owner.Name + "' name='" + name + "'");

			this.column = InternalStringUtils.GetValue(column, name);
			this.type = type;
			this.modelPrimaryKey = modelPK;
			this.databasePrimaryKey = dbPK;
			this.AttrRole = new AttributeRole(attrcreateRole, attrupdateRole);
			this.formatString = formatString;
			this.defaultWidth = defaultWidth;
			this.visibleIndex = visibleIndex;
			this.calculated = calculated;
			this.keyNumber = keyNumber;
			this._autoSearchIndex = autoSearchIndex;

			// Other types keep length "0", so Length reads 0 unless SetLength later writes a
			// value.
			if(type == DataTypes.String || type == DataTypes.BLOB)
			{
				this.length = length;
			}

			// The checks run in order on the stored column: a database key becomes Integer, "UID"
			// becomes GUID, a column ending in "ID" becomes Integer (for "ClientID", LastIndexOf
			// gives 6, which equals 8 - 2), and anything else falls back to String with a warning.
			if(type == DataTypes.Unknown)
			{
				if(dbPK)
				{
					this.type = DataTypes.Integer;
				}
				else if(this.column == "UID")
				{
					this.type = DataTypes.GUID;
				}
				else if(this.column.LastIndexOf("ID") == (this.column.Length - 2))
				{
					this.type = DataTypes.Integer;
				}
				else
				{
					this.type = DataTypes.String;
					log.Warn("Тип атрибута '" + name + "' сущности '" + owner.Name + "' не определен - используется String");
				}
			}
			log.Debug("Конструктор, выход");
		}

		/// <summary>
		/// All four checks run before anything is added, so a rejected value leaves both maps
		/// unchanged and in step.
		/// </summary>
		internal EnumValue AddEnumValue(string number, string stringValue, string resName)
		{
			int iNumber = 0;
			if(!number.TryConvertTo<int>(out iNumber))
				throw new RepositoryLoadingException(log, "Ошибка преобразования [{0}] к целому типу в атрибуте [{1}]", number, this.Name);
			if(stringValue == null)
				throw new RepositoryLoadingException(log, "Строковое значение не задано для числа {0} в атрибуте [{1}]", iNumber, this.Name);
			if(_stringToEnumKey.ContainsKey(stringValue))
				throw new RepositoryLoadingException(log, "Дублируется строковое значение [{0}] в атрибуте [{1}]", stringValue, this.Name);
			if(_enumValuesRO.ContainsKey(iNumber))
				throw new RepositoryLoadingException(log, "Дублируется целое значение {0} в атрибуте [{1}]", iNumber, this.Name);

			EnumValue enumValue = new EnumValue(iNumber, stringValue, resName);
            _enumValuesRO.Source.Add(iNumber, enumValue);
			_stringToEnumKey.Add(stringValue, iNumber);

			return enumValue;
		}

		public int Length
		{
			get
			{
				int i;
				// Empty or null text gives 0, and text that does not parse as an integer also
				// gives 0.
				if(!string.IsNullOrEmpty(length))
				{
					try
					{
						i = Int32.Parse(length);
					}
					catch
					{
						i = 0;
					}

				}
				else
				{
					return 0;
				}
				return i;
			}
		}

		public int AutoSearchIndex
		{
			get
			{
				int i;
				// Null or non-numeric text gives -1.
				if(!Int32.TryParse(_autoSearchIndex, out i))
					i = -1;
				return i;
			}
		}

		public int VisibleIndex
		{
			get
			{

				int i;
				// Empty, null or non-numeric text gives -1, the same value FindVisibleIndexes
				// treats as "not set" on a parent.
				if(!string.IsNullOrEmpty(visibleIndex))
				{
					try
					{
						i = Int32.Parse(visibleIndex);
					}
					catch
					{
						i = -1;
					}

				}
				else
				{
					return -1;
				}

				return i;
			}
		}
		
		public IDictionary<int, EnumValue> EnumValues
		{
            get { return _enumValuesRO; }
		}

		public AttributeRole RoleForAttribute
		{
			get
			{
				return AttrRole;
			}
		}

		public string Column
		{
			get
			{
				return this.column;
			}
		}

		public DataTypes Type
		{
			get
			{
				return this.type;
			}
			internal set
			{
				this.type = value;
			}
		}

		public bool ModelPrimaryKey
		{
			get
			{
				return this.modelPrimaryKey;
			}
		}

		public bool DatabasePrimaryKey
		{
			get
			{
				return this.databasePrimaryKey;
			}
		}

		public bool Calculated
		{
			get
			{
				return this.calculated;
			}
		}

		public string FormatString
		{
			get
			{
				return this.formatString;
			}
		}

		public int KeyNumber
		{
			get { return keyNumber; }
		}

		public bool TryParseEnumValue(string text, out int key)
		{
			// A null text returns false with key -1; a text that is not found returns false with
			// key 0, because Dictionary.TryGetValue sets the out value to default.
			key = -1;
			if(text == null)
			    return false;
			return _stringToEnumKey.TryGetValue(text, out key);
		}

		internal override void UpdateData(IRepository repository, bool forServer)
		{
			log.Debug("Метод UpdateData, вход");

			// Validity is reset on every update. The visible index is resolved before the length,
			// and both start from the owner entity.
			isValid = true;
			base.UpdateData(repository, forServer);
			FindVisibleIndexes(this.Owner.Name);
			UpdateLength(this.Owner.Name);

			log.Debug("Метод UpdateData, выход");
		}

		/// <summary>
		/// For each parent entity that has an attribute with this name, a non-zero parent length is
		/// copied, whatever length this attribute already has. A zero length makes the method
		/// recurse into that parent's own parents. With several parents, the last match processed
		/// wins.
		/// </summary>
		public void UpdateLength(string name)
		{
			IEntity ie = this.Owner.Repository.GetEntity(name);
			if(ie.ParentNames != null && ie.ParentNames.Count > 0)
			{
				foreach(string parentName in ie.ParentNames)
				{
					IEntity parentEntity = this.Owner.Repository.GetEntity(parentName);
					if(parentEntity != null)
					{
						IAttribute parentAttr = parentEntity.GetAttribute(this.Name);
						if(parentAttr != null)
						{
							int attrLength = parentAttr.Length;
							if(attrLength != 0)
							{
								SetLength(attrLength);
							}
							else
							{
								UpdateLength(parentName);
							}
						}
					}
				}
			}
		}

		public void SetLength(int value)
		{
			this.length = value.ToString();
		}

		public void FindVisibleIndexes(string name)
		{
			IEntity ie = this.Owner.Repository.GetEntity(name);
			// Runs only when the own visible index is null or empty, not when it is "-1". The
			// check happens once per call, so later parents in the loop can still overwrite a
			// value copied from an earlier one. A recursive call stops as soon as a value is set.
			if(string.IsNullOrEmpty(this.visibleIndex) && ie.ParentNames != null && ie.ParentNames.Count > 0)
			{
				foreach(string parentName in ie.ParentNames)
				{
					IEntity parentEntity = this.Owner.Repository.GetEntity(parentName);
					if(parentEntity != null)
					{
						IAttribute parentAttr = parentEntity.GetAttribute(this.Name);
						if(parentAttr != null)
						{
							int vIndex = parentAttr.VisibleIndex;
							if(vIndex != -1)
							{
								this.visibleIndex = vIndex.ToString();
							}
							else
							{
								FindVisibleIndexes(parentName);
							}
						}
					}
				}
			}
		}

		internal void SetDefaultWidth(int value)
		{
			this.defaultWidth = value;
		}

		public bool IsValid
		{
			get { return isValid; }
			set { isValid = value; }
		}
		
		/// <summary>
		/// The base version never repairs anything and reports false.
		/// </summary>
		public virtual bool Repair()
		{
			return false;
		}

		
	}

}
