using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
    /// <summary>
    /// Объект, выбранный из справочника (элемент VocabularyResult.SelectedObjects)
    /// </summary>
    [DataContract]
    public class VocabularyObject
    {
    }
}
