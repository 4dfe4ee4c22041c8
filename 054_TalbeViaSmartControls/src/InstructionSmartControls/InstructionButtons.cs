using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using DevExpress.XtraBars;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;

using log4net;


namespace TalbeVia.SmartControls.InstructionSmartControls
{
    /// <summary>
    /// Builds toolbar buttons for creating or forwarding instructions by type, and buttons for
    /// opening an instruction's attached files.
    /// </summary>
    public static class InstructionButtons
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Стартовый номер для генерации кнопок вариантов поручений.
        /// </summary>
        public enum ButtonIdIndexes
        {
            /// <summary>
            /// создание поручений в окне документа
            /// </summary>
            MwCreate = 1000000,

            /// <summary>
            /// пробрасывание поручений в окне документа
            /// </summary>
            MwForward = 2000000,

            /// <summary>
            /// создание поручений в папке документа
            /// </summary>
            MwDocCreateInstr = 3000000,

            /// <summary>
            /// команды выбора периода дат
            /// </summary>
            InstrTabPeriod = 4000000,

            /// <summary>
            /// пробрасывание поручения из вкладки "справочник поручений"
            /// </summary>
            InstrTabForward = 5000000,

            /// <summary>
            /// создание поручения на основе карточки документа
            /// </summary>
            DocCardCreate = 6000000,

            /// <summary>
            /// создание поручения на основе карточки документа (во вкладке "Справочник поручений")
            /// </summary>
            DocCardCreate2 = 7000000
        }

        /// <summary>
        /// Очищает кнопки поручений на панели инструментов.
        /// </summary>
        /// <param name="container">Группа кнопок.</param>
        /// <param name="lincsPosition">Количество первый кнопок поручений, которые не затрагиваются.</param>
        public static void ClearLinks(BarLinkContainerItem container, int lincsPosition)
        {
            // Nothing is removed when the container has one link or none, even if lincsPosition is
            // 0. Otherwise links from lincsPosition to the end are disposed, last first.
            if (container.ItemLinks.Count > 1)
            {
                for (int i = container.ItemLinks.Count - 1; i >= lincsPosition; i--)
                {
                    container.ItemLinks[i].Dispose();
                }
            }
        }
        
        /// <summary>
        /// Проверяет и обновляет кнопки пробрасывания поручения в соответствии с типом исходного поручения.
        /// </summary>
        /// <remarks>
        /// В соответствии с типом поручения определяется, следует ли использовать специальный набор типов пробрасываемых поручений.
        /// </remarks>
        /// <param name="container">Контейнер кнопок.</param>
        /// <param name="itemClickHandler">Обработчик события Click для кнопок.</param>
        /// <param name="manager">BarManager.</param>
        /// <param name="idStartIndex">Стартовый номер для генерации Id кнопок.</param>
        /// <param name="appServices">Провайдер сервисов.</param>
        /// <param name="instrTypeID">ID типа исходного поручения.</param>
        public static void CheckInstructionTypeForwardButtons(IBarItem container, ItemClickEventHandler itemClickHandler, object manager,
                                                              ButtonIdIndexes idStartIndex, IAppServicesProvider appServices, Guid instrTypeID)
        {
            bool useMainMenu = false;

            // A type whose RedirectAsControl is "+" limits forwarding to the Task group.
            // Otherwise Notice and Task are both offered.
            var cur = ((IObjectListBase)VocabulariesLists.Instance["INSTRUCTIONTYPES"])[instrTypeID];
            if (cur != null)
            {
                useMainMenu = cur.Attr<string>("RedirectAsControl", true) == "+";
            }

            var types = Instruction.GetAvailableTypes(Instruction.InstructionTypesAvailabilityMode.Default,
                useMainMenu ? Instruction.InstructionTypesGroup.Task : (Instruction.InstructionTypesGroup.Notice | Instruction.InstructionTypesGroup.Task));
            // When no types come back, the existing buttons are left as they are.
            if (types == null)
                return;

            // Keeps the first link at index 0 and removes the rest before adding the buttons
            // again.
            for (int i = container.ItemLinks.Count - 1; i > 0; i--)
                container.ItemLinks.RemoveAt(i);           


            AddButtons(types, container, itemClickHandler, manager, idStartIndex, appServices);            
        }

        /// <summary>
        /// Добавляет кнопки для создания новых поручений.
        /// </summary>
        /// <param name="mode">Режим доступности типов.</param>
        /// <param name="groups">Какие типы поручений выбирать.</param>
        /// <param name="container">Контейнер кнопок.</param>
        /// <param name="itemClickHandler">Обработчик события Click для кнопок.</param>
        /// <param name="manager">BarManager.</param>
        /// <param name="idStartIndex">Стартовый номер для генерации Id кнопок.</param>
        /// <param name="appServices">Провайдер сервисов.</param>
        public static void Add(Instruction.InstructionTypesAvailabilityMode mode, Instruction.InstructionTypesGroup groups, BarSubItem container, ItemClickEventHandler itemClickHandler,
                           BarManager manager, ButtonIdIndexes idStartIndex, IAppServicesProvider appServices)
        {
            var types = Instruction.GetAvailableTypes(mode, groups);

            // The BarSubItem is wrapped so it can go through the shared IBarItem path.
            AddButtons(types, new SubBarItem(container), itemClickHandler, manager, idStartIndex, appServices);
        }

        /// <summary>
        /// Добавляет кнопки для создания новых поручений.
        /// </summary>
        /// /// <param name="mode">Режим доступности типов.</param>
        /// <param name="groups">Какие типы поручений выбирать.</param>
        /// /// <param name="container">Контейнер кнопок.</param>
        /// <param name="itemClickHandler">Обработчик события Click для кнопок.</param>
        /// <param name="manager">BarManager.</param>
        /// <param name="idStartIndex">Стартовый номер для генерации Id кнопок.</param>
        /// <param name="appServices">Провайдер сервисов.</param>
        public static void Add(Instruction.InstructionTypesAvailabilityMode mode, Instruction.InstructionTypesGroup groups, IBarItem container, ItemClickEventHandler itemClickHandler,
                                              IBarManagerSafe manager, ButtonIdIndexes idStartIndex, IAppServicesProvider appServices)
        {
            var types = Instruction.GetAvailableTypes(mode, groups);

            AddButtons(types, container, itemClickHandler, manager, idStartIndex, appServices);
        }

        /// <summary>
        /// Добавляет кнопки для создания/пробрасывания поручений.
        /// </summary>
        /// <param name="instructionTypes">Данные типов новых поручений</param>
        /// <param name="container">Контейнер кнопок.</param>
        /// <param name="itemClickHandler">Обработчик события Click для кнопок.</param>
        /// <param name="manager">BarManager.</param>
        /// <param name="idStartIndex">Стартовый номер для генерации Id кнопок.</param>
        /// <param name="appServices">Провайдер сервисов.</param>
        private static void AddButtons(Dictionary<string, DataRow[]> instructionTypes,
                                       IBarItem container,
                                       ItemClickEventHandler itemClickHandler,
                                       object manager,
                                       ButtonIdIndexes idStartIndex, 
                                       IAppServicesProvider appServices)
        {
            log.DebugFormat("AddButtons: вход, idStartIndex={0}", idStartIndex);
            if (instructionTypes == null)
            {
                log.Debug("AddButtons: выход, нет типы поручений не переданы");
                return;
            }
                

            // This map is shared through appServices and keyed by container name. It records where
            // each container's notice buttons start and end.
            var noticeGroupIndexes = appServices.NoticeGroupIndexes;

            DataRow[] instruction;
            // The dictionary is keyed by the filter expression. Instructions are added first, so
            // the notice range begins after them.
            if (instructionTypes.TryGetValue("'+' = UseControl", out instruction) && instruction.Length > 0)
            {
                log.DebugFormat("AddButtons, добавляем поручения #{0}", instruction.Length);
                AddButtonsGroup(container, instruction, "'+' = UseControl", itemClickHandler, manager, idStartIndex);
            }

            DataRow[] notice;
            if (instructionTypes.TryGetValue("'-' = UseControl", out notice) && notice.Length > 0)
            {
                log.DebugFormat("AddButtons, добавляем уведомления #{0}", notice.Length);
                // Taken before adding, so the stored pair is start and exclusive end. For example,
                // 3 links followed by 2 added buttons gives {3, 5}. Only the latest range recorded
                // for a container name is kept.
                int ntFrom = container.ItemLinks.Count;
                AddButtonsGroup(container, notice, "'-' = UseControl", itemClickHandler, manager, idStartIndex);

                if (!FindBarItem(container.Name, noticeGroupIndexes))
                {
                    noticeGroupIndexes.Add(container.Name, new[] { ntFrom, container.ItemLinks.Count });
                }
                else
                {
                    noticeGroupIndexes[container.Name] = new[] { ntFrom, container.ItemLinks.Count };
                }
            }

            log.Debug("AddButtons: выход");
        }

        /// <summary>
        /// Возвращает диаметона начало и окончания для уведомлений
        /// </summary>
        /// <param name="barItemName">Имя баритема</param>
        /// <param name="noticeGroup">коллекция с начало и оканчанием для уведомлений</param>		
        /// <returns></returns>
        private static int[] FindBarItemValue(string barItemName, IDictionary<string, int[]> noticeGroup)
        {
            // Returns null when the name has no recorded range.
            int[] array;
            noticeGroup.TryGetValue(barItemName, out array);
            return array;
        }

        /// <summary>
        /// Возвращает есть ле баритем а коллекции
        /// </summary>
        /// <param name="barItemName">Имя баритема</param>
        /// <param name="noticeGroup">коллекция с начало и оканчанием для уведомлений</param>
        /// <returns></returns>
        private static bool FindBarItem(string barItemName, IDictionary<string, int[]> noticeGroup)
        {
            return noticeGroup.ContainsKey(barItemName);
        }


        /// <summary>
        /// Добавляет кнопки определенного типа (поручения/уведомления).
        /// </summary>
        /// <param name="container">Контейнер кнопок.</param>
        /// <param name="buttonsData">Данные по кнопкам для добавления</param>
        /// <param name="kind">Тип кнопок для добавления.</param>
        /// <param name="itemClickHandler">Обработчик события Click для кнопок.</param>
        /// <param name="barManager">BarManager.</param>
        /// <param name="idStartIndex">Стартовый номер для генерации Id кнопок.</param>
        private static void AddButtonsGroup(IBarItem container, DataRow[] buttonsData, string kind,
                                            ItemClickEventHandler itemClickHandler, object barManager,
                                            ButtonIdIndexes idStartIndex)
        {
            log.Debug("AddButtonsGroup, вход");
            int groupStart = container.ItemLinks.Count;
            // barManager must be a BarManager or an IBarManagerSafe. Any other type fails the
            // cast.
            var manager = barManager as BarManager ??
                          ((IBarManagerSafe) barManager).Manager;

            foreach (DataRow row in buttonsData)
            {
                if (row["ReportFlag"].ToString() == "+") // Только поручения! Уведомления по определению реализуются на сервере
                    continue;

                var guid = GuidHelper.GetGuid(row["ID"]);
                // IDs are negative and offset by the context base. For example, if ConvertToInt
                // gives 42 and the base is MwForward, the ID is -2000042.
                var id = -(GuidHelper.ConvertToInt(guid) + (int) idStartIndex);

                // A button already registered under this ID is linked again instead of being
                // created. It keeps its earlier click handler, and itemClickHandler is not
                // attached a second time.
                var existingItem = manager.Items.FindById(id);
                if (existingItem != null)
                {
                    container.ItemLinks.Add(existingItem);
                    continue;
                }

                string caption = row["Name"].ToString();

                var item = new BarButtonItem(manager, caption)
                               {
                                   Id = id,
                                   Name = kind + container.Name + guid,
                                   Tag = guid,
                                   Visibility = BarItemVisibility.Always,
                                   Enabled = true
                               };
                item.ItemClick += itemClickHandler;
                
                log.DebugFormat("AddButtonsGroup, новый барайтем Id={0}, Name=[{1}], Tag={2}", 
                    item.Id, item.Name, item.Tag);
                container.ItemLinks.Add(item);
            }

            // A separator goes before the new group only when something was added and the group is
            // not first in the container.
            if (groupStart != container.ItemLinks.Count && groupStart > 0)
            {
                container.ItemLinks[groupStart].BeginGroup = true;
            }
            else
            {
                log.Debug("AddButtonsGroup, выход, пусто");
                return;
            }

            log.Debug("AddButtonsGroup, выход");
        }

        /// <summary>
        /// Устанавливает видимость группы уведомлений.
        /// </summary>
        /// <param name="container">Группа кнопок уведомлений.</param>
        /// <param name="visibility">true, если группа должна быть видимой, false в противном случае.</param>
        /// <param name="appServices">Провайдер сервисов.</param>
        public static void SetNoticeGroupVisibility(BarSubItem container, bool visibility, IAppServicesProvider appServices)
        {
            var noticeGroupIndexes = appServices.NoticeGroupIndexes;
            // Nothing changes until AddButtons has recorded a range for this container.
            if (noticeGroupIndexes.Count == 0)
                return;
            var index = FindBarItemValue(container.Name, noticeGroupIndexes);
            if (index == null || index.Length == 0)
                return;
            // index[1] is exclusive. Positions past the current link count are skipped, since
            // links may have been removed after the range was recorded.
            for (int i = index[0]; i < index[1]; i++)
            {
                if (container.ItemLinks.Count > i)
                    container.ItemLinks[i].Visible = visibility;
            }
        }     






        /// <summary>
        /// Добавляет кнопки для выбора приложений.
        /// </summary>
        /// <param name="selectedInstruction">Выбранное поручение.</param>
        /// <param name="container">Контейнер кнопок.</param>
        /// <param name="itemClickHandler">Обработчик события Click для кнопок.</param>
        /// <param name="manager">BarManager.</param>
        public static void Add(Instruction selectedInstruction, BarLinkContainerItem container, ItemClickEventHandler itemClickHandler,
                           BarManager manager)
        {
            // Cleared first, so the container shows only this instruction's files. With no files
            // it stays empty.
            container.ItemLinks.Clear();

            if (selectedInstruction.Attachment != null  && selectedInstruction.Attachment.Contains("FILES") &&
                ((ObjectListContainer) selectedInstruction)["FILES"]._GetContent() != null && 
                ((ObjectListContainer) selectedInstruction)["FILES"]._GetContent().Rows.Count > 0)
            {
                DataTable table = ((ObjectListContainer) selectedInstruction)["FILES"]._GetContent();
                foreach (DataRow row in table.Rows)
                {
                    // Direct casts, so a null FileName or FileExtension throws.
                    string fileName = (string)row["FileName"];
                    string fileExtension = (string)row["FileExtension"];
                    Guid fileGuid = GuidHelper.GetGuid(row["ID"]);
                    GuidHelper.GetGuid(row["FileType"]);

                    var im = ImageManager.Instance["FileGroup", fileExtension];
                    // The caption is name plus extension, for example "report" and "pdf" give
                    // "report.pdf". The icon is chosen by extension, and Tag holds the file ID for
                    // the click handler.
                    var item = new BarButtonItem(manager, fileName = fileName + "." + fileExtension, im)
                    {
                        Tag = fileGuid,
                        Visibility = BarItemVisibility.Always,
                        Enabled = true
                    };
                    item.ItemClick += itemClickHandler;
                    container.ItemLinks.Add(item);
                }
            }
        }


    }
}
