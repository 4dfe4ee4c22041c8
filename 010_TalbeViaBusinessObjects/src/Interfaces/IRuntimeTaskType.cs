/*
 * Task type business object exposing a read-only Name and GetNameMaxLength.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IRuntimeTaskType : IRegularBusinessObject
    {
        string Name { get; }

        int GetNameMaxLength();
    }
}
