using System;
using System.Collections;
using System.Collections.Generic;

using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет коллекцию бизнес-объектов.
	/// </summary>
	public interface IObjectListBase : ICollection, IDocumentViewDocument, ILoadable, IViewable, IIdentifiableObject
	{
		/// <summary>
		/// Объект-коллекция, которой принадлежит текущий объект.
		/// Имя объекта уникально в своей коллекции.
		/// </summary>
		IObjectListContainer Container { get; }

		/// <summary>Определяет, входит ли данный объект в коллекцию.</summary>
		/// <param name="objectRef">Объект, которого проверяют.</param>
		/// <returns><value>true</value>, если объект входит в коллекцию.</returns>
		bool Contains(IBusinessObject objectRef);

		/// <summary>Определяет, входит ли данный объект в коллекцию.</summary>
		/// <param name="objectID">Идентификатор объекта.</param>
		/// <returns><value>true</value>, если объект входит в коллекцию.</returns>
		bool Contains(CompoundKey objectID);

		/// <summary>Получает или задает значение имени объекта.</summary>
		string Name { get; }

		/// <summary>Тип объекта, который содержится в коллекции.</summary>
		string ItemObjectType { get; }

		/// <summary>
		/// Схема для связи
		/// </summary>
		ISchemaProvider Schema { get; }

		/// <summary>Индексатор, возвращающий объект по идентификатору.</summary>
		IBusinessObject this [CompoundKey objectID] { get; }

        /// <summary>
        /// Обновить информацию об объектах списка
        /// </summary>
        /// <param name="loadMode">Состояние объекта</param>
        /// <param name="constraint">Условие обновления</param>
        /// <returns>Результат операции обновления</returns>
        IAsyncResultEx BeginLoad(string loadMode, IConstraint constraint);

        ///<summary>
        /// Загружает список с объектами из общения с сервером
        ///</summary>
        ///<param name="loadMode"> Режим загрузки</param>
        ///<param name="constraint">Правило загрузки</param>
        ///<returns>После выполненной операции подтверждающий результат</returns>
        /// <remarks> Операция загрузки состоит из двух или трёх частей:
        /// 1. Выполняется серверный запрос к менеджеру коллекций с определёнными фидьтрами, режимом
        /// загрузки и ограничениями на количество загружаемых объектов.
        /// 2. Сервер проверяют наличие загруженных раньше объектов в кэше текущей сессии. Если
        /// данные устарели (были загружены раньше, а менялились после), повторно запрашиваем данные
        /// из базы.
        /// 3. Если был указан метод слияния данных, выполняется запрос к базе данных и результат
        /// обрабатывается.
        /// </remarks>
		LoadResults Load(string loadMode, IConstraint constraint);

		/// <summary>
		/// Загружает список объектов, используя схемы поставщиков списка и заданное условие
		/// </summary>
		/// <param name="group">Схемы загрузки объекта</param>
		/// <param name="options">Описывает условие отбора объектов, режим загрузки и прочие параметры</param>
		/// <param name="asyncCallback">По окончанию загрузки, в клиентском процессе вызывается этот метод</param>
		/// <param name="asyncState">состояние для асинхронного метода</param>
		void Load(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

		/// <summary>
		/// Проверяет активна ли текущая группа
		/// </summary>
		/// <param name="group">Искомая группа</param>
		/// <param name="options">Параметры загрузки</param>
		/// <param name="asyncCallback">По окончанию загрузки, в клиентском процессе вызывается этот метод</param>
		/// <param name="asyncState">Состояние для асинхронного метода</param>
		void EnsureMode(GroupAttributes group, ILoadOptions options, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

		/// <summary>Получает состояние загрузки коллекции.</summary>
		ILoadState LoadState { get; }

		/// <summary>
		/// Тип объекта в списке
		/// </summary>
		IEntity ItemEntity { get; }

		/// <summary>
		/// Необходима загрузка списка из БД
		/// </summary>
		bool NeedsReload { get; set; }

		/// <summary>
		/// Для получения списка объектов из типовой коллекции по критерию
		/// </summary>
		/// <param name="query">Критерий</param>
		/// <param name="args">Аргументы для критерия</param>
		/// <returns>Список</returns>
		IList<IBusinessObject> Select(string query, params object[] args);
		///<summary>
		/// Для получения списка объектов из типовой коллекции по критерию
		///</summary>
		///<param name="query">Критерий</param>
		///<param name="options">Сравнительные параметры</param>
		///<returns>Список объектов</returns>
		IList<IBusinessObject> Select(IQueryCriteria query, ValueCompareOptions options);

		///<summary>
		/// Возвращает список объекьтов
		///</summary>
		///<param name="members">Перечень нужных атрибутов</param>
		///<param name="query">Запрос</param>
		///<param name="options">Сравнительные параметры</param>
		///<returns>Список просиходит из коллекции LoadedData</returns>
		IList<IDataRow> SelectMembers(string[] members, IQueryCriteria query = null, ValueCompareOptions options = ValueCompareOptions.ConvertDbNull);

		///<summary>
		/// Возвращает список объекьтов
		///</summary>
		///<param name="members">Перечень нужных атрибутов</param>
		///<param name="query">Запрос</param>
		///<param name="args">Параметры запроса</param>
		///<returns>  Список просиходит из коллекции LoadedData </returns>
		/// <exception cref="ArgumentNullException">Входной параметр равен null.</exception>
		IList<IDataRow> SelectMembers(string members, string query = null, params object[] args);

		///<summary>
		/// Возвращает список значений одного поля по критерию
		///</summary>
		///<param name="member">Перечень нужных атрибутов</param>
		///<param name="query">Запрос</param>
		///<param name="args">Параметры</param>
		///<returns> Перечень значений поля </returns>
		/// <exception cref="ArgumentNullException">Входной параметр равен null.</exception>
		IEnumerable<T> SelectMember<T>(string member, string query = null, params object[] args);

		///<summary>
		/// Возвращает список значений одного поля по критерию
		///</summary>
		///<param name="member">Перечень нужных атрибутов</param>
		///<param name="query">Запрос</param>
		///<param name="options">Сравнительные параметры</param>
		///<returns> Перечень значений поля </returns>
		/// <exception cref="ArgumentNullException">Входной параметр равен null.</exception>
		IEnumerable<T> SelectMember<T>(string member, IQueryCriteria query, ValueCompareOptions options = ValueCompareOptions.ConvertDbNull);

		///<summary>
		/// Определяет, загружено ли поле для данного объекта
		///</summary>
		///<param name="name"></param>
		///<returns> true - если поле загружено</returns>
		bool IsMemberLoaded(string name);

		///<summary>
		/// Фабричный метод загрузки
		///</summary>
		///<param name="isSync"></param>
		///<param name="constraint"></param>
		///<param name="additionalMembers"></param>
		///<returns></returns>
		/// <exception cref="ArgumentNullException">Входной параметр равен null.</exception>
		ILoadOptions CreateLoadOptions(bool isSync, IConstraint constraint, params string[] additionalMembers);

		///<summary>
		///Переоткрывает объект из БД с клиента
		///</summary>
		///<param name="ids">Список ключей объектов</param>
		void RefreshObjects(params CompoundKey[] ids);

		///<summary>
		///Переоткрывает объект из БД с клиента в асинхронном режиме
		///</summary>
		///<param name="state">Состояние асинхронного метода</param>
		///<param name="ids">Список ключей объектов</param>
		///<returns></returns>
		IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, params CompoundKey[] ids);
	}
}
