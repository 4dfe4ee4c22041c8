/*
 * Link-type vocabulary entry whose "ID" attribute InstructionSheaf.Create writes into new links;
 * it supplies its container list from the global vocabularies.
 */
using System.Data;
using System.Reflection;

using log4net;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Вид связи документов
    /// </summary>
    [EntityName(ConstEntityNames.InstructionSheafType)]
    public sealed class InstructionSheafType : StorableObject
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Конструктор, принимающий строку данных
        /// </summary>
        /// <param name="objectData">Строка данных</param>
        public InstructionSheafType(DataRow objectData)
            : base(objectData)
        {
            log.Debug("Конструктор, принимающий строку данных");
        }

        /// <summary>
        /// Конструктор, принимающий идентификатор
        /// </summary>
        /// <param name="objectID">Идентификатор</param>
        public InstructionSheafType(long objectID)
            : base(objectID)
        {
            log.Debug("Конструктор, принимающий идентификатор");
        }

        /// <summary>
        /// Serves only requests for this object's own entity type. The vocabulary list named
        /// childName is returned through an as-cast, so a list of another type yields null rather
        /// than an exception.
        /// </summary>
        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            if (entityName != ObjectType)
                return null;

            return VocabulariesLists.Instance[childName] as IModifiableRuntimeObjectList;
        }
    }
}
