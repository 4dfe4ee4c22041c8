/*
 * Supplies a data writer whose tables are all NoTableWrapper instances, so rows written through it
 * are never stored.
 */
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer;

namespace TalbeVia.Server.Processing.Reading
{
  public class EmptyDataSetWriter : DataWriterBase
  {
    public EmptyDataSetWriter(string name, IPerformanceMonitor performanceMonitor): base(name, performanceMonitor)
    { }

    protected override TableWriterBase CreateTableWriter(string name)
    { return new NoTableWrapper(this, name); }


  }
}
