/*
 * Extension methods that read a named option from an IOptionManager as an int; GetInt throws on an
 * unparsable value, while TryGetInt reports failure as false with result 0.
 */
using System;
using System.Reflection;
using TalbeVia.Common.Client.ApiInterfaces;
using log4net;

namespace Talbevia.Client.CommonTypes
{
    public static class OptionUtils
    {
        private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static int GetInt(this IOptionManager mgr, string name)
        {
            return int.Parse(mgr.GetValue(name));
        }

        public static bool TryGetInt(this IOptionManager mgr, string name, out int result)
        {
            try
            {
                // int.TryParse gives false for null or non-numeric text without throwing, so the
                // catch handles only exceptions from GetValue.
                return int.TryParse(mgr.GetValue(name), out result);
            }
            catch (Exception ex)
            {
                log.Error("TryGetInt: name " + name, ex);
                result = 0;
                return false;
            }
        }
    }
}
