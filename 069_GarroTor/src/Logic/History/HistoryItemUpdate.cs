/*
 * Reverses a page edit by swapping the page's current image with the stored one, so Undo and Redo
 * run the same swap.
 */
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.History
{
    internal class HistoryItemUpdate : HistoryItem
    {
        public HistoryItemUpdate(int page, IImageHandle handle) : base(page, handle)
        {
        }

        private void SwapChanges(IImageProcessing processing)
        {
            // Clone before deleting so the replaced image survives; keeping it in ImageHandle lets
            // the next swap restore it.
            IImageHandle temp = processing.ClonePage(Page);
            processing.DeletePage(Page);
            processing.InsertPage(Page, ImageHandle);
            ImageHandle = temp;
        }

        internal override int[] Undo(IImageProcessing processing)
        {
            SwapChanges(processing);
            return new[] { Page};
        }

        internal override int[] Redo(IImageProcessing processing)
        {
            SwapChanges(processing);
            return new[] { Page };
        }
    }
}
