/*
 * Event data pairing an object list with a stand-alone list that takes its place; both are set
 * once in the constructor and only read afterwards.
 */
using System;

namespace TalbeVia.SmartControls.Interfaces
{
    using BusinessObjects.Interfaces;
    public class StandAloneListSubstitutionEventArgs : EventArgs
    {
        private IObjectList _originalList;
        private IObjectList _standAloneList;

        /// <summary>
        /// Arguments are stored as given, null included.
        /// </summary>
        public StandAloneListSubstitutionEventArgs( IObjectList objectList, IObjectList standAloneList )
        {
            _originalList = objectList;
            _standAloneList = standAloneList;
        }

        public IObjectList OriginalList
        {
            get { return _originalList; }
        }

        public IObjectList StandAloneList
        {
            get { return _standAloneList; }
        }
    }
}
