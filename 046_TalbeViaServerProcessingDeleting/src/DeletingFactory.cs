/*
 * Decides which entities can be handled for deletion and creates their processors: an entity is
 * accepted when it is not null and not abstract. CreateProcessor defers to the base factory when
 * the base class accepts the entity, and otherwise builds a DeletingProcessor from the parent
 * processor.
 */
using log4net;
using TalbeVia.Server.Repository;

using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.Deleting
{
    public class DeletingFactory : ProcessorFactory
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public DeletingFactory()
        {
        }

        /// <summary>
        /// Проверяем обработчик на обслуживание данного типа объекта
        /// </summary>
        /// <param name="entity">Спецификация объекта</param>
        /// <returns>Признак того, что объект обслуживается</returns>
        public override bool AcceptObject(IServerEntity entity)
        {
            log.Debug("Метод AcceptObject, вход");
            // A null entity is logged as an error and rejected instead of throwing.
            if (entity == null)
            {
                log.Error("Метод AcceptObject: входной параметр 'entity' не определен.");
                log.Debug("Метод AcceptObject, выход");
                return false;
            }
            log.DebugFormat("Метод AcceptObject: тип объекта [{0}]", entity.Name);
            // Abstract entities are rejected, matching the abstract-entity check DeleteRequest
            // makes before executing.
            if (entity.Abstract)
            {
                log.ErrorFormat("Метод AcceptObject: запрошен абстрактный тип объекта [{0}]", entity.Name);
                log.Debug("Метод AcceptObject, выход");
                return false;
            }
            log.Debug("Метод AcceptObject, выход");
            return true;
        }

        /// <summary>
        /// Создание процессора
        /// </summary>
        /// <param name="entity">Спецификация объекта</param>
        /// <param name="parentProcessor">Процессор родительского действия</param>
        /// <returns></returns>
        public override IProcessor CreateProcessor(IServerEntity entity, IProcessor parentProcessor)
        {
            log.Debug("Метод CreateProcessor, вход");
            IProcessor prc;
            // Calls the base class's AcceptObject, not the override above, so this choice follows
            // the base rules.
            if (base.AcceptObject(entity))
            {
                prc = base.CreateProcessor(entity, parentProcessor);
            }
            else
            {
                // The DeletingProcessor receives only the parent processor, not the entity.
                prc = new DeletingProcessor(parentProcessor);
            }
            log.Debug("Метод CreateProcessor, выход");
            return prc;
        }
    }
}
