namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Writing
{
    /// <summary>
    /// The targetSize parameter is not used by the subclass shown here.
    /// </summary>
    public abstract class WritingContextBase
    {
        public abstract void WriteToStream(System.IO.Stream stream, int targetSize);

        /// <summary>
        /// Writes everything that is left: the target size is never reached first.
        /// </summary>
        public void WriteToStream(System.IO.Stream stream)
        {
            WriteToStream(stream, int.MaxValue);
        }
    }
}
