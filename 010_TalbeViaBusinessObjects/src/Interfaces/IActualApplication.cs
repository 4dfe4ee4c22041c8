using System;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Этот интерфейс используется для охвата api, реализованного в Talbevia.bin.dll.
    /// В результате появилась возможность в разных вариантах приложениях по-разному реализовать объекты этого контракта
    /// 
    /// </summary>
    public interface IActualApplication
    {
        /// <summary>
        /// Call methods from application extension, which is handled by dll of actual application
        /// </summary>
        CallResult CallMethod(string entityName, string methodName, System.Collections.Generic.IDictionary<string, object> arguments);

        /// <summary>
        /// The object manager of the current application.
        /// </summary>
        IObjectManager ObjectManager { get; }

        IVocabularyList Vocabularies { get; }

        IProcessAdapterFactory ProcessAdapterFactory { get; }

        IObjectList<IJournal> Journals { get; }

        IObjectList<IDocumentFolder> DocumentFolders { get; }

        /// <summary>
        /// NOTE: This property does not have implementation its purpose - remoting
        /// возвращает интерфейс (iApplication) для работы с папками Внутренних поручений
        /// </summary>
        IMessageFolders MessageFolders { get; }

        /// <summary>
        /// Объектная модель рассылок
        /// </summary>
        ISendingGroup Groups { get; }

        /// <summary>
        /// Объектная модель настроек для справочников
        /// </summary>
        ISpecialLists SpecialLists { get; }

        /// <summary>
        /// Runs func while a waiting form is shown; the Sync variant waits on the calling thread.
        /// </summary>
        T CallMethodAndShowWaitingForm<T>(Func<T> func, IWindowInfo parentForm, string waitingTextResource);
        T CallMethodAndShowWaitingFormSync<T>(Func<T> func, IWindowInfo parentForm, string waitingTextResource);

        /// <summary>
        /// The method receives the sync flag and a callback to call when it finishes.
        /// </summary>
        void CallMethodWithWaitingForm(Action<bool, VoidCallback> method, bool sync, IWindowInfo windowInfo,
                                             string captionResourceName, VoidCallback callback);

        /// <summary>
        /// Creates a window manager with the given owner as the parent window.
        /// </summary>
        IWindowManager CreateWindowManager(System.Windows.Forms.IWin32Window owner);
    }
}
