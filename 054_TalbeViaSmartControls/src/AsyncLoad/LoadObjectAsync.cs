/*
 * Adapts loading of a displayed document to the AsyncLoadWrapper pattern, holding the document,
 * load schema and constraint until the wrapper calls Do.
 */
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.AsyncLoad
{
    class LoadObjectAsync : AsyncLoadWrapper
    {
        #region Data

        private IDocumentViewDocument _displayedObject;

        /// <summary>
        /// Load Schema
        /// </summary>
        private LoadSchema _loadSchema;

        private Repository.IConstraint _constraint;

        #endregion

        #region Constructor

        public LoadObjectAsync( IDocumentViewDocument displayedObject, LoadSchema loadSchema, Repository.IConstraint constraint )
        {
            _displayedObject = displayedObject;
            _constraint = constraint;
            _loadSchema = loadSchema;
        }

        #endregion


        /// <summary>
        /// Forwards the wrapper's callback and state to the document's Load together with the
        /// stored schema and constraint, so completion is reported through them.
        /// </summary>
        protected override void Do( System.EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState )
        {
            _displayedObject.Load( _loadSchema, _constraint, false, asyncCallback, asyncState );
        }
    }
}
