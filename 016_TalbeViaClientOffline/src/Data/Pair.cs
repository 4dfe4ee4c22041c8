namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Пара значений: выражение SQL и псевдоним столбца.
    /// </summary>
    internal class Pair<TFirst, TSecond>
    {
        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public TFirst First { get; private set; }

        public TSecond Second { get; private set; }
    }
}
