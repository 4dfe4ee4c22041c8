/*
 * Describes how a list should be loaded: synchronously or not, whether to merge, a constraint, a
 * start index and count, extras, a cancellation token, fast replacement, server list options and
 * extra member names. Four shared presets cover common cases, and Adjust turns any ILoadOptions
 * into one of these objects, clearing MergeData when forEnsureMode is set. Constructors chain down
 * to two that actually assign fields, and state stays fixed after construction except MergeData,
 * which Adjust may clear, and RefreshedObjectIds, which callers set to switch on refresh mode.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using System.Threading;
using System.Linq;

namespace TalbeVia.BusinessObjects.Utils
{
    public class ListLoadOptions : ILoadOptionsInternal, ILoadOptions
    {
        /// <summary>
        /// Shared empty array used as AdditionalMembers when no members are given; as an array it
        /// is read-only through ICollection, so adding to it throws NotSupportedException.
        /// </summary>
        private static string[] _emptyMembers = new string[0];
        private static ILoadOptions _sync = new ListLoadOptions(true, null);
        private static ILoadOptions _async = new ListLoadOptions(false, null);
        /// <summary>
        /// FastSync differs from Sync only by allowing fast replacement; both start with MergeData
        /// false.
        /// </summary>
        private static ILoadOptions _fsync = new ListLoadOptions(true, false, null, true);
        /// <summary>
        /// Background preset: asynchronous, no merge, start and count both -1, fast replacement
        /// allowed, and the server asked for GetOnlyStoresAttributes.
        /// </summary>
        private static ILoadOptions _fastRefreshAsync = new ListLoadOptions(false, false, null, -1, -1, null, CancellationToken.None, true, GetListOptions.GetOnlyStoresAttributes);

        public static ILoadOptions Sync
        {
            get { return _sync; }
        }

        public static ILoadOptions Async
        {
            get { return _async; }
        }

        public static ILoadOptions FastSync
        {
            get { return _fsync; }
        }

        public static ILoadOptions BackgroundAsync
        {
            get { return _fastRefreshAsync; }
        }

        public static ILoadOptions Adjust(ILoadOptions options, bool forEnsureMode)
        {
            // An existing ListLoadOptions is returned as the same instance, with MergeData cleared
            // in place when forEnsureMode is set, so every holder of that instance sees the
            // change.
            if (options is ListLoadOptions)
            {
                if (forEnsureMode && options.MergeData)
                    ((ListLoadOptions)options).MergeData = false;
                return options;
            }

            // Null options fall back to the shared synchronous preset.
            if (options == null)
                return Sync;

            // Other implementations are copied; members not already an array are copied into one,
            // and null members leave the copy with the empty member set.
            var additionalMembers = options.AdditionalMembers as string[];
            if (additionalMembers == null && options.AdditionalMembers != null)
                additionalMembers = options.AdditionalMembers.ToArray();

            bool merge = options.MergeData;
            if (forEnsureMode)
            {
                if (merge)
                    merge = false;
            }

            return new ListLoadOptions(options.IsSync, merge, options.Constraint, 
                options.StartIndex, options.Count, options.Extras,
                options.CancellationToken, options.FastReplaceAllowed, options.GetServerOptions(),
                additionalMembers);
        }

        private readonly IConstraint _constraint;
        private readonly ICollection<string> _members = _emptyMembers;
        private bool _isSync = true;
        private int _startIndex = -1;
        private int _count = -1;
        private CancellationToken _token = CancellationToken.None;
        private IDictionary<string, object> _extras;

        private GetListOptions _serverListOptions;


        public ListLoadOptions(bool isSync, IConstraint constraint, params string[] members)
            : this(isSync, false, constraint, members)
        {
        }

        public ListLoadOptions(bool isSync, bool merge, IConstraint constraint, params string[] members)
            : this(isSync, merge, constraint, false, members)
        {
        }


        /// <summary>
        /// This and the full constructor are the only ones assigning fields; this one leaves start
        /// index and count at -1, extras null, the token at CancellationToken.None and server
        /// options at the enum default.
        /// </summary>
        public ListLoadOptions(bool isSync, bool merge, IConstraint constraint, bool fastReplace, params string[] members)
        {
            _constraint = constraint;
            _isSync = isSync;
            MergeData = merge;
            FastReplaceAllowed = fastReplace;
            // Non-empty members go into a case-insensitive set, so "Name" and "NAME" end up as one
            // entry.
            if (members != null && members.Length > 0)
            {
                _members = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                _members.AddAll(members);
            }
        }

        /// <summary>
        /// Convenience overload that fixes no cancellation, no fast replacement and
        /// GetListOptions.GetAll.
        /// </summary>
        public ListLoadOptions(bool isSync, 
            bool merge, 
            IConstraint constraint, 
            int startIndex, int count, 
            IDictionary<string, object> extras,
            params string[] members) 
                : this(isSync, merge, constraint, startIndex, count, extras, CancellationToken.None, false, GetListOptions.GetAll, members)
        {
        }

        public ListLoadOptions(bool isSync,
            bool merge,
            IConstraint constraint,
            int startIndex, int count,
            IDictionary<string, object> extras,
            CancellationToken token,
            bool fastReplace,
            GetListOptions serverOptions,
            params string[] members)
        {
            _constraint = constraint;
            _isSync = isSync;
            MergeData = merge;
            _startIndex = startIndex;
            _count = count;
            _extras = extras;
            _token = token;
            _serverListOptions = serverOptions;
            FastReplaceAllowed = fastReplace;
            if (members != null && members.Length > 0)
            {
                _members = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                _members.AddAll(members);
            }
        }

        public IConstraint Constraint
        {
            get { return _constraint; }
        }

        public ICollection<string> AdditionalMembers
        {
            get { return _members; }
        }

        public bool IsSync
        {
            get { return _isSync; }
        }

        public bool MergeData { get; private set; }

        public int StartIndex
        {
            get { return _startIndex; }
        }

        public int Count
        {
            get { return _count; }
        }

        public CancellationToken CancellationToken
        {
            get { return _token; }
        }


        public IDictionary<string, object> Extras
        {
            get { return _extras; }
        }

        public bool FastReplaceAllowed
        {
            get;
            private set;
        }

        public GetListOptions ServerListOptions
        {
            get { return _serverListOptions; }
        }

        public CompoundKey[] RefreshedObjectIds { get; set; }

        /// <summary>
        /// Refresh mode needs at least one id: a null or empty RefreshedObjectIds gives false.
        /// </summary>
        public bool IsRefreshMode
        {
            get { return RefreshedObjectIds != null && RefreshedObjectIds.Length > 0; }
        }

    }
}
