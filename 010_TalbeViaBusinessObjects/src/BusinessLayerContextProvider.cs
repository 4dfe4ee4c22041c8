using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using static TalbeVia.CommonTypes.Utils.Delayed;
using log4net;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Провайдер контекста для бизнес уровня
    /// </summary>
    public class BusinessLayerContextProvider : ISessionContextProvider, IBusinessLayerContextProvider
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Возвращает контекст текущего потока
        /// </summary>
        /// <returns></returns>
        public virtual ISessionContext GetCurrentContext()
        {
            return currentContext.Object;
        }

        /// <summary>
        /// Создает новый объект контекста.
        /// В производном классе может создавать контекст некоторого производного от BusinessLayerContext класса
        /// </summary>
        /// <returns></returns>
        public virtual ISessionContext CreateInstance()
        {
            return new BusinessLayerContext();
        }

       
        /// <summary>
        /// Ставит контекст в контексте потока
        /// </summary>
        /// <param name="context">контекст</param>
        /// <returns>прежнее значение контекста</returns>
        public virtual ISessionContext SetContext(ISessionContext context)
        {
            // The previous context is read first so the caller can restore it later; reading it
            // may itself create the lazy per-thread context.
            ISessionContext old = GetCurrentContext();
            if (context == null)
            {
                // Passing null resets the thread to a fresh context; if an override of
                // CreateInstance returns something that is not a BusinessLayerContext, a plain one
                // is used instead.
                currentContext.Object = CreateInstance() as BusinessLayerContext ?? new BusinessLayerContext();
                return old;
            }
            // The cast throws InvalidCastException for any ISessionContext that is not a
            // BusinessLayerContext, and the thread's context stays unchanged.
            currentContext.Object = (BusinessLayerContext)context;
            return old;
        }

        /// <summary>
        /// Инициализирует контекст
        /// </summary>
        /// <param name="context">контекст</param>
        /// <param name="dataSource">ссылка на DataSource</param>
        /// <param name="objectManager">ссылка на объект менеджер</param>
        /// <param name="repositoryManager">ссылка на менеджер репозиториев</param>
        void IBusinessLayerContextProvider.Initialize(ISessionContext context, IDataManager dataSource, IObjectManagerEx objectManager, IClientRepositoryManager repositoryManager)
        {
            var cc = context as BusinessLayerContext;
            // Contexts of any other type are ignored silently rather than rejected.
            if (cc == null) return;
            // Null arguments leave the existing managers in place, so callers can update only some
            // of them, as the DataSource-only overload does.
            if (repositoryManager != null)
                cc.RepositoryManager = repositoryManager;
            if (dataSource != null)
                cc.DataSource = dataSource;
            if (objectManager != null)
                cc.ObjectManager = objectManager;
        }
        /// <summary>
        /// Возвращает текущий контекст бизнес объектов
        /// </summary>
        public static IBusinessLayerContext BusinessContext
        {
            get
            {
                return SessionContext.CurrentContext.Cast<IBusinessLayerContext>();
            }
        }

        /// <summary>
        /// Инициализирует текущий контекст объектов <see cref="BusinessLayerContext"/>.
        /// </summary>
        /// <param name="dataSource">источник данных</param>
        /// <param name="objectManager">менеджер бизнес-объектов</param>
        /// <param name="repositoryManager">реализация Logicalview</param>
        public static void Initialize(IDataManager dataSource, IObjectManagerEx objectManager, IClientRepositoryManager repositoryManager)
        {
            log.Debug("Статический метод Initialize, вход");
            // Unlike the single-argument overload, a provider lacking the interface fails inside
            // Cast, not with a BusinessLayerException.
            IBusinessLayerContextProvider provider = SessionContext.GetCurrentProvider().Cast<IBusinessLayerContextProvider>();
            provider.Initialize(SessionContext.CurrentContext, dataSource, objectManager, repositoryManager);
            log.Debug("Статический метод Initialize, выход");
        }
        /// <summary>
        /// Инициализирует текущий контекст объектов <see cref="BusinessLayerContext"/>.
        /// </summary>
        /// <param name="dataSource">источник данных</param>
       public static void Initialize(IDataManager dataSource)
        {
            log.Debug("Статический метод Initialize только DataSource, вход");
            var provider = SessionContext.GetCurrentProvider() as IBusinessLayerContextProvider;
            if (provider == null)
                throw new BusinessLayerException(log, "Провайдер контекста для бизнес уровня {0} должен поддерживать интерфейс IBusinessLayerContextProvider", SessionContext.GetCurrentProvider());
            provider.Initialize(SessionContext.CurrentContext,dataSource, null,null);
            log.Debug("Статический метод Initialize, выход");
        }

        /// <summary>
        /// Создает виртуальный пустой контекст на тот случай когда никакого реального контекста нет.
        /// В производных от этого класса классах может быть создан производный от <see cref="BusinessLayerContext"/> класс.
        /// </summary>
        /// <returns>пустой контекст</returns>
        private static BusinessLayerContext CreateVirtualContext()
        {
            // When the registered provider is some other ISessionContextProvider, a plain context
            // is created, so derived context types are available only through this class or its
            // subclasses.
            var provider = SessionContext.GetCurrentProvider() as BusinessLayerContextProvider;
            if (provider == null)
            {
                return new BusinessLayerContext();
            }
            // An override of CreateInstance must return a BusinessLayerContext, or this cast
            // throws on the thread's first context access.
            return (BusinessLayerContext)provider.CreateInstance();
        }
        private static Interfaces.IApplicationFactory application;
        public static Interfaces.IApplicationFactory Application { get => application; set => application = value; }

        /// <summary>
        /// Each thread gets its own context, created lazily through CreateVirtualContext on first
        /// read, so GetCurrentContext never has to handle a missing context.
        /// </summary>
        private static readonly Value<BusinessLayerContext> currentContext = new Value<BusinessLayerContext>(ThreadSafety.PerThread, () => CreateVirtualContext());
    }
}
