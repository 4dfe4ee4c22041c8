/*
 * Names the Prism UI region keys; MainTabRegion holds the key "MainRegion".
 */
using Microsoft.Practices.Composite.Regions;

namespace Jallevel.SearchEngine.Infrastructure{
    public class RegionNames {
        public const string MainTabRegion="MainRegion";
    }
}
