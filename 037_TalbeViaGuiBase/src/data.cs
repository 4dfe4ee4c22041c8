// ReSharper disable once CheckNamespace
namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Empty class with only a parameterless constructor; it holds no state.
    /// </summary>
    class data
    {

        public data()
        {
        }
    }    
}
