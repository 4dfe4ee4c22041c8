/*
 * Gives business objects a default drag-and-drop behaviour that accepts nothing. A drag-over sets
 * no effect, a drop returns none, and both context-menu fillers add no items, so a derived class
 * overrides only what it supports. The class also holds two pieces of state for derived classes: a
 * dictionary of data in process, and a list of modifiable lists. That list is filled by the
 * FillModifiableLists hook the first time ModifiableLists is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using Talbevia.Client.CommonTypes;
using Talbevia.Client.CommonTypes.Connection;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

using TalbeVia.Common.Interfaces.CommonTypes.Batches;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Base.Batches;
using TalbeVia.BusinessObjects.Utils;


namespace TalbeVia.BusinessObjects.Base
{
    public abstract class DataIntegratorImpl : ObjectListSupplierEx, IDataIntegrator
    {
        /// <summary>
        /// Exposed only through DataInProcess, so derived classes share one dictionary per
        /// instance.
        /// </summary>
        readonly Hashtable _dataInProcessColl = new Hashtable();
        /// <summary>
        /// Filled lazily by the ModifiableLists getter, not in the constructors.
        /// </summary>
        readonly ArrayList _modifiableListsColl = new ArrayList();

        protected DataIntegratorImpl(DataRow objectData)
            : base(objectData)
        { }

        protected DataIntegratorImpl(DataRow objectData, bool initializeObject)
            : base(objectData, initializeObject)
        { }

        protected DataIntegratorImpl(long objectID)
            : base(objectID)
        { }

        protected DataIntegratorImpl(long objectID, bool initializeObject)
            : base(objectID, initializeObject)
        { }

        protected System.Collections.IDictionary DataInProcess
        {
            get { return _dataInProcessColl; }
        }
        protected System.Collections.ICollection ModifiableLists
        {
            get
            {
                // The emptiness test is the only "already filled" flag. If the override adds
                // nothing, the hook runs again on every read.
                if (_modifiableListsColl.Count == 0)
                    FillModifiableLists(_modifiableListsColl);
                return _modifiableListsColl;
            }
        }

        #region IDataIntegrator Members

        public virtual void OnDataDragOver(DragEventArgs e,
                                           IDocumentViewDocument sourceFolder,
                                           IWindowInfo owner
            )
        {
            // Clearing the effect makes the cursor show that nothing can be dropped here unless a
            // derived class allows it.
            e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Reports that no drop took place. The updateView callback is never invoked here.
        /// </summary>
        public virtual DragDropEffects OnDataDragDrop(
                                                      DragEventArgs e,
                                                      UpdateViewHandler updateView,
                                                      IWindowInfo owner
            )
        {
            return DragDropEffects.None;
        }

        public virtual void FillDropContextMenu(IMenuBuilder menuBuilder,
                                                DragEventArgs e,
                                                UpdateViewHandler updateView,
                                                IWindowInfo owner
            )
        {
        }

        public virtual void FillDropContextMenu(IMenuBuilder menuBuilder,
                                                DragEventArgs e,
                                                ItemViewHandler updateView,
                                                IWindowInfo owner
            )
        {
        }

        /// <summary>
        /// Hook that receives the backing list; whatever the override adds is what ModifiableLists
        /// returns.
        /// </summary>
        protected virtual void FillModifiableLists(ArrayList lists)
        {
        }
        #endregion

        #region ModifiableListInfo struct
        /// <summary>
        /// Pairs a list name with the drag-and-drop actions allowed on it.
        /// </summary>
        protected struct ModifiableListInfo
        {
            #region Fields
            public DragDropEffects AllowedActions;
            public String ListName;
            #endregion
        }
        #endregion

    }
}
