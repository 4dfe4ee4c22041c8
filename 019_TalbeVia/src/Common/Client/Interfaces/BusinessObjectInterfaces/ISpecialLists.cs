/*
 * Container of fixed system lists: deleted documents, edited files, active workflows, and task
 * projects, the only one here that is typed and modifiable.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Security;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
    public interface ISpecialLists : IObjectListContainer
    {
        IObjectList DeletedDocuments { get; }
        IObjectList CurrentlyEditedFiles { get; }
        IModifiableList<ITask> TaskProjects { get; }
        IObjectList ActiveWorkflows { get; }
    }
}
