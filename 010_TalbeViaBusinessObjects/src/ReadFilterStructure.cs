#region

using System;
using System.Reflection;

using TalbeVia.Repository;

using log4net;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.GuiBase;

#endregion

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Структура, хранящая значения фильтра по непрочитанным объектам.
    /// </summary>
    public class ReadFilterStructure : IFilterStructure
#pragma warning restore 1591
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Признак «по факту прочтения».
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Аттрибут объекта по факту их прочтения.
        /// </summary>
        public bool IsRead { get; set; }

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public ReadFilterStructure()
        {
            Enabled = false;
        }

#pragma warning disable 1591
        public IConstraint TranslateToConstraint(IEntity entity)
        {
            if (!Enabled)
            {
                log.WarnFormat("TranslateToConstraint: Фильтр по факту прочтения отключено! " 
                    + "Возвращаем пустой констрейнт!");
                return null;
            }

            var entityObject = SessionContext.CurrentContext.RepositoryManager.GetEntity("USERVIEWEDOBJECT");
            var attribute = entityObject.GetReference("OBJECT");

            var inQueryBuilder =
                new InQueryConstraint(entity.GetAttribute("ID"), entityObject, attribute);

            if (IsRead)
            {
                return inQueryBuilder;
            }
            
            return new NotConstraint(inQueryBuilder);
        }

        /// <summary>
        /// Сохраняет в значения переменных в настройки.
        /// </summary>
        /// <param name="nodeName">Название вкладки списка.</param>
        public void SaveSettings(string nodeName)
        {
            try
            {
                ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName,
                    "IsAppliedReadFilter", Enabled);
                ConfigurationHelper.UserConfig.SetConfigurationBool(nodeName,
                    "AreReadItems", IsRead);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при сохранении настроек параметров фильтра по факту прочтения: ", ex);
            }
        }

        /// <summary>
        /// Получает значения переменных из настроек.
        /// </summary>
        /// <param name="nodeName">Название вкладки списка.</param>
        /// <param name="needToApplyDateFilterByDefault">True - если необходимо применить фильтр по-умолчанию, false - иначе.</param>
        public void GetSettings(string nodeName, bool needToApplyDateFilterByDefault)
        {
            try
            {
                Enabled = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName,
                    "IsAppliedReadFilter", false);
                IsRead = ConfigurationHelper.UserConfig.GetConfigurationBool(nodeName,
                    "AreReadItems", false);

                if (IsRead)
                {
                    Enabled = false;
                    IsRead = false;
                }
            }

            catch (Exception ex)
            {
                log.Error("Ошибка при чтении настроек параметров фильтра по факту прочтения: ", ex);
            }
        }
#pragma warning restore 1591
    }
}
