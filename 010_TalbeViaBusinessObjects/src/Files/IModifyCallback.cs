/*
 * Single change notification callback with no arguments and no result.
 */
namespace TalbeVia.BusinessObjects.Files
{
    public interface IModifyCallback
    {
        void OnChange();
    }
}
