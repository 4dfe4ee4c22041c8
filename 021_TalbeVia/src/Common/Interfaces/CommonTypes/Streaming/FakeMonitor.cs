/*
 * A do-nothing IStreamingMonitor; the private constructor leaves NoMonitor as the only instance,
 * and CreateTempFile ignores every call.
 */
using TalbeVia.CommonTypes.Streaming;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    internal class FakeMonitor : IStreamingMonitor
    {
        private static readonly IStreamingMonitor _noMonitor = new FakeMonitor();

        private FakeMonitor() { }

        public static IStreamingMonitor NoMonitor
        {
            get { return _noMonitor; }
        }

        #region IStreamingMonitor Members


        public void CreateTempFile()
        {
        }

        #endregion
    }
}
