/*
 * Supplies cached list data. IsStreamEnabled also reports support through out, GetListStream takes
 * a DoubleStream holder, and FillListData fills a CachedListData.
 */
using System.IO;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;

namespace TalbeVia.Server.DataLayer.Interfaces
{
   public interface ICachedListDataProvider
   {
      bool IsStreamEnabled(CachedListId listId, out bool supported);

      Stream GetListStream(CachedListId listId, DoubleStream streamHolder, CachedStreamListData outputData);

      bool FillListData(CachedListId listId, CachedListData outputData);
   }
}
