using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.WebServices.Server.Interfaces;

namespace BraleMex.Folders
{
    public static partial class Folder
    {
        /// <summary>
        /// Системные папки переписки: корневые MailRoot и ArchiveRoot, с withSubFolders - и
        /// системные папки под ними (папки, в которых пользователь заводит свои).
        /// </summary>
        public static List<FolderInfo> GetListSystemFolder(bool withSubFolders)
        {
            var result = GetSubSystemFolder(0, true).ToList();
            if (withSubFolders)
                result.AddRange(result.SelectMany(root => GetSubSystemFolder(root.ID, false)).ToList());
            return result;
        }

        /// <summary>
        /// Описание системной папки с этим ID или null, если папка не системная.
        /// </summary>
        public static FolderInfo GetSystemFolder(int folderID)
        {
            return GetListSystemFolder(true).FirstOrDefault(x => x.ID == folderID);
        }

        /// <summary>
        /// Папка (первая строка таблицы INSTRUCTIONFOLDER) создана этим пользователем (CreatorID).
        /// </summary>
        public static bool IsMyFolder(int userID, DataTable folderTable)
        {
            return folderTable.Rows[0].AsInt("CreatorID") == userID;
        }
    }
}
