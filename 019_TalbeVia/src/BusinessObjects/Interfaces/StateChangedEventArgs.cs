using System;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Представляет аргумент события объекта, что объект был модифицирован
    /// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    [Serializable]
    public class StateChangedEventArgs : IdentifiableEventArgs
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="source">Источник события</param>
        /// <param name="oldState">Состояние</param>
        /// <param name="newState">Состояние</param>
        public StateChangedEventArgs(IMultiKeyObject source, ObjectState oldState, ObjectState newState)
            : base(source)
        {
            // No check is made that the two states differ; an event with equal states is allowed.
            OldState = oldState;
            NewState = newState;
        }

        /// <summary>
        /// Состояние объекта до изменения
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
        public ObjectState OldState { get; private set; }

        /// <summary>
        /// Состояние объекта после изменения
        /// </summary>
        /// <remarks>
        /// Документировано
        /// </remarks>
        public ObjectState NewState { get; private set; }
    }
}
