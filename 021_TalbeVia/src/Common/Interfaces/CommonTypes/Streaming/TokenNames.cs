namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    /// <summary>
    /// Метки элементов потока наборов данных, как их пишет WritingContextV1.Write
    /// </summary>
    internal static class TokenNames
    {
        public const short Name = 0;
        public const short DataSet = 1;
        public const short DataTable = 2;
        public const short TableHeader = 3;
        public const short ColumnHeader = 4;
        public const short DataRow = 5;
        public const short ENDTAG = 23130;
    }
}
