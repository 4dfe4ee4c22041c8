/*
 * Lets a view register a configuration helper for a given parent object type.
 */
namespace TalbeVia.SmartControls.Interfaces
{
    public interface ICustomConfigurationAwareView
    {
        void RegisterConfigurationHelper(string parentObjectType);
    }
}
