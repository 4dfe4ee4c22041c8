using System.Data;
using System.Collections.Generic;

namespace TalbeVia.CommonTypes.Extenders
{
  /// <summary>
  /// Класс расширения описаний DB объектов через Extension methods
  /// </summary>
  public static class DbExtension
  {
    /// <summary>
    /// Создание DB параметра в DB командной строки
    /// </summary>
    /// <param name="cmd">Строка команды</param>
    /// <param name="name">Имя параметра</param>
    /// <param name="value">Значение параметра</param>
    /// <returns>Созданный параметр</returns>
    public static IDbDataParameter CreateParameter(this IDbCommand cmd, string name, object value)
    {
      return CreateParameter(cmd, name, value, ParameterDirection.Input);
    }

    /// <summary>
    /// Создание DB параметра в DB командной строки
    /// </summary>
    /// <param name="cmd">Строка команды</param>
    /// <param name="name">Имя параметра</param>
    /// <param name="value">Значение параметра</param>
    /// <param name="direction">Направление передачи параметра</param>
    /// <returns>Созданный параметр</returns>
    public static IDbDataParameter CreateParameter(this IDbCommand cmd, string name, object value, ParameterDirection direction)
    {
      var param = cmd.CreateParameter();
      param.Direction = direction;
      param.ParameterName = name;
      // Null becomes DBNull, since providers treat a null Value as not supplied rather than as SQL
      // NULL.
      param.Value = value ?? System.DBNull.Value;
      return param;
    }

    /// <summary>
    /// Создание и добавление  DB параметра в DB командной строки
    /// </summary>
    /// <param name="cmd">Строка команды</param>
    /// <param name="name">Имя параметра</param>
    /// <param name="value">Значение параметра</param>
    /// <returns>Созданный параметр</returns>
    public static IDbDataParameter AddParameter(this IDbCommand cmd, string name, object value)
    {
      return AddParameter(cmd, name, value, ParameterDirection.Input);
    }
    /// <summary>
    /// Создание и добавление  DB параметра в DB командной строки
    /// </summary>
    /// <param name="cmd">Строка команды</param>
    /// <param name="name">Имя параметра</param>
    /// <param name="value">Значение параметра</param>
    /// <param name="direction">Направление передачи параметра</param>
    /// <returns>Созданный параметр</returns>
    public static IDbDataParameter AddParameter(this IDbCommand cmd, string name, object value, ParameterDirection direction)
    {
      IDbDataParameter param = CreateParameter(cmd, name, value, direction);
      // The parameter is created by this command and added to it; creating alone leaves it
      // unattached.
      cmd.Parameters.Add(param);
      return param;
    }

    /// <summary>
    /// Обновление параметров
    /// (Добавляет новые, существующие обновляет)
    /// </summary>
    public static void AddOrUpdateParameters(this IDbCommand cmd, IEnumerable<IDbDataParameter> parameters)
    {
      foreach (var item in parameters)
      {
        // Matching is by parameter name as the provider's collection compares it; an existing
        // entry keeps its own type and size, only value and direction are replaced.
        if (cmd.Parameters.Contains(item.ParameterName))
        {
          // Assumes the provider collection holds IDbDataParameter items; otherwise the cast gives
          // null and the next line throws.
          var par = cmd.Parameters[item.ParameterName] as IDbDataParameter;
          // Unlike creation, a null value is copied as is and not turned into DBNull.
          par.Value = item.Value;
          par.Direction = item.Direction;
        }
        else
        {
          // A fresh parameter is built rather than adding the given one, because a parameter
          // object may belong to another command's collection.
          cmd.Parameters.Add(CreateParameter(cmd, item.ParameterName, item.Value, item.Direction));
        }
      }
    }

    /// <summary>
    /// Throws if the field name is not in the result. DBNull gives default(T), so for int a NULL
    /// and a stored 0 both read as 0. The cast is an unboxing cast: a stored int read as long
    /// throws InvalidCastException.
    /// </summary>
    public static T GetValue<T>(this IDataReader reader, string fieldName)
    {
      var val = reader.GetValue(reader.GetOrdinal(fieldName));
      return val != System.DBNull.Value ? (T)val : default(T);
    }
  }
}
