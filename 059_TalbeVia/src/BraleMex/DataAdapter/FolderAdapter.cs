/*
 * Builds FolderInfo from rows, mapping the parent and creation columns, and marks every result as
 * a user folder.
 */
using System;
using TalbeVia.WebServices.Server.Interfaces;
using System.Data;

namespace BraleMex.DataAdapter
{
    public class FolderAdapter : CommonAdapter<FolderInfo>
    {
        public FolderAdapter()
        {
            AddMapping("ParentID", "ParentFolderID");
            AddMapping("CreateDateTime", "CreatedDateTime");
        }

        public override FolderInfo CreateFromRow(DataRow row)
        {
            FolderInfo folder = base.CreateFromRow(row);
            // Type is set after the base build, so it overrides whatever the row supplied.
            folder.Type = FolderType.User;
            return folder;
        }
    }
}
