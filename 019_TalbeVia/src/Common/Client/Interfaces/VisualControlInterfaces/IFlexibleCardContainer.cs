/*
 * Host services for a flexible card: repository, logger, async operations, workflow link, custom
 * context and server time, on top of the view and form container roles.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.Workflow;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface IFlexibleCardContainer : IViewContainer, IFormContainer
    {
        Repository.IRepositoryManager RepositoryManager { get; }

        ApiInterfaces.ILog Logger { get; }

        IAsyncOperationService Async { get; }

        ILoadOptions LoadAsync { get; }
        ILoadOptions LoadSync { get; }
        /// <summary>
        /// Builds options for either mode from a constraint and extra members, alongside the
        /// ready-made LoadAsync and LoadSync.
        /// </summary>
        ILoadOptions CreateLoadOptions(bool isSync, Repository.IConstraint constraint, params string[] additionalMembers);

        DateTime GetServerTime();

        ICustomContext CustomContext { get; }

        FlexibleCardApi.IWorkflowConnect Workflow { get; }
    }
}
