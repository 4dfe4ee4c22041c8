/*
 * Supplies the processor for lock requests. AcceptObject admits only non-null entities whose
 * IsLockable flag is set. CreateProcessor repeats that check, then returns a LockingProcessor that
 * it builds once and reuses.
 */
namespace TalbeVia.Server.Processing.Locking
{
    using System.Reflection;

    using log4net;
    using TalbeVia.Server.Repository.Interfaces;

    // Фабрика обработчиков заданий.
    public class LockingFactory : ProcessorFactory
    {
        /// <summary>
        /// Holds the single LockingProcessor shared by every later accepted entity. It stays null
        /// until the first CreateProcessor call that passes AcceptObject.
        /// </summary>
        private LockingProcessor processor;

        #region Конструктор.

        // Конструктор.
        public LockingFactory()
            : base()
        {
        }
        #endregion

        #region Private

        // Метод, определяющий, будет ли класс обрабатывать канкретный объект.
        public override bool AcceptObject(IServerEntity entity)
        {
            log.Debug("Метод AcceptObject, вход");

            // A null entity is logged as an error and rejected rather than causing an exception.
            if (entity == null)
            {
                log.Error("Метод AcceptObject: входной параметр 'entity' не определен.");
                log.Debug("Метод AcceptObject, выход");
                return false;
            }

            log.DebugFormat("Метод AcceptObject: тип объекта [{0}]", entity.Name);

            log.Debug("Метод AcceptObject, выход");

            return entity.IsLockable;
        }

        /// <summary>
        ///  Метод, создающий обработчик для канкретного объекта.
        /// </summary>
        /// <param name="entity">Entity </param>
        /// <param name="parentProcessor">Родительский обработчик.</param>
        /// <returns></returns>
        public override IProcessor CreateProcessor(IServerEntity entity, IProcessor parentProcessor)
        {
            log.Debug("Метод CreateProcessor, вход");

            // Entities that fail AcceptObject, whether null or not lockable, get a null processor
            // instead of an exception.
            if (!AcceptObject(entity))
            {
                return null;
            }

            // Later calls return the cached instance, so the parentProcessor given on those calls
            // is not used.
            if (processor == null)
            {
                processor = new LockingProcessor(parentProcessor);
            }

            log.Debug("Метод CreateProcessor, выход");

            return processor;
        }
        #endregion

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
