/*
 * Holds the settings that IDataProvider.CreateConnection receives: a single-use flag and the
 * maximum and minimum pool sizes, all fixed by the constructor and exposed read-only.
 */
namespace TalbeVia.DataProvider.Interface
{
    public class CreateConnectionOptions
    {
        private bool _singleUse;
        private int _maxPoolSize;
        private int _minPoolSize;

        public CreateConnectionOptions(bool singleUse, int maxPoolSize, int minPoolSize)
        {
            _singleUse = singleUse;
            _maxPoolSize = maxPoolSize;
            _minPoolSize = minPoolSize;
        }

        public bool SingleUse => _singleUse;

        public int MaxPoolSize => _maxPoolSize;

        public int MinPoolSize => _minPoolSize;
    }
}
