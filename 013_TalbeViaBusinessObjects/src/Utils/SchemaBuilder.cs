/*
 * Builds column schemas for a grid view of a repository entity, where each result maps an
 * attribute name to an AttributeInfo holding its caption, CLR type, display format, visible index
 * and default width. CreateSchema chooses the attributes itself: every plain and view attribute
 * that is shown in the GUI and belongs to the "all" group. It caches that result, while
 * CreateSchemaCustom takes a caller-supplied name list and builds a fresh schema each time. Both
 * delegate to CreateSchemaInternal, which resolves each name against the entity and fills the
 * dictionary.
 */
#region Usings

using System.Collections.Generic;

using log4net;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

#endregion

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Вспомогательный класс, отвечает за создание схемы таблицы.
    /// </summary>
    public class SchemaBuilder
    {
        #region Static Members

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Кэширование уже построенных схем для скорости.
        /// </summary>
        private static readonly IDictionary<string, IDictionary<string, AttributeInfo>> cachedSchemas
            = new SyncDictionary<string, IDictionary<string, AttributeInfo>>();

        #endregion

        #region Static Methods

        /// <summary>
        /// Создает схему для GridView'шки (атрибуты, отображаемые в GUI и входящие в группу)
        /// </summary>
        /// <param name="entityName">Имя сущности.</param>
        /// <param name="groupAll">Имя группы всех атрибутов.</param>
        /// <param name="groupDefault">Имя группы дефолтных атрибутов.</param>
        /// <param name="instance">Интерфейс доступа к репозиторию.</param>
        public static IDictionary<string, AttributeInfo> CreateSchema(string entityName, string groupAll, string groupDefault, IRepositoryManager instance)
        {
            log.DebugFormat("Метод CreateSchema, вход");

            // For entity "Order" with groups "All" and "Default", the key is
            // "[Order]#[All]#[Default]"; groupDefault only distinguishes cache entries and plays
            // no part in choosing attributes.
            string key = string.Format(
                "[{0}]#[{1}]#[{2}]",
                entityName,
                groupAll,
                groupDefault);
            IDictionary<string, AttributeInfo> result;

            if (cachedSchemas.TryGetValue(key, out result))
            {
                log.Debug("Кэшированная версия найдена и возвращена");
                return result;
            }

            result = new Dictionary<string, AttributeInfo>();

            IEntity entity = instance.GetEntity(entityName);
            // An unknown entity yields an empty dictionary that is not cached, so the repository
            // is asked again on the next call.
            if (entity == null)
            {
                return result;
            }

            List<string> fields = new List<string>();
            
            // для атрибутов.
            foreach (IAttribute member in entity.AllAttributes)
            {
                // Visibility and group membership are read from the attribute's view rather than
                // from the member itself.
                IAttribute view = entity.GetAttributeView(member.Name);
                var showInGUI = view.ShowInGUI;

                if (showInGUI && view.IsMemberOfGroup(groupAll))
                {
                    fields.Add(view.Name);
                }
            }

            // для view-атрибутов.
            foreach (IViewAttribute member in entity.ViewAttributes)
            {
                var showInGUI = member.ShowInGUI;

                if (showInGUI && member.IsMemberOfGroup(groupAll))
                {
                    fields.Add(member.Name);
                }
            }

            // Each collected name is passed to result.Add, so a name reported by both loops makes
            // the build throw instead of being cached.
            result = CreateSchemaInternal(entityName, fields, instance);
            cachedSchemas[key] = result;
            
            log.Debug("Метод CreateSchema, выход");

            return result;
        }

        /// <summary>
        /// Создает схему для GridView'шки по заранее заданным атрибутам
        /// </summary>
        /// <param name="entityName">Имя сущности</param>
        /// <param name="attributes">Список атрибутов</param>
        /// <param name="instance">Интерфейс доступа к репозиторию.</param>
        public static IDictionary<string, AttributeInfo> CreateSchemaCustom(string entityName, ICollection<string> attributes, IRepositoryManager instance)
        {
            log.DebugFormat("Метод CreateSchemaCustom, вход");

            IDictionary<string, AttributeInfo> result = CreateSchemaInternal(entityName, attributes, instance);

            log.Debug("Метод CreateSchemaCustom, выход");

            return result;
        }

        private static IDictionary<string, AttributeInfo> CreateSchemaInternal(string entityName, ICollection<string> attributes, IRepositoryManager instance)
        {
            Dictionary<string, AttributeInfo> result = new Dictionary<string, AttributeInfo>();

            IEntity entity = instance.GetEntity(entityName);
            if (entity == null)
            {
                return result;
            }

            // имя и caption атрибута. 
            string attribName = string.Empty; 
            string attribCaption = string.Empty;
            string attribFormat = string.Empty;

            // ширина колонки.
            int width = 0;
            int visibleIndex = -1;

            int totalCount = entity.AllAttributes.Count;

            // для заданных атрибутов
            foreach (string member in attributes)
            {
                // A view attribute with the given name takes precedence over a plain attribute of
                // the same name.
                IViewAttribute viewAttribute = entity.GetViewAttribute(member);
                ISimpleDataMember attribute = viewAttribute ?? (ISimpleDataMember)entity.GetAttributeView(member);
                attribName = attribute.Name;
                attribFormat = string.Empty;
                // DateTime columns get the short-date format "d", Integer and Double get the
                // general format "G", and any other type keeps an empty format string.
                if (attribute.Type == DataTypes.DateTime)
                {
                    attribFormat = "d";
                }
                else if (attribute.Type == DataTypes.Integer)
                {
                    attribFormat = "G";
                }
                else if (attribute.Type == DataTypes.Double)
                {
                    attribFormat = "G";
                }
                attribCaption = attribute.Caption;
                width = attribute.DefaultWidth;
                visibleIndex = attribute.VisibleIndex;

                // Dictionary.Add throws on a repeated name, so the attributes collection must not
                // contain duplicates.
                result.Add(
                    attribName,
                    new AttributeInfo(
                        attribCaption,
                        DataTypesConverter.ToType(attribute.Type),
                        attribFormat,
                        visibleIndex,
                        attribName,
                        true,
                        width));
            }
            return result;
        }
        #endregion
    }
}
