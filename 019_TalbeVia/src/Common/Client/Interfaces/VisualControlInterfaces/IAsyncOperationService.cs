/*
 * Starts asynchronous server method calls and list loads, returning handles whose Complete event
 * delivers CallMethodEventArgs or ListOperationEventArgs; list operations take a container, a list
 * name, options and extra member names.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface IAsyncOperationService
    {
        IAsyncOperationResult<CallMethodEventArgs> CallMethod(string entityName, string methodName, IDictionary<string, object> arguments, AsyncOperationOptions options);
        IAsyncOperationResult<ListOperationEventArgs> LoadList(IObjectListContainer container, string listName, AsyncOperationOptions options, params string[] extraMembers);
        IAsyncOperationResult<ListOperationEventArgs> EnsureListMode(IObjectListContainer container, string listName, AsyncOperationOptions options, params string[] extraMembers);
    }
}
