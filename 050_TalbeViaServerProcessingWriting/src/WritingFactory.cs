using System.Reflection;
using log4net;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.Writing
{
    /// <summary>
    /// Chooses the processor for an entity: the base factory's processor, one from an ancestor, or
    /// a default WritingProcessor.
    /// </summary>
    public class WritingFactory : ProcessorFactory
    {
        private static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public WritingFactory()
        {
            log.Debug("Конструктор, вход");
            log.Debug("Конструктор, выход");
        }


        /// <summary>
        /// Учитывает только сущность. т.е. для этой сущности мы уже можем породить процессор определенного класса.
        /// Поэтому эту функцию НЕ надо переопределять в наследниках
        /// Метод призван вернуть уже созданый процессор для этой таблицы
        /// т.е. если процессоры поддерживают собственный пул - то этот метод должен возвращать true
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public override bool AcceptObject(IServerEntity entity)
        {
            log.Debug("Метод AcceptObject, вход");
            if (base.AcceptObject(entity))
                return true;
            if (entity == null)
            {
                log.Error("Метод AcceptObject: входной параметр 'entity' не определен.");
                log.Debug("Метод AcceptObject, выход");
                return false;
            }
            // проверка на абстрактность
            log.Debug("Метод AcceptObject: тип объекта '" + entity.Name + "'");
            if (entity.Abstract)
            {
                log.Error("Метод AcceptObject: запрошен абстрактный тип объекта '" + entity.Name + "'");
                log.Debug("Метод AcceptObject, выход");
                return false;
            }
            log.Debug("Метод AcceptObject, выход");
            return true;
        }

        /// <summary>
        /// На вход сущность - на выход процессор (базовый или конкретный - зависит от реализации).
        /// Можно наследовать, если требуеся породить процессор других типов
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="parentProcessor"></param>
        /// <returns></returns>
        public override IProcessor CreateProcessor(IServerEntity entity, IProcessor parentProcessor)
        {
            log.Debug("Метод CreateProcessor, вход");
            if (entity == null)
            {
                log.Error("Метод CreateProcessor: входной параметр 'entity' не определен.");
                log.Debug("Метод CreateProcessor, выход");
                return null;
            }
            IProcessor processor;
            if (base.AcceptObject(entity))
                processor = base.CreateProcessor(entity, parentProcessor);
            else
            {
                if (entity.Parents != null)
                {
                    // Each direct parent is climbed only through Parents[0], until an ancestor with
                    // null Parents, which is tested too. For
                    // example, with E→P1→G and G.Parents null, P1 and then G are tested, and then
                    // P2 is tried.
                    foreach (IServerEntity parent in entity.Parents) // порождаем от первого потока
                    {
                        IServerEntity current = parent;
                        while (current != null) 
                        {
                            if (base.AcceptObject(current))
                            {
                                processor = base.CreateProcessor(current, parentProcessor);
                                return processor;
                            }
                            current = current.Parents != null ? current.Parents[0] : null; // спускаемся только по первому потоку 
                        } 
                    }
                }
                // Reached when no ancestor is accepted by the base factory.
                processor = new WritingProcessor(parentProcessor);  // порождаем процессор по умолчанию - есть в некоторых случаях
            }
            log.Debug("Метод CreateProcessor, выход");
            return processor;
        }
    }
}
