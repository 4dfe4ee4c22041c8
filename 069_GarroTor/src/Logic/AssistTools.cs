/*
 * Static helpers for the logic layer: lenient string-to-number parsing, and filling in a missing
 * file name or folder with temporary-file defaults. Messages go to the named log4net repository
 * that Logger.InitLogger configures.
 */
using globalConstants = GarroTor.Logic.ConstValues;
using System;
using System.IO;
using System.Globalization;
using System.Reflection;

namespace GarroTor.Logic
{
    public static class AssistTools
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("FenreMexLogRepository", MethodBase.GetCurrentMethod().DeclaringType);

        #region Parse
        /// <summary>
        /// Tries the current culture first and falls back to the invariant culture. If both fail,
        /// the invariant Double.Parse throws, so null or non-numeric text raises an exception
        /// rather than returning zero.
        /// </summary>
        public static double ParseStringToDouble(string str)
        {
            double res;
            if (!Double.TryParse(str, out res))
            {
                res = Double.Parse(str, CultureInfo.InvariantCulture);
            }
            return res;
        }

        /// <summary>
        /// Out-of-range integers are clamped by their first character: "99999999999" becomes
        /// Int32.MaxValue and "-99999999999" becomes Int32.MinValue. Text that is not a number
        /// still throws from Int32.Parse.
        /// </summary>
        public static int ParseStringToInt(string str)
        {
            int res = 0;
            try
            {
                if (!Int32.TryParse(str, out res))
                {
                    res = Int32.Parse(str);
                }
            }
            catch (OverflowException)
            {
                if (str[0] == '-')
                {
                    res = Int32.MinValue;
                }
                else
                {
                    res = Int32.MaxValue;
                }
            }
            return res;
        }

        #endregion

        /// <summary>
        /// Each argument is replaced only when it is null or empty, and the two are checked
        /// independently; a generated name has no extension.
        /// </summary>
        public static void AdjustFileName(ref string fileName, ref string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                path = FileUtils.TempPath;
                log.InfoFormat("Метод AdjustFileName. change path=[{0}]", path);
            }
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.GetFileNameWithoutExtension(FileUtils.GetTempFileName());
                log.InfoFormat("Метод AdjustFileName. change name=[{0}]", fileName);
            }
        }
    }
}
