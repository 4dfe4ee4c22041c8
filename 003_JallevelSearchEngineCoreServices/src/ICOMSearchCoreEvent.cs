/*
 * Dispatch source interface; COM clients implement DataReceive to hear each data-received
 * notification.
 */
using System.EnterpriseServices;
using System.Runtime.InteropServices;

namespace Jallevel.SearchEngine.Core.Services
{
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface ICOMSearchCoreEvent
    {
        void DataReceive();
    }
}
