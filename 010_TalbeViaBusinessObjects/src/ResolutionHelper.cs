#region Usings

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;

#endregion

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Класс-помощник для работы с резолюциями
    /// </summary>
    public static class ResolutionHelper
    {
        #region Constants

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Public methods

        /// <summary>
        /// Создание новой резолюции
        /// </summary>
        /// <param name="resolutions">Справочник в который будет создана резолюция</param>
        /// <param name="text">Текст резолюции</param>
        /// <param name="owner">Родительская форма</param>
        /// <returns>Созданная в справочнике резолюция</returns>
        public static VocabularyEntry CreateResolution(IWindowInfo owner,
            IModifiableList resolutions, String text)
        {
            if (resolutions == null)
            {
                log.Warn("CreateResolution: Параметр resolutions установлен в null.");
                return null;
            }
            try
            {
                var newSavedItem = resolutions.CreateNewObject() as VocabularyEntry;
                FillResolutionAttributes(resolutions, newSavedItem);
                if (!String.IsNullOrWhiteSpace(text))
                {
                    newSavedItem.Attributes["Text"] = text;
                }
                return newSavedItem;
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при создании резолюции.", ex);
                ResourceMessageBox.ShowError(owner, "errCreateResolution");
                return null;
            }
        }

        /// <summary>
        /// Проверка имени резолюции
        /// </summary>
        /// <param name="name">Имя резолюции</param>
        /// <param name="resolutions">Список всех видов резолюций</param>
        /// <returns>Сообщение об ошибке или null если все ок</returns>
        public static string CheckName(string name, IEnumerable<IBusinessObject> resolutions)
        {
            if (resolutions == null)
            {
                log.Warn("CreateResolution: Параметр resolutions установлен в null.");
                return null;
            }
            if (String.IsNullOrWhiteSpace(name))
            {
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strEmptyResolutionName");
            }
            if (name.Length > 256)
            {
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strLongResolutionName");
            }
            if (resolutions.Any(r => r.Attributes.GetString("Name").Equals(name)))
            {
                return String.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup",
                                                                               "strResolutionWithSameNameExists"), name);
            }
            return null;
        }

        /// <summary>
        /// Проверка текста резолюции
        /// </summary>
        /// <param name="text">Текст резолюции</param>
        /// <returns>Сообщение об ошибке или null если все ок</returns>   
        public static string CheckText(string text)
        {
            if (String.IsNullOrWhiteSpace(text))
            {
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strEmptyResolutionText");
            }
            if (text.Length > 2000)
            {
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "strLongResolutionText");
            }
            return null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Заполнение атриубтов резолюции
        /// </summary>
        /// <param name="objectList">Справочник с резолюциями</param>
        /// <param name="storedObject">Резолюция</param>
        private static void FillResolutionAttributes(IObjectList objectList, ILockable storedObject)
        {
            SetKindIDAttr(storedObject, objectList);
        }

        /// <summary>
        /// Установка вида резолюции
        /// </summary>
        /// <param name="storedObject">Резолюция</param>
        /// <param name="objectList">Справочник с резолюциями</param>
        private static void SetKindIDAttr(ILockable storedObject, IObjectList objectList)
        {
            if (objectList.Name == "MESSAGERESOLUTIONS")
            {
                storedObject.Attributes["KindID"] = 1;
            }
            else if (objectList.Name == "REPORTRESOLUTIONS")
            {
                storedObject.Attributes["KindID"] = 2;
            }
        }

        #endregion
    }
}
