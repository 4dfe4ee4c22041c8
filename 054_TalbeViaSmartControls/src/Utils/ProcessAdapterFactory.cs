/*
 * Picks an adapter for opening a file by its extension. RTF files get the Word adapter, FRD files
 * get the report-window adapter with the given owner, and anything else gets the generic process
 * adapter.
 */
using System.IO;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Utils
{
    public class ProcessAdapterFactory : IProcessAdapterFactory
    {
        public virtual IProcessAdapter Create(IFileAdapter file)
        {
            return Create(null, file);
        }

        public virtual IProcessAdapter Create(IWin32Window owner, IFileAdapter file)
        {
            // The comparison is exact and case-sensitive, so ".RTF" or a null path falls through
            // to the generic adapter.
            if (file.FilePath != null && Path.GetExtension(file.FilePath) == ".rtf")
            {
                return new ProcessWordAdapter(file);
            }
            if (file.FilePath != null && Path.GetExtension(file.FilePath) == ".frd")
            {
                return new ProcessFRAdapter(owner, file);
            }
            return new ProcessAdapter(file);
        }
    }
}
