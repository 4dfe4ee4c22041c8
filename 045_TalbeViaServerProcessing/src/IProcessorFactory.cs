#region

using System.Xml;
using TalbeVia.Server.Repository.Interfaces;

#endregion

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Фабрика процессоров. Создает процессоры для объекта. Участвует в механизме наследования.
    /// </summary>
    public interface IProcessorFactory
    {
        /// <summary>
        /// Тип действия, который умеет выполнять создаваемый процессор.
        /// </summary>
        string ActionType { get; }

        /// <summary>
        /// Определяет - создаст ли данная фабрика процессор для данной сущности.
        /// </summary>
        /// <param name="entity">Сущность - значение тега ENTITY</param>
        /// <returns>Создает ли данная фабрика процессор для данной сущности.</returns>
        bool AcceptObject(IServerEntity entity);

        /// <summary>
        /// Возвращает обработчик запросов.
        /// </summary>
        /// <param name="entity">Mетод создаёт процессор для заданного объекта.</param>
        /// <param name="parentProcessor">Процессор, создающий текущий процессор.</param>
        /// <returns>обработчик запросов</returns>
        IProcessor CreateProcessor(IServerEntity entity, IProcessor parentProcessor);

        /// <summary>
        /// Загружает конфигурацию.
        /// </summary>
        /// <param name="xmlConfiguration">Xml с конфигурацией.</param>
        void LoadConfiguration(XmlNode xmlConfiguration);
    }
}
