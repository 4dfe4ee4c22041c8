using System;
using System.Collections.Generic;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
  /// <summary>
  /// Default realization of <see cref="IOperationResult"/>
  /// </summary>
  [Serializable]
  public sealed class OperationResult : IOperationResult
  {

    /// <summary>
    /// ID is kept non-null: the setter maps null to an empty string, so readers never need a null
    /// check.
    /// </summary>
    private string _id = String.Empty;
    /// <summary>
    /// Holds at most one value per exact type; lookup uses typeof(T), so a value stored as a
    /// derived type is not found when asking for its base type.
    /// </summary>
    private readonly Dictionary<Type, object> _data = new Dictionary<Type, object>();

    /// <summary>
    /// Client's side localization key
    /// </summary>
    public string ID
    {
      get { return _id; }
      set { _id = value ?? String.Empty; }
    }

    /// <summary>
    /// Server's side message
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Info type <see cref="MessageType"/>
    /// </summary>
    public MessageType InfoType
    {
      get;
      set;
    }

    /// <summary>
    /// Message buttons
    /// </summary>
    public MessageButtonsType ButtonsType { get; set; }
    
    /// <summary>
    /// Additional text for message box (like lock data)
    /// </summary>
    public object[] AdditionalText { get; set; }

    /// <summary>
    /// Message box default button
    /// </summary>
    public MessageBoxDefaultButton DefaultButton { get; set; }

    /// <summary>
    /// Метод, позволяющий получить данные, определенного клиентом типа.
    /// </summary>
    /// <typeparam name="T">Тип запрашиваемых данных</typeparam>
    /// <returns>Данные запрошенного типа, значение по умолчанию - если данные, оперделенного типа отсутствуют</returns>
    public T GetResult<T>()
    {
      object obj;

      // A missing entry and a stored null both give default(T), so callers cannot tell them apart.
      if (_data.TryGetValue(typeof(T), out obj))
      {
        if (obj == null)
          return default(T);
        else
          return (T)obj;
      }
      else
        return default(T);
    }

    /// <summary>
    /// Метод, добавляющий данные к общей структуре OperationResult. 
    /// <remarks>
    /// Если данные данного типа уже содержатся в OperationResult, тогда будет вызвано исключение
    /// </remarks>
    /// </summary>
    /// <typeparam name="T">Тип данных</typeparam>
    /// <param name="data">Данные для сохранения</param>
    public void SetResult<T>(T data)
    {
      // Dictionary.Add throws ArgumentException if a value of the same T is already stored; there
      // is no overwrite.
      _data.Add(typeof(T), data);
    }

    /// <summary>
    /// Информация о выбоье пользователя
    /// </summary>
    public enum UserChoise
    {
      Yes = 0,
      No = 1,
      Cancel = 2,
      Ignore = 3,
    }

    /// <summary>
    /// Message box default button
    /// </summary>
    public enum MessageBoxDefaultButton
    {
      Button1 = 0,
      /// <summary>
      /// The values 0, 256 and 512 match those of the Windows Forms MessageBoxDefaultButton enum,
      /// so a cast between the two keeps the meaning.
      /// </summary>
      Button2 = 256,
      Button3 = 512, 
    }

    /// <summary>
    /// Типы кнопок в MessageBox's
    /// </summary>
    public enum MessageButtonsType
    {
      YesNo = 0,
      YesNoCancel = 1,
      OKCancel = 2,
      OK = 3,
      Default = 4,
    }

    #region .ctor's

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="id">Client's side message localization id</param>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    /// <param name="message">Server message</param>
    /// <param name="buttonType">Кнопки свойства <see cref="OperationResult.MessageButtonsType"/></param>
    /// <param name="additionalText">Дополнительный текст сообщения</param>
    public OperationResult(string id, MessageType type, string message, MessageButtonsType buttonType, params object[] additionalText)
    {
      // Goes through the ID setter, so a null id becomes an empty string.
      ID = id;
      Message = message;
      InfoType = type;
      ButtonsType = buttonType;

      // With the params form and no extra arguments this is an empty array; an explicit null
      // passed through the chained constructors stores null.
      AdditionalText = additionalText;
    }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="id">Client's side message localization id.</param>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    /// <param name="message">Server message</param>
    /// <param name="buttonType">Кнопки свойства <see cref="OperationResult.MessageButtonsType"/></param>
    /// <param name="defaultButton">Кнопка по умолчанию</param>
    public OperationResult(string id, MessageType type, string message, MessageButtonsType buttonType, MessageBoxDefaultButton defaultButton)
    {
      ID = id;
      Message = message;
      InfoType = type;
      ButtonsType = buttonType;

      // AdditionalText is left null by this constructor.
      DefaultButton = defaultButton;
    }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="id">Client's side message localization id.</param>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    /// <param name="message">Server message</param>
    public OperationResult(string id, MessageType type, string message)
      : this(id, type, message, MessageButtonsType.Default, null)
    { }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="id">Client's side message localization id.</param>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    public OperationResult(string id, MessageType type)
      : this(id, type, "")
    { }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    /// <param name="message">Server message</param>
    /// <param name="buttonType">Кнопки свойства <see cref="OperationResult.MessageButtonsType"/></param>
    /// <param name="additionalText">Дополнительный текст сообщения</param>
    public OperationResult(MessageType type, string message, MessageButtonsType buttonType, params object[] additionalText)
      : this(String.Empty, type, message, buttonType, additionalText)
    { }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    /// <param name="message">Server message</param>
    /// <param name="buttonType">Кнопки свойства <see cref="OperationResult.MessageButtonsType"/></param>
    /// <param name="defaultButton">Кнопка по умолчанию</param>
    public OperationResult(MessageType type, string message, MessageButtonsType buttonType, MessageBoxDefaultButton defaultButton)
      : this(String.Empty, type, message, buttonType, defaultButton)
    { }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    /// <param name="message">Server message</param>
    /// <param name="button">Кнопки свойства <see cref="OperationResult.MessageButtonsType"/></param>
    public OperationResult(MessageType type, string message, MessageButtonsType button)
      : this(type, message, button, null)
    { }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    /// <param name="message">Server message</param>
    public OperationResult(MessageType type, string message)
      : this(type, message, MessageButtonsType.Default)
    { }

    /// <summary>
    /// Результат без сообщения пользователю
    /// </summary>
    public OperationResult()
      : this(MessageType.None, null)
    { }

    /// <summary>
    /// Базовый конструктор
    /// </summary>
    /// <param name="type">Информация о типе информационного сообщения, котрое будет отображено на стороне клиента<see cref="MessageType"/></param>
    public OperationResult(MessageType type)
      : this(type, "")
    { }

    #endregion
  }
}
