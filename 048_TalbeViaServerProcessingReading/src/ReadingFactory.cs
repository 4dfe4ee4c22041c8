using System.Reflection;
using log4net;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.Reading
{
  /// <summary>
  /// Фабрика для создания обработчиков запросов на чтение
  /// </summary>
  public class ReadingFactory : ProcessorFactory
  {
    // Cтатическое поле для работы с журналом
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Конструктор по умолчанию
    /// </summary>
    public ReadingFactory()
    {
      log.Debug("Конструктор, вход");

      log.Debug("Конструктор, выход");
    }

    /// <summary>
    /// Возвращает новый экземпляр класса, реализующего обработку запроса
    /// </summary>
    /// <param name="entity">Тип объекта</param>
    /// <param name="parentProcessor">родительский процессор</param>
    /// <returns>новый экземпляр класса, реализующего обработку запроса</returns>
    public override IProcessor CreateProcessor(IServerEntity entity, IProcessor parentProcessor)
    {
      log.Debug("Метод CreateProcessor, вход");

      IProcessor processor;
      // Entities the base factory accepts get its processor; every other entity gets a
      // ReadingProcessor, whether or not AcceptObject would accept it.
      if (base.AcceptObject(entity))
        processor = base.CreateProcessor(entity, parentProcessor);
      else
        processor = new ReadingProcessor(parentProcessor);

      log.Debug("Метод CreateProcessor, выход");
      return processor;
    }
    /// <summary>
    /// Поддерживает ли данная фабрика тип объектов, переданных в параметре 
    /// </summary>
    /// <param name="entity">Тип объекта</param>
    /// <returns>Да/Нет</returns>
    public override bool AcceptObject(IServerEntity entity)
    {
      log.Debug("Метод AcceptObject, вход");

      // Base acceptance wins even for a null or abstract entity.
      if (base.AcceptObject(entity))
        return true;
      // Entity is dereferenced below, so null is refused here, after the base check.
      if (entity == null)
      {
        log.Error("Метод AcceptObject: входной параметр 'entity' не определен.");
        log.Debug("Метод AcceptObject, выход");
        return false;
      }
      log.Debug("Метод AcceptObject: тип объекта '" + entity.Name + "'");
      // Abstract types are refused; any other non-null entity is accepted.
      if (entity.Abstract)
      {
        log.Error("Метод AcceptObject: запрошен абстрактный тип объекта '" + entity.Name + "'");
        log.Debug("Метод AcceptObject, выход");
        return false;
      }
      log.Debug("Метод AcceptObject, выход");
      return true;
    }
  }
}
