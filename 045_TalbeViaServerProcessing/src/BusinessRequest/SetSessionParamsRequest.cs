/*
 * Updates one parameter of the caller's current session, chosen by a SessionParameters value.
 * Execute dispatches to a client-version writer or a machine-name writer and throws for any other
 * value. The client version is normalised through System.Version, written to the SERVERSESSION row
 * under a per-session lock, and then copied into the in-memory user. The machine name must be
 * non-empty and is written to the SESSION row matched on ModelID, without a lock.
 */
namespace TalbeVia.Server.Processing.BusinessRequest
{
    using System;
    using System.Reflection;
    using Common.Interfaces.CommonTypes.Utils;
    using Common.Interfaces.Exceptions;
    using CommonTypes;
    using CommonTypes.Exceptions;
    using DataLayer;
    using Repository;
    using Repository.Constraints;
    using Repository.Interfaces;
    using log4net;
    using DataLayer.Interfaces.Locks;
    using DataLayer.Locks;

    public class SetSessionParamsRequest : Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private SessionParameters _paramType;

        private string _value;
        
        public SetSessionParamsRequest(IObjectContainer container, IUserData user, SessionParameters paramType, string value) : base(container, user)
        {
            _paramType = paramType;
            _value = value;
        }

        public override void Execute()
        {
            switch (_paramType)
            {
                case SessionParameters.MachineName:
                    SetMachineName();
                    break;
                case SessionParameters.ClientVersion:
                    SetClientVersion();
                    break;
                default:
                    throw new ProcessingException(log, "Неизвестный тип параметра: {0}", _paramType);
            }
        }

        private void SetClientVersion()
        {
            Version newClientVersion = null;
            // A non-empty value is parsed by System.Version, which throws for malformed text, and
            // then re-rendered; for example, "01.2.3" becomes "1.2.3". A null or empty value
            // stores null and clears the in-memory version.
            if (!string.IsNullOrEmpty(_value))
            {
                newClientVersion = new Version(_value);
                _value = newClientVersion.ToString();
            }
            else
            {
                _value = null;
            }

            // The lock is keyed by the session ID, so concurrent writes for the same session run
            // one at a time. User.ClientVersion is set only after the database update returns,
            // still inside the lock.
            using (Container.DataManager.LockService.Lock(LockItemConstants.GetSessionKey(User.SessionID)))
            {
                var entity = RepositoryManager.GetEntity(Container.DataManager, "SERVERSESSION");
                IServerAttribute clientVersionAttribute = entity.GetAttribute("ClientVersion");
                IServerAttribute sessionIdAttribute = entity.GetAttribute("ID");
                var modificationQuery = new WriteQuery(entity, AttributeConstraint.Equal(sessionIdAttribute, User.SessionID));
                modificationQuery.AddAttribute(clientVersionAttribute, _value);
                modificationQuery.SetHints(Hints);
                // This is set after the request's hints are copied, and it lets the write skip
                // right-constraint checks.
                modificationQuery.Hints.SkipRightConstraintsCheck = true;
                SimpleDataLoader.UpdateData(Container.DataManager, modificationQuery, User);
                // Обновим данные о версии для текущей сессии в объекте User
                User.ClientVersion = newClientVersion;
            }
        }

        private void SetMachineName()
        {
            if (string.IsNullOrEmpty(_value))
                throw new ProcessingException(log, "Имя хоста не передано");

            var entity = RepositoryManager.GetEntity(Container.DataManager, "SESSION");
            IServerAttribute hostNameAttribute = entity.GetAttribute("HostName");
            // Unlike the SERVERSESSION row, which is matched on ID, the SESSION row is matched on
            // ModelID.
            IServerAttribute sessionIdAttribute = entity.GetAttribute("ModelID");
            var modificationQuery = new WriteQuery(entity, AttributeConstraint.Equal(sessionIdAttribute, User.SessionID));
            modificationQuery.AddAttribute(hostNameAttribute, _value);
            modificationQuery.SetHints(Hints);
            modificationQuery.Hints.SkipRightConstraintsCheck = true;
            SimpleDataLoader.UpdateData(Container.DataManager, modificationQuery, User);
        }
    }
}
