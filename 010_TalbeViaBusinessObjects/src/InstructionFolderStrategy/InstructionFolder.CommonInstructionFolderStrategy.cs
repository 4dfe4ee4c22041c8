/*
 * Fills in new rows for instruction-folder lists. The base strategy first builds the row with
 * default attributes. Rows for lists other than INSTRUCTIONFOLDERS are returned unchanged, and
 * only INSTRUCTIONFOLDERS rows get a localized default Name and an empty Comments value. The user
 * variant inherits this behaviour unchanged and adds only its own logger.
 */
using System.Data;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects.InstructionFolderStrategy
{
    class CommonInstructionFolderStrategy : InstructionFolder.InstructionFolderStrategyBase
    {
        public CommonInstructionFolderStrategy(InstructionFolder folder):base(folder)
        {
        }

        public override DataRow CreateObjectRow(string listName, CompoundKey key, IEntity entity)
        {
            log.Debug(@"Метод CreateObjectRow, вход");
            //создать объект с атрибутами по умолчанию - генерируется в один проход	
            var res = base.CreateObjectRow(listName, key, entity);

            // The list name decides whether the extra defaults apply, so rows for nested lists
            // keep only the base defaults.
            if (listName != @"INSTRUCTIONFOLDERS")
            {
                log.Debug(@"Метод CreateObjectRow, выход, новый объект не является проектом документа");
                return res;
            }

            //заполняем "нетривиальные" атрибуты
            res["Name"] = TalbeViaResourceManager.Instance.GetString(@"FormsGroup", @"NewDocument");
            // Comments is set to an empty string rather than left at the base default.
            res["Comments"] = string.Empty;
            log.Debug(@"Метод CreateObjectRow, выход");
            return res;
        }

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    class CommonUserInstructionFolderStrategy : CommonInstructionFolderStrategy
    {
        public CommonUserInstructionFolderStrategy(InstructionFolder folder):base(folder)
        {
        }

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
