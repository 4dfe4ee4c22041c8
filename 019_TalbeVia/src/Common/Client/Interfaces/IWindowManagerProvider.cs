/*
 * Supplies an IWindowManager through its single getter method.
 */
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.Common.Client.Interfaces
{
    public interface IWindowManagerProvider
    {
        IWindowManager GetWindowManager();
    }
}
