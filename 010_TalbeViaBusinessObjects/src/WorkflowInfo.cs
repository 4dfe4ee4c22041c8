using System;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.Workflow;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Процесс (workflow), по которому выполняется задача: берется из ссылки WORKFLOW и атрибута WorkInstanceID задачи.
    /// </summary>
    public class WorkflowInfo : IWorkflowInfo
    {
        private readonly TaskInfo _task;

        public WorkflowInfo(TaskInfo task)
        {
            _task = task;
        }

        public IRegularBusinessObject Workflow
        {
            get { return _task.GetReference("WORKFLOW") as IRegularBusinessObject; }
        }

        public Guid JobID
        {
            get { return _task.Attributes["WorkInstanceID"].GetGuid(); }
        }

        /// <summary>
        /// Получает процесс по идентификатору: объект сущности, на которую ссылается WORKFLOW задачи.
        /// </summary>
        public static IRegularBusinessObject GetWorkflowObject(IObjectManager objectManager, long workflowID)
        {
            IEntity workflowEntity = SessionContext.CurrentContext.RepositoryManager.GetEntity("TASK")
                .GetReference("WORKFLOW").ResolvedEntity;
            return objectManager.GetBusinessObject(new CompoundKey(workflowID), workflowEntity.Name) as IRegularBusinessObject;
        }

        /// <summary>
        /// Перечитывает с сервера данные процесса задачи; false, если задача не перечитана.
        /// </summary>
        public bool Refresh()
        {
            return _task.RefreshWorkflowData("WorkInstanceID");
        }
    }
}
