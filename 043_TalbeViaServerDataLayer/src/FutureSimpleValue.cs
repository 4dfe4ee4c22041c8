using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using log4net;

namespace TalbeVia.Server.DataLayer
{
  /// <summary> Класс отложенного значения, обеспечивающий некоторую безопасность исключающую повторный вызов
  /// конструктора класса, за счет флага <see cref="HasValue"/> </summary>
  /// <typeparam name="T"> Тип запрашиваемого значения </typeparam>
  public class FutureSimpleValue<T> : IFutureValue<T>
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Tracked apart from _value, because default(T) such as null or 0 can be a valid value that
    /// was set.
    /// </summary>
    private bool _valueSet;
    private T _value;

    /// <summary> Создать объект для отложенного получения значения </summary>
    public FutureSimpleValue()
    {
    }

    /// <summary> Создать объект отложенного значения, для которого значение указывается сразу при создании </summary>
    /// <param name="value"> Сразу заранее известное значение </param>
    public FutureSimpleValue(T value)
    {
      Set(value);
    }

    /// <summary> Получить значение </summary>
    /// <exception cref="OperationDeniedException">Значение еще не установлено</exception>
    public T Get()
    {
      // Reading before Set always throws, even when T has a usable default.
      if (!_valueSet)
      {
        throw new OperationDeniedException("Отложенное значение не установлено",
          FutureSimpleValue<T>.log);
      }

      return _value;
    }

    public object GetValue()
    {
      return Get();
    }

    /// <summary> Признак того, что значение установлено и его можно получить
    /// без риска исключения <see cref="OperationDeniedException"/> </summary>
    public bool HasValue
    {
      get { return _valueSet; }
    }

    /// <summary> Установить значение </summary>
    public void Set(T value)
    {
      // Set may be called again; the latest value replaces the earlier one.
      _value = value;
      _valueSet = true;
    }
  }
}
