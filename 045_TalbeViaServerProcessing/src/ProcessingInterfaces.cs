/*
 * Shared enums and contracts for request processing: logging and request-state codes, receiver,
 * group and initiator type codes, serialization formats, a rights check, a writing processor, and
 * macro strings.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Search;
using TalbeVia.DataProvider.Interfaces.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Locks;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Flags enum: All equals 3, the bitwise OR of Error (1) and Success (2), while None (0) sets
    /// no bit.
    /// </summary>
    [Flags]
    public enum LoggingMode
    {
        None = 0,
        Error = 1,
        Success = 2,
        All = Error | Success,
    }

    /// <summary>
    /// Состояние запроса, записываемое в журнал операций (stateID, те же коды, что у OperationStateTypes).
    /// </summary>
    public enum ReqStates
    {
        Start = 1,
        Success = 2,
        Error = 4
    }

    /// <summary>
    /// Backed by long; the codes are explicit and not contiguous, for example 9 followed by 19.
    /// </summary>
    public enum ReceiverType : long
    {
        User = 6,
        Role = 7,
        Department = 8,
        OrganizationGroup = 9,
        Organization = 19,
        Citizen = 20,
        GroupUser = 40,
        PersonalGroupUser = 41,
        SendingGroupOrgPartner = 42,
        PrivateSendingGroupOrgPartner = 43,
        SendingGroupDepartment = 75,
        PrivateSendingGroupDepartment = 76,
        SendingGroupPartner = 77,
        PrivateSendingGroupPartner = 78
    }

    /// <summary>
    /// No explicit values are given, so LD3 is 0 through STREAM at 4, and reordering the members
    /// renumbers them.
    /// </summary>
    public enum SerializationMode
    {
        LD3,
        XML,
        DATASET,
        DEFAULT,
        STREAM
    }

    public enum ReceiverGroupType
    {
        Roles = 4,
        SendingUsersGroups = 5,
        SendingDepartmentsGroups = 6,
        SendingOrganizationsGroups = 7,
        SendingCitizensGroups = 8
    }
    /// <summary>
    /// User and Role carry the same numbers as in ReceiverType, so a cast between the two enums
    /// keeps them matched.
    /// </summary>
    public enum InitiatorType
    {
        User = 6,
        Role = 7
    }
    public interface IRightChecker
    {
        bool HasRights(ActionInfo action, IUserData user, ITransactionEntry transaction);
    }
    public interface IWritingProcessor : IProcessor
    {
        SaveObjectResult ProcessSaveObjectResult { get; set; }
        bool CreateChildProcessor(RequestInfo request, IChild parentChild, IServerRepository repository);
        void AddInResult();
    }
    /// <summary>
    /// Const fields are copied into calling code at compile time, and both macros are delimited by
    /// percent signs.
    /// </summary>
    public static class RequestConstants
    {
        public const string ParentRequestID = "%ParentRequestID%";
        /// <summary>
        /// Special macro to indicate a user from context of execution.
        /// </summary>
        public const string UserID = "%UserID%";
    }
}
