using System.Linq;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Core;

namespace Talbevia.Client.CommonTypes
{
    /// <summary>
    /// Предоставляет методы валидации DragEventArgs.Data
    /// </summary>
    public static class DragAndDropHelper
    {
        /// <summary>
        /// Возвращает данные объектов если они одного типа, если все данные
        /// не одного типа то возвращает null
        /// </summary>
        /// <param name="data">Принятые данные</param>
        /// <returns>Данные объектов или null</returns>
        public static IBusinessObject[] InvalidateData(this object data)
        {
            // Anything that is not an IBusinessObject array, including null, is rejected.
            IBusinessObject[] obj = data as IBusinessObject[];
            if (obj == null)
            {
                return null;
            }
            // An empty array counts as invalid, and checking it here keeps obj[0] below from
            // failing.
            if (obj.Length == 0)
            {
                return null;
            }
            var type = obj[0].GetType();
            // Requires the exact same runtime type, so a subclass mixed with its base type is
            // rejected.
            if (obj.All(o => o.GetType() == type))
            {
                return obj;
            }
            return null;
        }
    }
}
