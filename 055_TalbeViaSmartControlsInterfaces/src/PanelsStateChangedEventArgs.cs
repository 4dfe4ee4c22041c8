/*
 * Reports which panels of a files tab are visible after their state changes; it does not derive
 * from EventArgs.
 */
namespace TalbeVia.SmartControls.Interfaces
{
    public class PanelsStateChangedEventArgs
    {
        public PanelsStateChangedEventArgs(FilesTabVisiblePanels visiblePanels)
        {
            VisiblePanels = visiblePanels;
        }

        public FilesTabVisiblePanels VisiblePanels { get; private set; }
    }
}
