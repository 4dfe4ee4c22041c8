/*
 * A presenter that attaches to an IObjectList through ConnectToList and detaches through
 * DisconectList, exposing the list as DisplayedList. While attached, it refreshes focus and
 * selection, removes rows by ID and returns the selected object. Dispose(bool) sits alongside
 * IDisposable.Dispose.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ISelectionFocusStorePresenter : IDisposable
    {
        IObjectList DisplayedList { get; }

        void ConnectToList(IObjectList list);

        void RefreshFocusAndSelection(bool afterDisplayData);
        void DeleteRows(IEnumerable<long> objIDs);
        void DisconectList();
        void Dispose(bool isDisposing);
        IDocumentViewDocument GetSelectedObject();
    }
}
