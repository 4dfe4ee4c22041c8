using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Every call is passed to the static Options store. This instance holds no state, so any
    /// number of instances read the same values.
    /// </summary>
    public class OptionManager : IOptionManager
    {
        #region IOptionManager Members

        /// <summary>
        /// Gets the value of an option using the specified the name.
        /// </summary>
        /// <param name="name">The name of the option.</param>
        /// <returns>
        /// The value.
        /// </returns>
        public string GetValue(string name)
        {
            // What happens for an unknown name depends on Options.GetValue. Use the overload with
            // a default when absent options are expected.
            return Options.GetValue(name);
        }
        /// <summary>
        /// Gets the value of an option using the specified the name, 
        /// or the defaultValue if the name is not found.
        /// </summary>
        /// <param name="name">The name of the option.</param>
        /// <param name="defaultValue">The default value used if it isn't found.</param>
        /// <returns>The value.</returns>
        public string GetValue(string name, string defaultValue)
        {
            // The default is used only when the name is not found. A stored value always wins,
            // even an empty one.
            return Options.GetValue(name, defaultValue);
        }
        #endregion
    }
}
