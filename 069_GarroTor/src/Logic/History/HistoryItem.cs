/*
 * Abstract base for one recorded edit: it holds a page number and image handle, and subclasses
 * implement Undo and Redo, each returning an int array.
 */
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.History
{
    internal abstract class HistoryItem
    {
        public int Page { get; protected set; }
        public IImageHandle ImageHandle { get; protected set; }

        protected HistoryItem(int page, IImageHandle handle)
        {
            Page = page;
            ImageHandle = handle;
        }

        internal abstract int[] Undo(IImageProcessing processing);

        internal abstract int[] Redo(IImageProcessing processing);
    }
}
