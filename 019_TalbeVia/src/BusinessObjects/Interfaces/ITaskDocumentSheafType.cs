/*
 * Sheaf type with Code and Name, each paired with a method returning its maximum length.
 */
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface ITaskDocumentSheafType : IRegularBusinessObject
    {
        int GetCodeMaxLength();
        string Code { get; set; }
        int GetNameMaxLength();
        string Name { get; set; }
    }
}
