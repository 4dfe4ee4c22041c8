using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase.Providers;
using TalbeVia.SmartControls.Utils;

namespace TalbeVia.SmartForms
{
    /// <summary>
    /// Слой приложения настольного клиента (IActualApplication) над контекстом сессии: менеджер объектов,
    /// справочники и серверные методы берутся из контекста, окна - через оконный менеджер клиента.
    /// </summary>
    public sealed class ActualApplication : IActualApplication
    {
        private readonly ISessionContext _context;
        private readonly WindowManager _windowManager;
        private readonly IProcessAdapterFactory _processAdapterFactory = new ProcessAdapterFactory();

        public ActualApplication(ISessionContext context, WindowManager windowManager)
        {
            _context = context;
            _windowManager = windowManager;
        }

        /// <summary>
        /// Calls the server method synchronously through the data source of the session.
        /// </summary>
        public CallResult CallMethod(string entityName, string methodName, IDictionary<string, object> arguments)
        {
            TalbeVia.CommonTypes.ServerTypes.CallResult result = _context.DataSource.CallMethod(entityName, methodName, arguments);
            return new CallResult { ReturnValue = result.ReturnValue, OutParameters = result.OutParameters };
        }

        public IObjectManager ObjectManager
        {
            get { return _context.ObjectManager; }
        }

        public IVocabularyList Vocabularies
        {
            get { return ObjectManager.Vocabularies; }
        }

        public IProcessAdapterFactory ProcessAdapterFactory
        {
            get { return _processAdapterFactory; }
        }

        public IObjectList<IJournal> Journals
        {
            get { return CommonUtils.Cast<IObjectList<IJournal>>(Vocabularies["JOURNALS"]); }
        }

        public IObjectList<IDocumentFolder> DocumentFolders
        {
            get { return CommonUtils.Cast<IObjectList<IDocumentFolder>>(Vocabularies["DOCUMENTFOLDERS"]); }
        }

        public IMessageFolders MessageFolders
        {
            get { throw new NotSupportedException("Message folders are given only over remoting."); }
        }

        public ISendingGroup Groups
        {
            get { throw new NotSupportedException("No sending groups exist in this client."); }
        }

        public ISpecialLists SpecialLists
        {
            get { return ObjectManager.SpecialLists; }
        }

        /// <summary>
        /// WaitingForm is not in the build yet, so func runs on the calling thread without a waiting form.
        /// </summary>
        public T CallMethodAndShowWaitingForm<T>(Func<T> func, IWindowInfo parentForm, string waitingTextResource)
        {
            return func();
        }

        public T CallMethodAndShowWaitingFormSync<T>(Func<T> func, IWindowInfo parentForm, string waitingTextResource)
        {
            return func();
        }

        /// <summary>
        /// Runs the method with the sync flag; it calls the callback when it finishes.
        /// </summary>
        public void CallMethodWithWaitingForm(Action<bool, VoidCallback> method, bool sync, IWindowInfo windowInfo,
                                              string captionResourceName, VoidCallback callback)
        {
            method(sync, callback);
        }

        /// <summary>
        /// The window manager of the owner form (the active form without an owner); null when that form gives none.
        /// </summary>
        public IWindowManager CreateWindowManager(IWin32Window owner)
        {
            return new WindowManagerProvider((owner ?? _windowManager.ActiveForm) as IWindowManagerAccessForm).GetWindowManager();
        }
    }
}
