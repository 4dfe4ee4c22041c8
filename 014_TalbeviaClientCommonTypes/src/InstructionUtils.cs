using System;
using System.Collections.Generic;

using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;
namespace Talbevia.Client.CommonTypes
{
    public static class InstructionUtils
    {

        /// <summary>
        /// Folder IDs that IsArchiveInstructionType treats as archive types. Each one must also be
        /// returned by DetermineBaseFolderID, or no type will ever match it.
        /// </summary>
        private static readonly HashSet<int> _archiveFoldersIDs = new HashSet<int>
                                                                      {
                                                                          2107, 2108, 2109, 2110, 2111,
                                                                          2106,
                                                                          2174
                                                                      };

        /// <summary>
        /// Определяет идентификатор папки поручений по ее типу
        /// </summary>
        /// <param name="folderType">папки поручений</param>
        /// <returns>идентификатор папки поручений</returns>
        public static int DetermineBaseFolderID(InstructionType folderType)
        {
            // Types with no case keep 0. IsArchiveInstructionType uses 0 to mean "unknown type".
            int folderID = 0;
            switch (folderType)
            {
                // This mapping must stay the inverse of DetectPredefinedFolderType for every type
                // listed here. A change on one side without the other breaks the round trip
                // between folder ID and type.
                case InstructionType.MyKeeping:
                    folderID = 1999;
                    break;
                case InstructionType.MonitoringOwner:
                    folderID = 2101;
                    break;
                case InstructionType.MonitoringContents:
                    folderID = 2102;
                    break;
                case InstructionType.OutCtrlOwner:
                    folderID = 2103;
                    break;
                case InstructionType.OutCtrlContents:
                    folderID = 2104;
                    break;
                case InstructionType.OutNoCtrl:
                    folderID = 2105;
                    break;
                case InstructionType.OutgoingProjects:
                    folderID = 2173;
                    break;
                case InstructionType.InCtrlUser:
                    folderID = 2100;
                    break;
                case InstructionType.InCtrlExecESD:
                    folderID = 2107;
                    break;
                case InstructionType.InCtrlSign:
                    folderID = 2108;
                    break;
                case InstructionType.InCtrlApproveInstruction:
                    folderID = 2109;
                    break;
                case InstructionType.InCtrlApproveGeneral:
                    folderID = 2110;
                    break;
                case InstructionType.InCtrlSignEDS:
                    folderID = 2111;
                    break;
                case InstructionType.InCtrlNO:
                    folderID = 2106;
                    break;
                case InstructionType.IngoingProjectPreparatory:
                    folderID = 2174;
                    break;
            }
            return folderID;
        }

        /// <summary>
        /// Определяет тип папки поручений по ее идентификатору
        /// </summary>
        /// <param name="folderId">идентификатор папки поручений</param>
        /// <param name="folderType">тип папки поручений</param>
        /// <returns>true, если удалось определить тип папки поручений. Иначе false</returns>
        public static bool DetectPredefinedFolderType(long folderId, out InstructionType folderType)
        {
            // Inverse of DetermineBaseFolderID, plus the Preparatory folder IDs, which map to one
            // shared type with no single base folder.
            switch (folderId)
            {
                case 1999:
                    // определим тип папки "Мои поручения"
                    folderType = InstructionType.MyKeeping;
                    return true;
                case 2101:
                    // определим тип папки "Контроль-Состоящие на контроле-По исполнителям"
                    folderType = InstructionType.MonitoringOwner;
                    return true;
                case 2102:
                    // определим тип папки "Контроль-Состоящие на контроле-По содержанию"
                    folderType = InstructionType.MonitoringContents;
                    return true;
                case 2103:
                    // определим тип папки "Контроль-Исходящие на контроле-По исполнителям"
                    folderType = InstructionType.OutCtrlOwner;
                    return true;
                case 2104:
                    // определим тип папки "Контроль-Исходящие на контроле-По содержанию"
                    folderType = InstructionType.OutCtrlContents;
                    return true;
                case 2105:
                    // определим тип папки "Поручения без контроля"
                    folderType = InstructionType.OutNoCtrl;
                    return true;
                case 2173:
                // определим тип папки "Проекты исходящих"
                    folderType = InstructionType.OutgoingProjects;
                    return true;
                case 2100:
                    // определим тип папки "Контролируемые задачи"
                    folderType = InstructionType.InCtrlUser;
                    return true;
                case 2107:
                    // определим тип папки "Контроль-Входящие на контроле-На отметке о выполнении Эл.дела-Обычные"
                    folderType = InstructionType.InCtrlExecESD;
                    return true;
                case 2108:
                    // определим тип папки "Контроль-Входящие на контроле-На отметке о выполнении Эл.дела-Усиленные"
                    folderType = InstructionType.InCtrlSign;
                    return true;                    
                case 2109:
                    // определим тип папки "На утверждении-Директивного документа"
                    folderType = InstructionType.InCtrlApproveInstruction;
                    return true;
                case 2110:
                    // определим тип папки "На утверждении-Общего документа"
                    folderType = InstructionType.InCtrlApproveGeneral;
                    return true;
                case 2111:
                    // определим тип папки "Контроль-Входящие на контроле-На подписании и регистрации ЭПД"
                    folderType = InstructionType.InCtrlSignEDS;
                    return true;
                case 2106:
                    // определим тип папки "Контроль-Входящие на контроле-Документы не содержащие запроса"
                    folderType = InstructionType.InCtrlNO;
                    return true;
                case 2174:
                    // определим тип папки "Проекты входящих"
                    folderType = InstructionType.IngoingProjectPreparatory;
                    return true;
                // Many folder IDs map to Preparatory. This type has no case in
                // DetermineBaseFolderID, so IsArchiveInstructionType throws for it.
                case 2162:
                case 2163:
                case 2164:
                case 2165:
                case 2166:
                case 2167:
                case 2168:
                case 2169:
                case 2170:
                case 2171:
                case 2172:
                case 2175:
                case 2176:
                case 2177:
                case 2178:
                case 2179:
                    folderType = InstructionType.Preparatory;
                    return true;
                default:
                    break;
            }
            // The out parameter must be assigned on every path. MyKeeping is only a filler here,
            // so callers must check the false result first.
            folderType = InstructionType.MyKeeping;
            return false;
        }
        /// <summary>
        /// Строит ограничение для запроса на получение непросмотренных объектов
        /// </summary>
        /// <param name="repositoryManager">репозитарий</param>
        /// <param name="entityName">имя сущности</param>
        /// <returns>ограничение для запроса на получение непросмотренных объектов</returns>
        public static IConstraint BuildUnreadObjectsConstraint(IRepositoryManager repositoryManager,
                                                         string entityName)
        {
            // Builds "ID NOT IN (the Object reference of USERVIEWEDOBJECT)", which selects records
            // that no entry marks as viewed. The rows are not filtered by user here.
            IEntity entity = repositoryManager.GetEntity(entityName);
            IAttribute attributeID = entity.GetAttribute("ID");
            IEntity userViewedObjectEntity = repositoryManager.GetEntity("USERVIEWEDOBJECT");
            IAttribute userViewedObjectAttribute = userViewedObjectEntity.GetReference("Object");
            InQueryConstraint inConstraint = new InQueryConstraint(attributeID, userViewedObjectEntity, userViewedObjectAttribute);
            return new NotConstraint(inConstraint);
        }

        public static bool IsArchiveInstructionType(InstructionType type)
        {
            // Throws for any type that DetermineBaseFolderID does not map, Preparatory included,
            // so the caller does not get a silent false.
            var baseFolderID = DetermineBaseFolderID(type);
            if (baseFolderID == 0)
            {
                throw new ArgumentException("Не удалось определить идентификатор типа поручения: type=" + type);
            }
            return _archiveFoldersIDs.Contains(baseFolderID);
        }
    }
}
