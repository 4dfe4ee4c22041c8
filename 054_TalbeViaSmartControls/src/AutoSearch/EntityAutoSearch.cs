/*
 * Exposes an entity-oriented auto-search by wrapping a VocabularyAutoSearch and forwarding its
 * events, popup, data source, search control and limits to it. Entity names are passed in when the
 * wrapper is created and can be replaced later; reads map the wrapped object's vocabulary names
 * back to entity names. The shorter constructors fill in MaxItems, mode and filter from
 * AutoSearchConfig.Default or null.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls.AutoSearch
{
	public class EntityAutoSearch : IEntityAutoSearch
	{
        private readonly VocabularyAutoSearch _vocabularyAutoSearch;

		public event EventHandler StartSearching
		{
			add { _vocabularyAutoSearch.StartSearching += value; }
			remove { _vocabularyAutoSearch.StartSearching -= value; }
		}

		public void StopSearch()
		{
			_vocabularyAutoSearch.StopSearch();
		}

		public bool PopupIsOpen
		{
			get
			{
				return Popup != null && Popup.IsOpen;
			}
		}

	    public event EventHandler<AutoSearchSelectionEventArgs> PopupItemSelected
		{
	        add { _vocabularyAutoSearch.PopupItemSelected += value; }
		    remove { _vocabularyAutoSearch.PopupItemSelected -= value; }
		}

		public IPopupContainer Popup
		{
			get { return _vocabularyAutoSearch.Popup; }
		}

		public IAutoSearchDataSource DataSource
		{
			get { return _vocabularyAutoSearch.DataSource; }
		}

		public ISearchableControl SearchControl
		{
			get { return _vocabularyAutoSearch.SearchControl; }
		}
        /// <summary>
        /// Not read or raised anywhere in this class.
        /// </summary>
        public EventHandler VocabularyAutoSearchStartSearching { get; set; }

        public EntityAutoSearch(
			 IList<string> entityNames,
			 ISearchableControl searchableControl,
			 IPopupContainer container,
			 int maxItemsCount,
			 IAutoSearchFilter externalFilter,
             AutoSearchMode mode,
             ICustomFilter filter)
        {
            // The setter runs before the wrapped object exists, so its null check makes this a
            // no-op; the names reach the wrapped object through its constructor on the next line.
            EntityNames = entityNames;

            _vocabularyAutoSearch = new VocabularyAutoSearch(entityNames, searchableControl, container, maxItemsCount, externalFilter, mode, filter, true);
        }

        public EntityAutoSearch(
			IList<string> entityNames,
			ISearchableControl searchableControl,
			IPopupContainer container,
			int maxItemsCount,
			IAutoSearchFilter externalFilter)
            : this(entityNames, searchableControl, container, maxItemsCount, externalFilter, AutoSearchConfig.Default.Mode, null)
		{
		}

        public EntityAutoSearch(
            IList<string> entityNames,
            ISearchableControl searchableControl,
            IPopupContainer container,
            IAutoSearchFilter externalFilter)
            : this(entityNames, searchableControl, container, AutoSearchConfig.Default.MaxItems, externalFilter)
        {
        }

        public EntityAutoSearch(
			IList<string> entityNames,
			ISearchableControl searchableControl,
			IPopupContainer container)
            : this(entityNames, searchableControl, container, AutoSearchConfig.Default.MaxItems, null)
		{
		}

		public void Detach()
		{
            _vocabularyAutoSearch.Detach();
		}

        public int MinTextLength
        {
            get { return _vocabularyAutoSearch.MinTextLength; }
            set { _vocabularyAutoSearch.MinTextLength = value; }
        }

	    public int MaxItems
	    {
	        get { return _vocabularyAutoSearch.MaxItems; }
	    }

		/// <summary>
		/// The getter is derived on each read from the wrapped object's current vocabularies, so it
		/// returns a new mapped list, not the one that was assigned.
		/// </summary>
		public IList<string> EntityNames
		{
            get
            {
                return VocabulariesLists.Instance.GetVocabularyEntityNames(_vocabularyAutoSearch.VocabularyNames);
			}
			set
			{
                // Guards the call made during construction, before the wrapped object is assigned.
                if (_vocabularyAutoSearch == null)
                {
                    return;
                }

                _vocabularyAutoSearch.UpdateVocabularies(value);
			}
		}

        /// <summary>
        /// Forwards to the wrapped object's id-and-text exclusion list, which it keeps for excluded
        /// items.
        /// </summary>
        public List<KeyValuePair<Guid, string>> ExceptItems
	    {
	        get { return _vocabularyAutoSearch.ExceptItemsIds; }
            set { _vocabularyAutoSearch.ExceptItemsIds = value; }
	    }

		public void Dispose()
		{
			if (_vocabularyAutoSearch != null)
			{
				_vocabularyAutoSearch.Dispose();
			}
		}
	}
}
