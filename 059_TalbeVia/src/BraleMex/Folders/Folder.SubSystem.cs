/*
 * Lists the system folders under a given parent. The mail root yields the mail distribution table
 * IDs and the archive root yields the archive table IDs. Parent 0 with includeRoot yields the two
 * roots themselves, and any other parent yields an empty list. Each distinct ID becomes an enabled
 * folder whose name is the enum name of that ID.
 */
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonConstants;
using TalbeVia.WebServices.Server.Interfaces;

namespace BraleMex.Folders
{
    public static partial class Folder
    {
        /// <summary>
        /// Системные папки переписки, лежащие под корневой папкой: под MailRoot - папки
        /// MailDistributionTable, под ArchiveRoot - папки ArchiveDistributionTable (повторы один раз).
        /// С includeRoot для верхнего уровня (parentFolderID 0) возвращаются сами корневые папки.
        /// </summary>
        public static IEnumerable<FolderInfo> GetSubSystemFolder(int parentFolderID, bool includeRoot)
        {
            IEnumerable<long> ids;
            // Starts as Mail; only the archive branch changes it.
            var type = FolderType.Mail;
            if (parentFolderID == InstructionConstants.RootFolders.MailRoot)
                ids = InstructionConstants.MailDistributionTable;
            else if (parentFolderID == InstructionConstants.RootFolders.ArchiveRoot)
            {
                ids = InstructionConstants.ArchiveDistributionTable;
                type = FolderType.Archive;
            }
            else if (includeRoot && parentFolderID == 0)
                ids = new long[] { InstructionConstants.RootFolders.MailRoot, InstructionConstants.RootFolders.ArchiveRoot };
            else
                ids = new long[0];

            // Distinct drops repeated table entries. At parent 0, MailRoot stays Mail and
            // ArchiveRoot is forced to Archive by the ID check.
            return ids.Distinct().Select(id => new FolderInfo
            {
                ID = (int)id,
                Name = ((InstructionConstants.Folder)id).ToString(),
                ParentFolderID = parentFolderID,
                Type = id == InstructionConstants.RootFolders.ArchiveRoot ? FolderType.Archive : type,
                Enabled = true
            }).ToList();
        }
    }
}
