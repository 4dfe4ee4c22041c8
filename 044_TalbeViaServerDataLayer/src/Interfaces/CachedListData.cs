/*
 * Pairs a cached DataSet with a set of dependent object IDs.
 */
using System.Collections.Generic;
using System.Data;

namespace TalbeVia.Server.DataLayer.Interfaces
{
    public sealed class CachedListData
    {
        public DataSet Data { get; set; }
        public HashSet<long> DependentObjects { get; set; }
    }
}
