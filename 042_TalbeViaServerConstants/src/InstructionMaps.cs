/*
 * Builds four lookup tables over InstructionType once, in the static constructor: box name to
 * type, the reverse of that, and two maps from type to an integer folder id. The reverse map is
 * derived from the first rather than written out, so the two cannot disagree. Every table is
 * filled before any property can be read. The properties hand out the same ReadOnlyDictionary
 * wrappers on each call.
 */
using System;
using System.Collections.Generic;

using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.Constants
{
    public static class InstructionMaps
    {
        /// <summary>
        /// Box-name lookup; the dictionary it wraps compares keys with OrdinalIgnoreCase, so
        /// "inbox" and "INBOX" both give InstructionType.Inbox.
        /// </summary>
        public static IDictionary<string, InstructionType> ChildToTypes
        {
            get { return _childToTypes; }
        }
        /// <summary>
        /// Holds only the 11 types that have a box name; ControlDisabledArchive,
        /// UnderControlArchive, Registration and Deleted have none, and Control maps back to
        /// EXECUTIONCONTROL.
        /// </summary>
        public static IDictionary<InstructionType, string> TypeToChild
        {
            get { return _typeToChild; }
        }

        public static IDictionary<InstructionType, int> RootFolders
        {
            get { return _rootFolders; }
        }
        /// <summary>
        /// Filled from GetHiddenMaps, it has 13 entries and lacks Registration and Deleted, which
        /// RootFolders does include, so lookups of those two need TryGetValue or ContainsKey.
        /// </summary>
        public static IDictionary<InstructionType, int> RuleFolders
        {
            get { return _ruleFolders; }
        }


        /// <summary>
        /// Runs once, before first use of the type; if any Add here throws, every later access
        /// fails with TypeInitializationException for the life of the AppDomain.
        /// </summary>
        static InstructionMaps()
        {
            var childToTypes = GetChildToTypesMap();
            _childToTypes = new ReadOnlyDictionary<string, InstructionType>(childToTypes);
            var typeToChild = new Dictionary<InstructionType, string>();
            foreach (var pair in childToTypes)
            {
                // Inverting with Add requires each type to appear only once as a value in the
                // child map; a second box name for the same type would throw here.
                typeToChild.Add(pair.Value, pair.Key);
            }
            _typeToChild = new ReadOnlyDictionary<InstructionType, string>(typeToChild);

            var map = GetRootMaps();
            _rootFolders = new ReadOnlyDictionary<InstructionType, int>(map);
            // Reassigning the local does not affect _rootFolders, which was already given the
            // first dictionary.
            map = GetHiddenMaps();
            _ruleFolders = new ReadOnlyDictionary<InstructionType, int>(map);
        }

        /// <summary>
        /// One folder id per type for 15 types; Add throws on a repeated type, which would fail the
        /// static constructor.
        /// </summary>
        private static Dictionary<InstructionType, int> GetRootMaps()
        {
            var result = new Dictionary<InstructionType, int>();
            result.Add(InstructionType.Inbox, 1999);
            result.Add(InstructionType.Drafts, 2102);
            result.Add(InstructionType.SentItems, 2101);
            result.Add(InstructionType.UnderControl, 2103);
            result.Add(InstructionType.Control, 2104);
            result.Add(InstructionType.ControlDisabled, 2105);
            result.Add(InstructionType.InboxArchive, 2107);
            result.Add(InstructionType.SentItemsArchive, 2108);
            result.Add(InstructionType.ControlDisabledArchive, 2109);
            result.Add(InstructionType.ControlArchive, 2110);
            result.Add(InstructionType.UnderControlArchive, 2111);
            result.Add(InstructionType.Registration, 2100);
            result.Add(InstructionType.Deleted, 2106);
            result.Add(InstructionType.Initiated, 2173);
            result.Add(InstructionType.InitiatedArchive, 2174);
            return result;
        }

        private static Dictionary<InstructionType, int> GetHiddenMaps()
        {
            var result = new Dictionary<InstructionType, int>();
            result.Add(InstructionType.Inbox, 2162);
            result.Add(InstructionType.Drafts, 2164);
            result.Add(InstructionType.SentItems, 2163);
            result.Add(InstructionType.UnderControl, 2165);
            result.Add(InstructionType.Control, 2166);
            result.Add(InstructionType.ControlDisabled, 2167);
            result.Add(InstructionType.InboxArchive, 2168);
            result.Add(InstructionType.SentItemsArchive, 2169);
            result.Add(InstructionType.ControlDisabledArchive, 2170);
            result.Add(InstructionType.ControlArchive, 2171);
            result.Add(InstructionType.UnderControlArchive, 2172);
            result.Add(InstructionType.Initiated, 2175);
            result.Add(InstructionType.InitiatedArchive, 2176);
            return result;
        }

        private static Dictionary<String, InstructionType> GetChildToTypesMap()
        {
            // Because of this comparer, Add also rejects two box names that differ only in case.
            var result = new Dictionary<String, InstructionType>(StringComparer.OrdinalIgnoreCase);
            result.Add(InstructionBoxNames.CONTROLDISABLED, InstructionType.ControlDisabled);
            result.Add(InstructionBoxNames.DRAFTS, InstructionType.Drafts);
            result.Add(InstructionBoxNames.EXECUTIONCONTROL, InstructionType.Control);
            result.Add(InstructionBoxNames.EXECUTIONCONTROLARCHIVE, InstructionType.ControlArchive);
            result.Add(InstructionBoxNames.INBOX, InstructionType.Inbox);
            result.Add(InstructionBoxNames.INBOXARCHIVE, InstructionType.InboxArchive);
            result.Add(InstructionBoxNames.SENTITEMS, InstructionType.SentItems);
            result.Add(InstructionBoxNames.SENTITEMSARCHIVE, InstructionType.SentItemsArchive);
            result.Add(InstructionBoxNames.UNDERCONTROL, InstructionType.UnderControl);
            result.Add(InstructionBoxNames.INITIATED, InstructionType.Initiated);
            result.Add(InstructionBoxNames.INITIATEDARCHIVE, InstructionType.InitiatedArchive);

            return result;
        }

        /// <summary>
        /// Assigned only in the static constructor; readonly keeps the references fixed after that.
        /// </summary>
        private static readonly IDictionary<String, InstructionType> _childToTypes;
        private static readonly IDictionary<InstructionType, string> _typeToChild;
        private static readonly IDictionary<InstructionType, int> _rootFolders;
        private static readonly IDictionary<InstructionType, int> _ruleFolders;
    }
}
