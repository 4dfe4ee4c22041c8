using System;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Интерфейс гибкой карточки
    /// </summary>
    public interface IFlexibleCard : IFlexibleCardView, ICombinedControl, IController, IControlledView, ICurrentDocumentOperation
    {
        
        /// <summary>
        /// Карточка находится на контейнере
        /// </summary>
        IFlexibleCardContainer CardContainer { get; set; }

        /// <summary>
        /// Текущее приложение
        /// </summary>
        IApplication Application { get; }

        /// <summary>
        /// Тип объекта, который редактируется / просматривается карточкой
        /// </summary>
        IEntity ObjectType { get; }

        /// <summary>
        /// Событие начала инициализации - его можно обрабатывать, чтобы из кода настроить карточку 
        /// </summary>
        event ProcessingEventHandler Initializing;

        /// <summary>
        /// Событие после инициализации. Можно обрабатывать событие для настройки карточки после ее загрузки 
        /// </summary>
        event ProcessingEventHandler Initialized;

        /// <summary>
        /// Вызывается после применения изменений
        /// </summary>
        event EventHandler AfterApplyChanges;

        /// <summary>
        /// Вызывается после инициализации
        /// </summary>
        event EventHandler AfterInitialize;

        /// <summary>
        /// Вызывается при отображении карточки (режима редактирования / просмотра)
        /// </summary>
        event EventHandler Shown;

        /// <summary>
        /// Событие, вызываемое после загрузки листов асинхронно
        /// </summary>
        event EventHandler<ListOperationEventArgs> CompleteAsyncListLoad;

        /// <summary>
        /// Событие, вызываемое после асинхронного вызова методов
        /// </summary>
        event EventHandler<CallMethodEventArgs> CompleteAsyncMethodCall;

        /// <summary>
        /// Вызывается при закрытии карточки
        /// </summary>
        event EventHandler Unload;

        /// <summary>
        /// Вызывается при регистрации нового пользовательского контекста
        /// </summary>
        event EventHandler<CustomContextEventArgs> ContextAdded;
        
        /// <summary>
        /// Локальный контекст карточки
        /// <para>Может быть использован для хранения локальных переменных. Их потом можно будет использовать из карточки или вызывающего кода через проперти и события карточки</para>
        /// </summary>
        ICustomContext CustomContext { get; }

        /// <summary>
        /// Отложенное выполнение действия по ключу через заданный интервал
        /// </summary>
        void Delayed(TimeSpan timeout, string key, Action action);

        /// <summary>
        /// Отложенное выполнение действия по ключу через заданное число миллисекунд
        /// </summary>
        void Delayed(int ms, string key, Action action);

        /// <summary>
        /// Логгер для карточки
        /// </summary>
        ILog Logger { get; }

        /// <summary>
        /// Опции загрузки - асинхронный способ - загружаются дополнительные объекты в отдельном потоке: списки, выбор объектов, текст методов в ответах BO 
        /// </summary>
        ILoadOptions LoadAsync { get; }

        /// <summary>
        /// Опции загрузки - синхронный способ - списки, выбор объектов, текст методов в ответах BO 
        /// </summary>
        ILoadOptions LoadSync { get; }

        /// <summary>
        /// Интерфейс работы с действиями в карточке
        /// </summary>
        IWorkflowConnect Workflow { get; }
    }
}
