using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Events
{
    /// <summary>
    /// Класс событий, расширяющий класс проивзольных событий, который содержит в себе информацию об изменении типа объекта с Новый на Ссылочный. 
    /// <remarks>
    /// В процессе обработки информации, используемый объект может стать удаленным - тогда данный объект будет содержать в себе информация об идентификаторах и типах объектов для исходного и полученного объекта идентификаторов
    /// </remarks>
    /// </summary>
    public class SaveNewObjectEventArgs : EventArgs
    {

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="oldID">Старый (Новый) идентификатор объекта.</param>
        /// <param name="newID">Новый (Ссылочный) идентификатор объекта</param>
        /// <param name="objectType">Тип объекта</param>
        public SaveNewObjectEventArgs(CompoundKey oldID, CompoundKey newID, string objectType)
        {
            // The object type does not change, only its key; subscribers use OldID to find entries
            // keyed under the pre-save key and rekey them to NewID.
            OldID = oldID;
            NewID = newID;
            ObjectType = objectType;
        }

        /// <summary>
        /// Старый (Новый) идентификатор объекта.
        /// </summary>
        public CompoundKey OldID { get; private set; }

        /// <summary>
        /// Новый (Ссылочный) идентификатор объекта
        /// </summary>
        public CompoundKey NewID { get; private set; }

        /// <summary>
        /// Тип объекта
        /// </summary>
        public string ObjectType { get; private set; }
    }
}
