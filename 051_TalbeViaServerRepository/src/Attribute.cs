using System;
using System.Collections.Generic;



using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.CommonTypes.Utils;


namespace TalbeVia.Server.Repository
{
  /// <summary>
  /// Серверная версия атрибута.
  /// </summary>
  public class Attribute : DataMember, IServerAttribute, IAttribute, IBuildable
  {
    /// <summary>
    /// Создает новый экземпляр класса Attribute
    /// </summary>
    /// <param name="owner">сущность-владелец атрибута</param>
    /// <param name="name"></param>
    /// <param name="type"></param>
    /// <param name="group"></param>
    /// <param name="column"></param>
    /// <param name="modelPK"></param>
    /// <param name="dbPK"></param>
    /// <param name="calculatedExpression"></param> 
    /// <param name="exprForCreation"></param> 
    /// <param name="exprForUpdate"></param> 
    /// <param name="attrcreateRole"></param>
    /// <param name="attrupdateRole"></param>
    /// <param name="caption"></param>
    /// <param name="formatString"></param>
    /// <param name="defaultWidth"></param>
    /// <param name="visibleIndex"></param>
    public Attribute(Entity owner, string name, DataTypes type, string group, string column, string table,
                     bool modelPK, bool dbPK, string calculatedExpression, string exprForCreation, string exprForUpdate, string attrcreateRole,
                    string attrupdateRole, string caption, string formatString, int defaultWidth, string sqlFormatString,
                    string visibleIndex, string length, int keyNumber, string parentFieldName, DataTypes physicalType,
                    string autoSearchIndex)

      : base(owner, name, modelPK ? "None" : group, caption, defaultWidth)
    {
      log.Debug("Конструктор, вход owner='" + owner.Name + "' name='" + name + "'");
      this.column = StringUtils.GetValue(column, name);

      this.type = type;
      this.table = table;
      this.modelPrimaryKey = modelPK;
      this.databasePrimaryKey = dbPK;
      this.calculatedExpression = calculatedExpression;
      this.exprForCreation = exprForCreation;
      this.exprForUpdate = exprForUpdate;
      this.AttrRole = new AttributeRole(attrcreateRole, attrupdateRole);
      this.formatString = formatString;
      this.sqlFormatString = sqlFormatString;
      base.size = defaultWidth;
      this.visibleIndex = visibleIndex;
      this.keyNumber = keyNumber;
      this.parentFieldName = parentFieldName;
      this._physicalType = physicalType;
      this._autoSearchIndex = autoSearchIndex;
      // This runs before the type inference below. An Unknown attribute later inferred as String
      // therefore keeps the default length "0" until UpdateLength copies one from a parent.
      if ( type == DataTypes.String || type == DataTypes.Unicode )
      {
        this.length = length;
      }

      // Inference order matters. A database key becomes Numeric even if its column is UID. Next, a
      // column of exactly "UID" becomes UID. Then a column ending in upper-case "ID" (e.g.
      // "OWNER_ID", or "ID" itself), or any reference attribute, becomes Numeric. Anything else
      // falls back to String with a warning. The tests use this.column set above, which falls
      // back to the name when no column is given.
      if ( type == DataTypes.Unknown )
      {
        if ( dbPK )
          this.type = DataTypes.Numeric;
        else if ( this.column == "UID" )
          this.type = DataTypes.GUID;       
        else if (this.column.LastIndexOf("ID") == this.column.Length - 2 || this is IReferenceAttribute)
          this.type=DataTypes.Numeric;
        else
        {
          this.type = DataTypes.String;
          log.Warn ("Тип атрибута '"+name+"' сущности '"+owner.Name+"' не определен - используется String");
        }
      }
      log.Debug("Конструктор, выход");
    }
    
    /// <summary>
    /// All four checks run before anything is added. A rejected value leaves both maps unchanged,
    /// so they stay in step. String values must be unique ignoring case: after "Open", adding
    /// "OPEN" throws even with a different number.
    /// </summary>
    internal EnumValue AddEnumValue(string number, string stringValue, string resName)
    {
      int intValue = 0;
      if ( !CommonUtils.TryConvertTo(number, out intValue) )
      {
        throw new RepositoryLoadingException(log, "Ошибка преобразования [{0}] к целому типу в атрибуте [{1}]", number, this.Name);
      }
      if ( stringValue == null )
      {
        throw new RepositoryLoadingException(log, "Строковое значение не задано для числа {0} в атрибуте [{1}]", intValue, this.Name);
      }
      if ( _stringToEnumKey.ContainsKey(stringValue) )
      {
        throw new RepositoryLoadingException(log, "Дублируется строковое значение [{0}] в атрибуте [{1}]", stringValue, this.Name);
      }
      if ( _enumValuesRO.ContainsKey(intValue) )
      {
        throw new RepositoryLoadingException(log, "Дублируется целое значение {0} в атрибуте [{1}]", intValue, this.Name);
      }
      EnumValue enumValue = new EnumValue(intValue, stringValue, resName);

      _enumValuesRO.Source.Add(intValue, enumValue);
      _stringToEnumKey.Add(stringValue, intValue);
      return enumValue; 
    }

    /// <summary>
    /// Длина для строковых типов
    /// </summary>
    public int Length
    {
      // Missing, empty or unparsable text yields 0. UpdateLength treats 0 on a parent as unset and
      // keeps searching upward.
      get
      {
        int ret;
        if ( (length != null) && (length != String.Empty) )
        {
          try
          {
            ret = Int32.Parse(length);
          }
          catch
          {
            ret = 0;
          }
        }
        else
          return 0;

        return ret;
      }
    }

    private string _autoSearchIndex;

    /// <summary>
    /// Индекс для полнотекстового авто поиска
    /// Значения:
    /// -1 - индекс не назначен (авто поиск по данному полю не производится)
    ///  0 - приоритет не назначен
    ///  1 - высокий приоритет (внутр идентификаторы)
    ///  2 - средний приоритет (наименования)
    ///  3 - низкий приоритет
    /// </summary>
    public int AutoSearchIndex
    {
      get
      {
        int ret;
        // TryParse also fails on null, so an attribute built without this value gets -1.
        if ( !int.TryParse(_autoSearchIndex, out ret) )
        {
          ret = -1;  // индекс не назначен (авто поиск по данному полю не производится)
        }
        return ret;
      }
    }

    /// <summary>
    /// Индекс вывода атрибута на бланке
    /// </summary>
    public int VisibleIndex
    {
      // -1 is returned for missing, empty or unparsable text. It is the unset value
      // FindVisibleIndexes looks past.
      get
      {
        int ret;
        if ( visibleIndex != null && visibleIndex != String.Empty )
        {
          try
          {
            ret = Int32.Parse(visibleIndex);
          }
          catch
          {
            ret = -1;
          }
        }
        else
        {
          return -1;
        }

        return ret;
      }
    }
    

    /// <summary>
    /// Kept sorted by the integer value, so EnumValues lists members in ascending numeric order.
    /// Callers get a read-only view, and only AddEnumValue writes through Source.
    /// </summary>
    private readonly ReadOnlyDictionary<int, EnumValue> _enumValuesRO = new ReadOnlyDictionary<int, EnumValue>(new SortedList<int, EnumValue>());
    public IDictionary<int, EnumValue> EnumValues
    {
      get { return _enumValuesRO; }
    }

    /// <summary>
    /// Maps text back to its integer for TryParseEnumValue. Lookup is ordinal and case-insensitive.
    /// </summary>
    private readonly Dictionary<string, int> _stringToEnumKey = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

    protected string column;

    /// <summary>
    /// Текст выражения для формирования значения при создании документа
    /// </summary>
    protected String exprForCreation = "";
    /// <summary>
    /// Текст выражения для формирования значения при модификации документа
    /// </summary>
    protected String exprForUpdate = "";

    public string ExprForUpdate
    {
      get { return exprForUpdate; }
    }
    
    protected DataTypes type;
    /// <summary>
    /// Физический тип данных (возможно, отличается от логического)
    /// </summary>
    private DataTypes _physicalType = DataTypes.Unknown ;
    
    /// <summary>
    /// Исходная роль атрибута при создании и редактировании документа
    /// </summary>
    protected AttributeRole AttrRole;

    /// <summary>
    /// Роль атрибута при создании и редактировании документа
    /// </summary>
    public AttributeRole RoleForAttribute
    {
      get { return AttrRole; }
    }

    public string Column
    {
      get { return column; }
    }

    /// <summary>
    /// Выражение, по которому вычисляется атрибут
    /// </summary>
    public string CalculatedExpression
    {
      get { return calculatedExpression; }
    }

    protected string table;
    protected IJoin join;

    /// <summary>
    /// Format string для типов Date и DateTime
    /// </summary>
    protected string formatString = "";
    /// <summary>
    /// формат строки Для SQL
    /// Формат должен быть представлен в виде типа datetime или section, 
    /// например DumpDate:datetime определяет тип даты DD.MM.YYYY HH:MM:SS
    /// поддерживается типы:
    /// datetime,
    /// date,
    /// time
    /// </summary>
    protected String sqlFormatString = "";

    protected bool modelPrimaryKey;
    protected bool databasePrimaryKey;

    /// <summary>
    /// Выражение, по которому вычисляется атрибут.
    /// Если атрибут не вычисляется по выражению, помещается "".
    /// Имя атрибута - это выражение по умолчанию.
    /// </summary>
    protected string calculatedExpression;

    /// <summary>
    /// Индекс вывода атрибута на бланке
    /// </summary>
    protected string visibleIndex = "-1";

    /// <summary>
    /// Длина строки
    /// </summary>
    protected string length = "0";

    /// <summary>
    /// Номер ключа (в порядке, в котором определен)
    /// </summary>
    private int keyNumber;

    private string parentFieldName = "";

    private bool isValid = true;

    IServerEntity IServerAttribute.Owner
    {
      get { return base.Owner; }
    }

    /// <summary>
    /// Таблица к которой привязан атрибут.
    /// </summary>
    public IJoin Join
    {
      get { return join; }
    }


    /// <summary>
    /// Признак того, что данный атрибут входит в первичный ключ
    /// </summary>
    public bool ModelPrimaryKey
    {
      get { return modelPrimaryKey; }
    }

    /// <summary>
    /// Признак того, что атрибут составляет ключ в физической таблице
    /// </summary>
    public bool DatabasePrimaryKey
    {
      get { return databasePrimaryKey; }
    }

    /// <summary>
    /// Признак того, что атрибут вычислимый (виртуальный)
    /// </summary>
    public bool Calculated
    {
      // Both null and "" mean the value is not computed from an expression.
      get { return calculatedExpression != null && calculatedExpression != String.Empty; }
    }

    public string FormatString
    {
      get { return formatString; }
    }

    /// <summary>
    /// формат строки Для SQL
    /// Формат должен быть представлен в виде типа datetime или section, 
    /// например DumpDate:datetime определяет тип даты DD.MM.YYYY HH:MM:SS
    /// поддерживается типы:
    /// datetime,
    /// date,
    /// time
    /// </summary>
    public String SQLFormatString
    {
      get { return sqlFormatString; }
      internal set { this.sqlFormatString = value; }
    }


    public string ExprForCreation
    {
      get { return exprForCreation; }
    }

    /// <summary>
    /// Номер ключа (в порядке, в котором определен)
    /// </summary>
    public int KeyNumber
    {
      get
      {
        return keyNumber;
      }
    }

    /// <summary>
    /// Фактическое наименование ключа(после назначения ключа)
    /// </summary>
    public string ParentFieldName
    {
      get { return parentFieldName; }
    }
    /// <summary>
    /// Попытаться распарсить значение перечислимого типа.
    /// </summary>
    /// <param name="text"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool TryParseEnumValue(string text, out int key)
    {
      key = -1;
      if ( text == null )
      {
        return false;
      }
      // On a miss, Dictionary.TryGetValue sets key to 0. Key is -1 only for null text, so callers
      // must rely on the returned bool.
      return _stringToEnumKey.TryGetValue(text, out key);
    }

    /// <summary>
    /// Указывает является ли атрибут свойством AutoIncrement в ADO.NET
    /// </summary>
    public bool IsAutoIncrement
    {
      get;
      internal set;
    }

    /// <summary>
    /// Физический тип данных (возможно, отличается от логического)
    /// </summary>
    public virtual DataTypes PhysicalType
    {
      // Falls back to the logical Type while no physical type was given. RawPhysicalType returns
      // the unresolved value.
      get { return _physicalType == DataTypes.Unknown ? Type : _physicalType; }
    }

    /// <summary>
    /// isValid is reset on every call. If the owner has no join for the table, the error is
    /// registered and neither visible index nor length is inherited.
    /// </summary>
    protected override bool _UpdateData(IServerRepository repository)
    {

      log.Debug("Метод UpdateData, вход");

      isValid = true;

      base._UpdateData(repository);

      this.join = Owner.GetJoin(table);
      if ( join == null )
      {
        RepositoryClass.RegisterValidationError(this, log, "Не удалось найти таблицу [{0}] для атрибута [{1}] сущности [{2}]",
                     table, Name, Owner.Name);
        return false;
      }
      // поиск индекса вывода на бланке (visibleIndex):
      FindVisibleIndexes(Owner.Name);
      // Length is inherited after the visible index. Parents that GetEntity does not return are
      // skipped in both walks.
      UpdateLength(Owner.Name);
      log.Debug("Метод UpdateData, выход");

      return true;
    }
    /// <summary>
    /// Runs whether or not this attribute already has a length. Every parent listed for the named
    /// entity is visited. A nonzero length is copied, and a zero one continues the search in that
    /// parent's own parents. When several parents give a length, the last one visited wins.
    /// </summary>
    public void UpdateLength(string name)
    {
      //Устанавливает length атрибута,
      //если length атрибута пуст, ищет по иерархии сущностей
      //пока не найдет запись
      IEntity e = Owner.Repository.GetEntity(name);
      if ( e.ParentNames != null && e.ParentNames.Count > 0 )
      {
        IEntity parentEntity;
        IAttribute attr;
        int currentLen;
        foreach ( string ss in e.ParentNames )
        {
          parentEntity = Owner.Repository.GetEntity(ss);
          if ( parentEntity != null )
          {
            attr = parentEntity.GetAttribute(Name);
            if ( attr != null )
            {
              currentLen = attr.Length;
              if ( currentLen != 0 )
              {
                SetLength(currentLen);
              }
              else
              {
                UpdateLength(ss);
              }
            }
          }
        }
      }
    }
    public void SetLength(int value)
    {
      length = value.ToString();
    }
    /// <summary>
    /// Only acts while this attribute's own visibleIndex is null or empty. The recursive call
    /// passes an ancestor's name but tests this same field, so deeper searches stop once an index
    /// has been copied. Later parents in the loop may still overwrite it. A parent index of -1
    /// counts as unset.
    /// </summary>
    public void FindVisibleIndexes(string name)
    {
      IEntity e = Owner.Repository.GetEntity(name);
      if ( String.IsNullOrEmpty(visibleIndex) && e.ParentNames != null && e.ParentNames.Count > 0 )
      {
        IEntity parentEntity;
        IAttribute attr;
        int visibleParentIndex;
        foreach ( string ss in e.ParentNames )
        {
          parentEntity = Owner.Repository.GetEntity(ss);
          if ( parentEntity != null )
          {
            attr = parentEntity.GetAttribute(Name);
            if ( attr != null )
            {
              visibleParentIndex = attr.VisibleIndex;
              if ( visibleParentIndex != -1 )
              {
                visibleIndex = visibleParentIndex.ToString();
              }
              else
              {
                FindVisibleIndexes(ss);
              }
            }
          }
        }


      }
    }

    internal void SetDefaultWidth(int value)
    {
      size = value;
    }
    /// <summary>
    /// Физический тип данных. Берется из установки в системной таблице
    /// </summary>
    public DataTypes RawPhysicalType
    {
      get { return _physicalType; }
    }

    public DataTypes Type
    {
      get { return type; }
      internal set { this.type = value; }
    }
    public string Table
    {
      get { return table; }
    }

    public bool IsValid
    {
      get
      {
        return isValid;
      }
      set
      {
        isValid = value;
      }
    }

    /// <summary>
    /// This base version always reports that nothing was repaired.
    /// </summary>
    public virtual bool Repair()
    {
      return false;
    }

    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }
}
