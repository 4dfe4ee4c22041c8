/*
 * User variant of the consolidated folder strategy. It inherits the filter lookup and read-node
 * filling unchanged and adds only its own logger.
 */
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.InstructionFolderStrategy
{
    class ConsolidatedUserInstructionFolderStrategy : ConsolidatedInstructionFolderStrategy
    {
        public ConsolidatedUserInstructionFolderStrategy(InstructionFolder folder):base(folder)
        {
        }

        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
