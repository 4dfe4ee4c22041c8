/*
 * Adds a LogID extension that gives a value for identifying a loadable object in log messages.
 * Null input gives null; otherwise a lambda is passed to Delayed.ToString that yields a business
 * object's ID, a list's container ID and name, a list's name and model key, or the model key.
 */
namespace TalbeVia.BusinessObjects.Utils
{
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.CommonTypes.Utils;

    public static class CommonHelpers
    {
        public static object LogID(this ILoadable obj)
        {
            if (obj == null)
            {
                return null;
            }

            return Delayed.ToString(() =>
            {
                var businessObject = obj as IRegularBusinessObject;
                if (businessObject != null)
                {
                    return businessObject.ID;
                }

                var list = obj as IObjectList;
                if (list != null)
                {
                    var container = list.Container as IRegularBusinessObject;
                    if (container != null)
                    {
                        return container.ID + @"/" + list.Name;
                    }

                    // A list without a regular business object container must also be an
                    // IMultiKeyObject, or the cast throws InvalidCastException.
                    return list.Name + @"/" + ((IMultiKeyObject)obj).ModelKey;
                }

                return ((IMultiKeyObject)obj).ModelKey;
            });
        }
    }
}
