using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using log4net;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Вспомогательные методы бизнес-объектов
    /// </summary>
    public static class Extenders
    {
        /// <summary>
        /// Logger passed into BusinessLayerException so that thrown errors are also logged.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Extenders));

        /// <summary>
        /// Получает значение атрибута бизнес-объекта (и предварительно подгружает значения)
        /// </summary>
        /// <typeparam name="T">Тип атрибута</typeparam>
        /// <param name="obj">Бизнес-объект</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="autoLoad">Подгружать ли атрибут при помощи AutoLoad</param>
        /// <returns>Возвращает значение атрибута (если значения нет, то - default(<typeparamref name="T"/>))</returns>
        public static T Attr<T>(this IBusinessObject obj, string name, bool autoLoad = true)
        {
            // Loads only when the attribute is absent, so an attribute already present is read
            // without a round trip.
            if (autoLoad && !obj.Attributes.Contains(name))
                AutoLoad(obj, name);

            var result = obj.Attributes.GetAttributeValue(name, typeof(T));
            // A missing value yields default(T), e.g. 0 for int; a value of another type makes the
            // cast throw InvalidCastException.
            return result == null ? 
                default(T) : 
                (T)result;
        }

        /// <summary>
        /// Получает значение ссылочного атрибута бизнес-объекта (и предварительно подгружает значение)
        /// </summary>
        /// <typeparam name="T">Тип ссылочного атрибута</typeparam>
        /// <param name="obj">Бизнес-объект</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="autoLoad">Подгружать ли атрибут при помощи AutoLoad</param>
        /// <returns>Возвращает значение атрибута (если значения нет, то - null)</returns>
        public static T Ref<T>(this IBusinessObject obj, string name, bool autoLoad = true) where T : class, IBusinessObject
        {
            var result = Ref(obj, name, autoLoad);
            if (result == null)
                return default(T);

            // A referenced object of the wrong type is an error rather than a null, so callers can
            // tell "no reference" from "wrong type".
            var res = result as T;
            if (res == null)
                throw new BusinessLayerException(log, "Ссылочный объект не того типа:\n{0}\n{1}\n{2}.{3}", result.GetType().Name, typeof(T).Name, obj.Entity, name);
            return res;
        }

        /// <summary>
        /// Получает значение ссылочного атрибута бизнес-объекта (и предварительно подгружает значение)
        /// </summary>
        /// <param name="obj">Бизнес-объект</param>
        /// <param name="name">Имя атрибута</param>
        /// <param name="autoLoad">Подгружать ли атрибут при помощи AutoLoad</param>
        /// <returns>Возвращает значение атрибута (если значения нет, то - null)</returns>
        public static IBusinessObject Ref(this IBusinessObject obj, string name, bool autoLoad = true)
        {
            if (autoLoad && !obj.Attributes.Contains(name))
                AutoLoad(obj, name);

            return obj.GetReference(name);
        }

        /// <summary>
        /// Loads the whole group that contains the attribute rather than the single attribute.
        /// </summary>
        private static void AutoLoad(IBusinessObject obj, string name)
        {
            var ent = obj.Entity;
            var member = ent.GetAttribute(name);
            // An unknown attribute name throws instead of silently returning default.
            if (member == null)
                throw new BusinessLayerException(log, "Атрибут не найден в entity: {0}.{1}", ent, name);
            // The smaller ListItem group is preferred; All is used only when the attribute is not
            // in ListItem.
            var group = GetGroup(member);
            ((ILoadable)obj).LoadGeneric(group, new string[0]);
        }

        /// <summary>
        /// Throws if the attribute is in neither group, since there is then no group to load.
        /// </summary>
        private static GroupAttributes GetGroup(Repository.IDataMember member)
        {
            if (member.IsMemberOfGroup("ListItem"))
                return GroupAttributes.ListItem;
            if (member.IsMemberOfGroup("AllAttributes"))
                return GroupAttributes.All;

            throw new BusinessLayerException(log, "Атрибут не входит в группу AllAttributes, автоподгрузка невозможна: {0}.{1}", ((IMember)member).Owner, member);
        }

        /// <summary>
        /// Возвращает список объектов бизнес-объекта
        /// </summary>
        /// <param name="obj">Бизнес-объект</param>
        /// <param name="name">Имя списка</param>
        /// <param name="loadMode">Режим загрузки</param>
        /// <returns>Возвращает список объектов</returns>
        public static IObjectList List(this IObjectListContainer obj, string name, GroupAttributes loadMode = GroupAttributes.ListItem)
        {
            // A missing list throws; the container is assumed to be an IBusinessObject when the
            // message is built.
            var result = obj[name];
            if (result == null)
                throw new BusinessLayerException(log, "Список {0} не найден в контейнере {1}", name, ((IBusinessObject)obj).Entity);
            // Undefined skips loading, so the list is returned in whatever state it is already in.
            if (loadMode != GroupAttributes.Undefined)
                ((ILoadable)result).EnsureMode(loadMode);
            return result;
        }
    }
}
