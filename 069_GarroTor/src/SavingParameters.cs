/*
 * Carries a file name, file type and save-dialog flag together.
 */
using System.Windows.Forms;

namespace GarroTor
{
    public class SavingParameters
    {
        public string FileName;
        public Logic.FileType TypeOfFile;
        public bool HideSaveDialog;
	}
}
