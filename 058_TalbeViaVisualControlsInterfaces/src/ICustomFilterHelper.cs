/*
 * Builds a state filter string from an object list.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.VisualControls.Interfaces
{
    public interface ICustomFilterHelper
    {
        string CreateStateFilter(IObjectList list);
    }
}
