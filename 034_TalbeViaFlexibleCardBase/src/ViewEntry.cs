using System.Reflection;

namespace TalbeVia.FlexibleCard.Base
{
    /// <summary>
    /// Wraps a view type marked with TalbeViaVisualControlAttribute; views are built from it by reflection.
    /// </summary>
    public class ViewEntry
    {
        private readonly System.Type viewTypeRef;

        public ViewEntry(System.Type viewType)
        {
            viewTypeRef = viewType;
        }
    }
}
