namespace TalbeVia.Common.Workflow.Servers
{
    using System;
    using TalbeVia.Common.Interfaces.Faults;

    using System.Threading.Tasks;
    using System.ServiceModel;
    using TalbeVia.CommonTypes.Workflow;

    #region IWorkflow service

    /// <summary>wf client api</summary>
    [ServiceContract]
    public interface ITalbeViaWorkflowSupport
    {
        /// <summary>
        /// register a workflow sessionId id within talbevia serve. Is need to register a waiting database bookmarks
        /// </summary>
        /// <param name="systemSessionID">wf deamon id</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        void RegisterWorkflowSystemSession(Guid sessionId, Guid systemSessionID);

        /// <summary>
        /// sets a wait for an object (by kind) or creates its new observer and set a wait for his methods
        /// </summary>
        /// <param name="sessionId">workflow daemona session id</param>
        /// <param name="waitData">data link to kind and wf instance</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        Task RegisterWait(Guid sessionId, WaitRecordKey waitRecordKey, ServerWaitData waitData);

        /// <summary>
        /// unregister a wait
        /// </summary>
        /// <param name="sessionId">workflow daemona session id</param>
        /// <param name="waitRecordKey">data link to wf instance and bookmark</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]       
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        Task UnregisterWait(Guid sessionId, WaitRecordKey waitRecordKey);

        /// <summary>
        /// unregister all waits for wf instance
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        Task UnregisterAll(Guid sessionId, Guid instanceId);

        /// <summary>
        /// unregister all waits for wf instance and activity
        /// </summary>
        /// <param name="activityId">system activity id</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        Task UnregisterActivity(Guid sessionId, Guid instanceId, string activityId);
    }

    #endregion
}
