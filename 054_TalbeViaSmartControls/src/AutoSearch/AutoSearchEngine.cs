/*
 * Drives type-ahead search for a text control, showing matches from an IAutoSearchDataSource in a
 * popup list. Text and focus events from the control bump a timestamp and start a delayed timer,
 * and the timer callback runs a search only if no newer event has happened since. A search first
 * checks a per-query cache, then decides whether it can filter the list it last fetched or must
 * query the data source again. Results are cut to MaxItems with a "has more" flag before they go
 * to the popup. Popup selection and close events reset all search state, and Detach unhooks and
 * disposes the control, popup and data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.BusinessObjects.AutoSearch;
using log4net;

namespace TalbeVia.SmartControls.AutoSearch
{
	public class AutoSearchEngine : IAutoSearch, IDisposable
	{
        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	    /// <summary>
	    /// Shared zero-length result, returned when the data source gives null or when no list has
	    /// been fetched yet.
	    /// </summary>
	    protected static readonly IAutoSearchItem[] Empty = new IAutoSearchItem[0];

        /// <summary>
        /// One cached answer for one trimmed query: the items shown and whether more exist beyond
        /// them.
        /// </summary>
        class SearchResult
        {
            public IList<IAutoSearchItem> Items { get; set; }
            public bool HasMore { get; set; }
        }

		/// <summary>
		/// InitialInput follows every reset, Active means the last search found items, and NotFound
		/// means it found none.
		/// </summary>
		public enum EngineState
		{
			InitialInput,
			Active,
			NotFound
		}

		/// <summary>
		/// Items from the last data source call, sorted by DisplayText; longer queries that extend
		/// _initialText are filtered from this list locally.
		/// </summary>
		private IList<IAutoSearchItem> _initialList;

		/// <summary>
		/// The prefix actually sent to the data source; while it is empty, the next search always
		/// does a full request.
		/// </summary>
		protected string _initialText;

		/// <summary>
		/// Last text seen from the control, kept so a repeated TextChanged with the same text is
		/// ignored.
		/// </summary>
		private string _currentText;

		/// <summary>
		/// Raised on every keystroke, text change, focus loss and reset; a timer callback carrying
		/// an older value is dropped as stale.
		/// </summary>
		private int _stateTimestamp;

		private TimeSpan _firstDelayInterval;

		private TalbeVia.SmartControls.Interfaces.AutoSearch.IAutoSearchTimer _timer;

		private IPopupContainer _popup;

		private ISearchableControl _searchControl;

		private IAutoSearchDataSource _dataSource;

		public EngineState State;

        private AutoSearchMode _mode;

        /// <summary>
        /// Multiplier of MaxItems that sets how many items one data source call asks for (see
        /// MaxCachedItems).
        /// </summary>
        private int _cacheFactor;

        /// <summary>
        /// True when the last data source call filled its whole limit, so the local list may be a
        /// truncated subset of the real matches.
        /// </summary>
        private bool _externalHasMore;

        public ISearchableControl SearchControl
        {
            get { return _searchControl; }
            private set
            {
                _searchControl = value;
            }
        }

		public IAutoSearchDataSource DataSource
		{
			get { return _dataSource; }
			// The engine owns the data source: it disposes the previous one and drops every cached
			// result, because those came from the old source.
			protected set
			{
			    if (_dataSource == value)
			    {
			        return;
			    }

                if (_dataSource != null)
			    {
			        _dataSource.Dispose();
			    }

			    _dataSource = value;
                ClearSearchValues();
			    SetTimeStamp(0);
			}
		}

		public TalbeVia.SmartControls.Interfaces.AutoSearch.IAutoSearchTimer Timer
		{
			get { return _timer; }
		}

		public TimeSpan FirstDelayInterval
		{
			get { return _firstDelayInterval; }
			set { _firstDelayInterval = value; }
		}

	    public static bool Enabled
	    {
            get { return AutoSearchConfig.Default.SearchEnabled; }
	    }

        public AutoSearchEngine(
            IPopupContainer popup,
            ISearchableControl searchControl,
            TalbeVia.SmartControls.Interfaces.AutoSearch.IAutoSearchTimer timer,
            IAutoSearchDataSource dataSource,
            int maxItemsCount)
            : this(popup, searchControl, timer, dataSource, maxItemsCount, null)
		{
		}

        public AutoSearchEngine(
			IPopupContainer popup, 
			ISearchableControl searchControl, 
			TalbeVia.SmartControls.Interfaces.AutoSearch.IAutoSearchTimer timer, 
			IAutoSearchDataSource dataSource,
			int maxItemsCount,
            IAutoSearchFilter externalFilter)
            : this(popup, searchControl, timer, dataSource, maxItemsCount, externalFilter, AutoSearchConfig.Default.Mode, AutoSearchConfig.Default.MinTextLength, AutoSearchConfig.Default.СachedItemsFactor)
		{
		}

	    public List<string> ExceptItems = new List<string>();
        private readonly Dictionary<string, SearchResult> _cachedItems = new Dictionary<string, SearchResult>(StringComparer.OrdinalIgnoreCase);

        public AutoSearchEngine(
            IPopupContainer popup,
            ISearchableControl searchControl,
            TalbeVia.SmartControls.Interfaces.AutoSearch.IAutoSearchTimer timer,
            IAutoSearchDataSource dataSource,
            int maxItemsCount,
            IAutoSearchFilter externalFilter,
            AutoSearchMode mode,
            int minTextLength,
            int сachedItemsFactor)
        {
            // MinTextLength, MaxItems and the cache factor must be set before DataSource, because
            // the setter clears state that later searches read using these limits.
            _mode = mode;

            _initialText = string.Empty;
            _currentText = string.Empty;

            State = EngineState.InitialInput;
            _firstDelayInterval = AutoSearchConfig.Default.StartDelayTimeout;


            _popup = popup;
            _popup.ItemSelected += Popup_ItemSelected;
            _popup.Closed += Popup_Closed;
            _timer = timer;

            MinTextLength = minTextLength;
            MaxItems = maxItemsCount;
            _cacheFactor = сachedItemsFactor;

            DataSource = dataSource;

            InitSearchControl(searchControl);
        }

        public void InitSearchControl(ISearchableControl searchControl)
        {
            SearchControl = searchControl;

            SearchControl.CharEntered += SearchControlCharEntered;
            SearchControl.TextChanged += SearchControlTextChanged;
            SearchControl.LostFocus += SearchControl_LostFocus;
        }

        /// <summary>
        /// Focus moving into the popup itself must not cancel the search; any other focus loss
        /// invalidates a pending timer callback and hides the popup.
        /// </summary>
        private void SearchControl_LostFocus(object sender, EventArgs e)
        {
            if (!_popup.IsFocused)
            {
                IncrementTimeStamp();
                if (_popup.IsOpen)
                {
                    _popup.HidePopup(_searchControl);
                }
            }
        }

		private void Popup_Closed(object sender, EventArgs e)
		{
			_popup.HidePopup(_searchControl);

			ResetEngine();
		}

		/// <summary>
		/// A null selection leaves the popup and engine state as they are, but subscribers are
		/// still notified with it.
		/// </summary>
		private void Popup_ItemSelected(object sender, AutoSearchSelectionEventArgs e)
		{
            if (e.SelectedValue != null)
		    {
                _log.DebugFormat("Popup_ItemSelected. id={0}, text={1}", e.SelectedValue.Id, e.SelectedValue.DisplayText);

                _popup.HidePopup(_searchControl);
                _searchControl.SelectItem(e.SelectedValue);

                ResetEngine();
		    }
            else
            {
                _log.Debug("Popup_ItemSelected. valu = null");
            }

		    if (PopupItemSelected != null)
		    {
		        PopupItemSelected(this, e);
		    }
        }

		private void SearchControlCharEntered(object sender, EventArgs e)
		{
			IncrementTimeStamp();
		}

		/// <summary>
		/// Below MinTextLength, any open popup is closed and all cached results are dropped.
		/// Otherwise the search is deferred by FirstDelayInterval, tagged with the current
		/// timestamp, so fast typing restarts the wait.
		/// </summary>
		private void SearchControlTextChanged(object sender, TextChangedEventArgs e)
		{
            _log.DebugFormat("SearchControlTextChanged. text=[{0}], current=[{1}]", e.Text, _currentText);

			if (_currentText == e.Text)
			{
				return;
			}

			_currentText = e.Text;

			IncrementTimeStamp();

			if (_currentText.Length >= MinTextLength)
			{
                _log.Debug("SearchControlTextChanged. Start Timer");

                Timer.Start(FirstDelayInterval, _stateTimestamp, TimerCallback);
			}
			else
			{
                if (_popup.IsOpen)
                {
                    _log.Debug("SearchControlTextChanged. Hide Popup");

                    _popup.HidePopup(_searchControl);
                }

			    ResetEngine();
			}
		}

		/// <summary>
		/// Runs when the delay ends; an adapter that declines popups stops it first, before the
		/// stale-timestamp check.
		/// </summary>
		internal void TimerCallback(int timeStamp)
		{
            var adapterSettings = SearchControl as ISearchAdapterSettings;
            if (adapterSettings != null && !adapterSettings.NeedToShowPopup)
            {
                return;
            }

            // Any event after the timer started changed the timestamp, so this result would belong
            // to older text and is discarded.
            if (_stateTimestamp != timeStamp)
            {
                return;
            }

			bool hasMore;
			var foundValues = SearchCached(out hasMore);
			if (foundValues.HasValues())
			{
                SetState(EngineState.Active);

                if (_popup != null)
                    _popup.SetItems(foundValues, hasMore);

				if (!PopupIsOpen)
				{
                    _log.Debug("TimerCallback. Show Popup");

                    _popup.ShowPopup(SearchControl);
				}
			}
			else
			{
				SetState(EngineState.NotFound);

				if (PopupIsOpen)
				{
                    _log.Debug("TimerCallback. Hide Popup");

                    _popup.HidePopup(_searchControl);
				}
			}
		}

		/// <summary>
		/// Wraps from int.MaxValue to 1 instead of overflowing.
		/// </summary>
		private void IncrementTimeStamp()
		{
            if (_stateTimestamp.Equals(int.MaxValue))
                _stateTimestamp = 0 ;

			_stateTimestamp++;

			_log.DebugFormat("IncrementTimeStamp to {0}", _stateTimestamp);
		}

	    private void SetState(EngineState engineState)
		{
			State = engineState;
		}

		private void SetTimeStamp(int timeStamp)
		{
			_stateTimestamp = timeStamp;
		}

		private enum SearchRequestAction
		{
			None,
			Partial,
			Full
		}

		/// <summary>
		/// Decides how to get results for a query relative to _initialText, case-insensitively.
		/// With _initialText "abc": "ab" gives Partial, "abcd" gives None (filter locally), "abx"
		/// or "xyz" gives Full.
		/// </summary>
		private SearchRequestAction NeedRequestDataSource(string currentQuery)
		{
			if (string.IsNullOrEmpty(_initialText))
			{
				return SearchRequestAction.Full;
			}
			//если запрос короче предыдущего, и начинается на его основе
            if (currentQuery.Length < _initialText.Length)
		    {
		        if (string.Compare(currentQuery, 0, _initialText, 0, currentQuery.Length, StringComparison.OrdinalIgnoreCase) != 0)
		            return SearchRequestAction.Full;
                return SearchRequestAction.Partial;
		    }

			//если запрос дополняет предыдущий запрос
            if (string.Compare(_initialText, 0, currentQuery, 0, _initialText.Length, StringComparison.OrdinalIgnoreCase) != 0)
	            return SearchRequestAction.Full;
	        return SearchRequestAction.None;
		}

        /// <summary>
        /// True when the query is shorter than _initialText or does not start with it, compared
        /// case-insensitively with the invariant culture.
        /// </summary>
        private bool NeedClearCache(string currentQuery)
		{
            int currentTextLength = _initialText.Length;
            int textLength = currentQuery.Length;

            if (textLength < currentTextLength)
                return true;
			return !currentQuery.StartsWith(_initialText, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Forgets the fetched list, its prefix, the truncation flag and the whole per-query cache.
		/// </summary>
		private void ClearSearchValues()
		{
			_initialList = null;
			_initialText = string.Empty;
            _externalHasMore = false;
            _cachedItems.Clear();
		}

		private void ResetText()
		{
			_initialText = string.Empty;
			_currentText = string.Empty;
		}

		/// <summary>
		/// Increments the timestamp first so a pending timer callback cannot repopulate state after
		/// the reset.
		/// </summary>
		protected void ResetEngine()
		{
		    _log.Debug("ResetEngine");
			IncrementTimeStamp();
			ClearSearchValues();
	        ResetText();
			SetState(EngineState.InitialInput);
		}

		/// <summary>
		/// The timestamp is bumped here and again in ResetEngine; either is enough to make a
		/// running callback stale.
		/// </summary>
		public void StopSearch()
		{
            _log.Debug("StopSearch");
			IncrementTimeStamp();
			Timer.Stop();
			ResetEngine();
		}

		public bool PopupIsOpen
		{
			get
			{
				return _popup != null && _popup.IsOpen;
			}
		}

        public event EventHandler<AutoSearchSelectionEventArgs> PopupItemSelected;

        public event EventHandler StartSearching;

        private void RaiseStartSearchingEvent()
        {
            if (StartSearching != null)
                StartSearching(this, new EventArgs());
        }


        /// <summary>
        /// Raises StartSearching on every search attempt, including cache hits and too-short text.
        /// </summary>
        private IList<IAutoSearchItem> SearchCached(out bool hasMore)
        {
            hasMore = false;
            RaiseStartSearchingEvent();

            SearchResult foundResult;
            // Trailing semicolons are ignored, so "abc;;" is searched and cached as "abc".
            var trimedText = _currentText.TrimEnd(';');
            if (trimedText.Length < MinTextLength)
            {
                return new List<IAutoSearchItem>();
            }

            // The cache key comparer ignores case, so "ABC" reuses the result stored for "abc".
            if (_cachedItems.TryGetValue(trimedText, out foundResult))
            {
                hasMore = foundResult.HasMore;
                return foundResult.Items;
            }

            var result = SearchDirect(trimedText, out hasMore);

            _cachedItems.Add(trimedText, new SearchResult { HasMore = hasMore, Items = result });
            return result;
        }

        /// <summary>
        /// Turns the request decision into data source calls and local filtering, updating
        /// _initialList and _initialText as a side effect.
        /// </summary>
        private IList<IAutoSearchItem> SearchDirect(string textToSearch, out bool hasMore)
        {
            var action = NeedRequestDataSource(textToSearch);

            if (action == SearchRequestAction.None)
            {
                var textSearchResults = InternalSearch(textToSearch);
                // A local filter that falls short of MaxItems cannot be trusted when the fetched
                // list was truncated, so the source is queried again with the full text.
                if (textSearchResults.Count < MaxItems && _externalHasMore)
                {
                    action = SearchRequestAction.Partial;
                }
                else
                {
                    return TakeItems(textSearchResults, out hasMore);
                }
            }

            int textLength;
            IList<IAutoSearchItem> result;

            switch (action)
            {
                case SearchRequestAction.Partial:
                    textLength = textToSearch.Length;
                    break;

                case SearchRequestAction.Full:
                    // A full request fetches by only the first MinTextLength characters, so the
                    // wider list can serve later extensions of the text locally. The cache is
                    // cleared here too.
                    ClearSearchValues();
                    textLength = MinTextLength;
                    break;

                default:
                    ClearSearchValues();
                    textLength = MinTextLength;
                    break;
            }

            _initialList = ExternalSearch(textToSearch, textLength);

            // When the fetch used the whole query, the source already matched it and no local
            // filtering is needed.
            if (textLength == textToSearch.Length)
            {
                return TakeItems(_initialList, out hasMore);
            }

            result = InternalSearch(textToSearch);
            // Same fallback as above: a truncated wide fetch yielding too few local matches
            // triggers a second, exact query.
            if (result.Count < MaxItems && _externalHasMore)
            {
                _initialList = ExternalSearch(textToSearch, textToSearch.Length);
                return TakeItems(_initialList, out hasMore);
            }

            return TakeItems(result, out hasMore);
        }

        /// <summary>
        /// With MaxItems 10, 15 items return the first 10 with hasMore true. 7 items return
        /// unchanged, with hasMore true only if the last fetch was truncated.
        /// </summary>
        private IList<IAutoSearchItem> TakeItems(IList<IAutoSearchItem> source, out bool hasMore)
        {
            hasMore = source.Count > MaxItems;
            if (hasMore)
            {
                return source.Take(MaxItems).ToList();
            }

            if (_externalHasMore)
            {
                hasMore = true;
            }

            return source;
        }

        /// <summary>
        /// Records the prefix of the given length as _initialText before querying, since the data
        /// source call reads it from that field.
        /// </summary>
        private IList<IAutoSearchItem> ExternalSearch(string text, int textLength)
        {
			_initialText = text.Substring(0, textLength);

			var result = GetAutosearchItemsFromSourceControl();

			// Reaching the requested limit is taken to mean the source may hold more matches than
			// were returned.
			_externalHasMore = result.Count >= MaxCachedItems;

            return result.OrderBy(x => x.DisplayText, StringComparer.OrdinalIgnoreCase).ToList();
        }

        protected virtual IList<IAutoSearchItem> GetAutosearchItemsFromSourceControl()
        {
            return DataSource.Search(_initialText, MaxCachedItems, ExceptItems) ?? Empty;
        }

	    /// <summary>
	    /// With a factor of 5 and MaxItems 10, each data source call asks for 51 items.
	    /// </summary>
	    protected int MaxCachedItems
		{
            get { return _cacheFactor * MaxItems + 1; }
		}

        private IList<IAutoSearchItem> InternalSearch(string textToSearch)
		{
			return SearchValues(textToSearch, _initialList);
		}

        /// <summary>
        /// Keeps items whose Check accepts the query and ExceptItems; with no fetched list it
        /// returns Empty.
        /// </summary>
        protected virtual IList<IAutoSearchItem> SearchValues(string query, IList<IAutoSearchItem> values)
        {
            if (values == null)
                return Empty;

            return values.Where(item => item.Check(query, ExceptItems)).ToList();
        }

        public int MinTextLength { get; set; }

		public int MaxItems { get; private set; }

		/// <summary>
		/// After this the engine holds no popup, timer or control, and a later Detach or Dispose
		/// skips the already released parts.
		/// </summary>
		public virtual void Detach()
		{
		    // Every subscriber is removed one by one from the invocation list, not just known
		    // handlers.
		    if (PopupItemSelected != null)
		    {
		        var list = PopupItemSelected.GetInvocationList();
		        foreach (var handler in list)
		        {
		            PopupItemSelected -= handler as EventHandler<AutoSearchSelectionEventArgs>;
		        }
		    }

            // Handlers are unhooked before the popup and control are disposed and the references
            // are cleared.
            if (_searchControl != null)
            {
                SearchControl.CharEntered -= SearchControlCharEntered;
                SearchControl.TextChanged -= SearchControlTextChanged;
                SearchControl.LostFocus -= SearchControl_LostFocus;

                _popup.ItemSelected -= Popup_ItemSelected;
                _popup.Closed -= Popup_Closed;

                _popup.Dispose();
                _searchControl.Dispose();
                _popup = null;
                _timer = null;
                _searchControl = null;
                ResetEngine();
            }

		    if (_dataSource != null)
		    {
		        _dataSource.Dispose();
		        _dataSource = null;
		    }
		}

		public IPopupContainer Popup
		{
			get { return _popup; }
		}

        public AutoSearchMode Mode
        {
            get { return _mode; }
        }

        public void Dispose()
	    {
	        Detach();
        }
	}
}
