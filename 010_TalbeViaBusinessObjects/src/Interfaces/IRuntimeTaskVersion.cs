/*
 * Task version business object holding a settable IRuntimeTask reference.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IRuntimeTaskVersion : IRegularBusinessObject
    {
        IRuntimeTask Task { get; set; }
    }
}
