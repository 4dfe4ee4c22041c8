/*
 * Refreshes links for new instructions. It first updates the root folder mapped to the New
 * instruction type for the current user, then processes the rules for that instruction type.
 */
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Kernel;
using TalbeVia.Repository;
using TalbeVia.Server.Constants;
using log4net;

namespace TalbeVia.Server.Processing
{
    public sealed class RefreshNewInstructionLinksRequest : Request
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RefreshNewInstructionLinksRequest(IObjectContainer container, DataLayer.IUserData user) : base(container, user)
        {
        }

        public override void Execute()
        {
            InstructionUtils.UpdateFolderOnRead(InstructionMaps.RootFolders[CommonTypes.ServerTypes.InstructionType.New], Container.DataManager, User, true);
            InstructionUtils.ProcessRules(Container.DataManager, User, CommonTypes.ServerTypes.InstructionType.New);
        }
    }
}
