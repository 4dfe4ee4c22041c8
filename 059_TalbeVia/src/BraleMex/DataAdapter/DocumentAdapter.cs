/*
 * Maps server document columns onto DocumentInfo properties, renaming the ID, creation date and
 * last-edit date columns.
 */
using TalbeVia.WebServices.Server.Interfaces;

namespace BraleMex.DataAdapter
{
    public class DocumentAdapter : CommonAdapter<DocumentInfo>
    {
        public DocumentAdapter()
        {
            AddMapping("ID", "DocumentID");
            AddMapping("CreateDateTime", "CreatedDate");
            AddMapping("LastEditDate", "LastModifiedDate");
        }
    }
}
