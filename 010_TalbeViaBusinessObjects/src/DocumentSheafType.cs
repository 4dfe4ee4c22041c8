using System.Data;


using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Тип связи документов (справочник DOCUMENTSHEAFTYPES)
    /// </summary>
    [EntityName("DOCUMENTSHEAFTYPE")]
    public sealed class DocumentSheafType : StorableObject
    {

        /// <summary>
        /// Конструктор, принимающий строку данных
        /// </summary>
        /// <param name="objectData">Строка данных</param>
        public DocumentSheafType(DataRow objectData)
            : base(objectData)
        {
        }

        /// <summary>
        /// Конструктор, принимающий идентификатор
        /// </summary>
        /// <param name="objectID">Идентификатор</param>
        public DocumentSheafType(long objectID)
            : base(objectID)
        {
        }

        /// <summary>
        /// Контейнером типа служит справочник, только для собственной сущности типа.
        /// </summary>
        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            if (entityName != ObjectType)
                return null;
            return VocabulariesLists.Instance[childName] as IModifiableRuntimeObjectList;
        }
    }
}
