/*
 * Attaches a tree menu handler to a grouped grid, its vocabulary list and a window manager, and
 * detaches it through Unregister.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.VocabularyControl
{
    public interface ITreeMenuHandler
    {
        void Register(ObjectListGroupedGridView groupedGrid, IObjectList vocabulary,
                      IActualWindowManager windowManager);
        void Unregister();
    }
}
