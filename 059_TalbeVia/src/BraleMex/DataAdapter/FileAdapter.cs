/*
 * Maps file-version rows onto FileInfo. ID becomes FileVersionID, and the Access column feeds the
 * Confidential property through a custom conversion.
 */
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.CommonTypes.Lib;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System.Reflection;

namespace BraleMex.DataAdapter
{
    public class FileAdapter : CommonAdapter<FileInfo>
    {
        public FileAdapter()
        {
            AddMapping("ID", "FileVersionID");
            AddMapping("CreateDateTime", "CreatedDate");
            AddMapping("Access", "Confidential");
            AddMapping("FileExtension", "Extension");
        }

        protected override bool ConvertDataValue(FileInfo obj, PropertyInfo destinationProperty, ref object propertyValue)
        {
            if (destinationProperty.Name == "Confidential")
            {
                // The numeric Access value becomes a bool: only exactly 1000 gives true, and 0 or
                // 999 give false. The base conversion is skipped for this property.
                propertyValue = CommonTools.ConvertToLong(propertyValue) == 1000;
                return true;
            }
            return base.ConvertDataValue(obj, destinationProperty, ref propertyValue);
        }
    }
}
