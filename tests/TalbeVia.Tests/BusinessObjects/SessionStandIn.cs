namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using log4net;
    using Talbevia.Client.CommonTypes;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Data;
    using TalbeVia.BusinessObjects.Interfaces.Exceptions;
    using TalbeVia.Client.Core.Repository.Interfaces;
    using TalbeVia.CommonConstants.System;
    using TalbeVia.Repository;
    using TalbeVia.Repository.Interfaces;
    using IMessage = System.Runtime.Remoting.Messaging.IMessage;

    /// <summary>
    /// A session for business-layer code under test: a repository built from the given modules and
    /// a data source that answers only the calls the test names. It is the current context on the
    /// thread that created it until disposed, so tests running on other threads see no context.
    /// </summary>
    internal sealed class SessionStandIn : ISessionContext, IClientRepositoryManager
    {
        private static readonly ThreadLocalProvider Provider = new ThreadLocalProvider();
        private readonly ISessionContext _previous;
        private readonly RepositoryClass _repository = new RepositoryClass();
        private IRuntimeObjectManager _objectManager;

        public SessionStandIn(Func<string, object[], object> dataSource, params RepositoryModule[] modules)
        {
            foreach (var module in modules)
                _repository.AddModule(module, GenerationRepositoryEnum.GenerationClient);
            _repository.UpdateData(true);
            DataSource = (IDataManager)new CallProxy(typeof(IDataManager), dataSource).GetTransparentProxy();
            SessionContext.SetProvider(Provider);
            _previous = Provider.SetContext(this);
        }

        public IDataManager DataSource { get; }
        /// <summary>The object manager a test gives; none unless set.</summary>
        public IRuntimeObjectManager ObjectManager
        {
            get => _objectManager ?? throw new NotSupportedException();
            set => _objectManager = value;
        }
        public IClientRepositoryManager RepositoryManager => this;
        public ExecutionStage ExecutionStage { get; set; }
        public IRepository CurrentRepository => _repository;
        public void LoadFrom(IModuleStorage storage) => throw new NotSupportedException();
        public void SaveTo(IModuleStorage storage) => throw new NotSupportedException();

        public void Dispose()
        {
            Provider.SetContext(_previous);
        }

        private sealed class ThreadLocalProvider : ISessionContextProvider
        {
            [ThreadStatic] private static ISessionContext _current;

            public ISessionContext GetCurrentContext()
            {
                // As SessionContext does with no provider at all.
                if (_current == null)
                    throw new BusinessLayerException("Провайдер контекста не установлен", LogManager.GetLogger(typeof(SessionStandIn)));
                return _current;
            }

            public ISessionContext CreateInstance() => throw new NotSupportedException();

            public ISessionContext SetContext(ISessionContext context)
            {
                var previous = _current;
                _current = context;
                return previous;
            }
        }

        /// <summary>Answers every interface call through one handler given the method name and arguments.</summary>
        private sealed class CallProxy : RealProxy
        {
            private readonly Func<string, object[], object> _handler;

            public CallProxy(Type type, Func<string, object[], object> handler) : base(type)
            {
                _handler = handler;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var result = _handler(call.MethodName, call.Args);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
