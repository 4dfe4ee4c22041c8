using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using log4net;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Помощник веселой отладки
    /// </summary>
    internal static class DebugHelper
    {
        private static readonly ILog log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set once from Environment.UserInteractive and shared by all threads; the setter
        /// overrides it for the whole process.
        /// </summary>
        private static bool _isInteractive = Environment.UserInteractive;


        /// <summary>
        /// Per-thread flag marking that an interactive assert is in progress, so a nested failure
        /// on the same thread only logs instead of re-entering.
        /// </summary>
        [ThreadStatic]
        private static bool _isActive;


        /// <summary>
        /// Определяет является ли выполнение интерактивным, т.е. допускается ли запуск интерактивных диалогов отладки и т.д.
        /// </summary>
        public static bool IsInteractive
        {
            get { return _isInteractive; }
            set { _isInteractive = value; }
        }

        /// <summary>
        /// Ошибки утверждений Assert и Fail должны приводить к исключениям. Иначе - только внесению записи в журнал
        /// </summary>
        public static bool ExceptionOnFail { get; set; }



        /// <summary>
        /// В случае ложности выражения condition в код может быть добавлена остановка
        /// </summary>
        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
        }


        /// <summary>
        /// В случае ложности выражения condition в код может быть добавлена остановка с сообщением message
        /// </summary>
        [Conditional("DEBUG")]
        public static void Assert(bool condition, string message)
        {
            // A true condition returns at once, so ExceptionOnFail and logging only apply to
            // failures.
            if (condition)
            {
                return;
            }

            // Throwing is checked before interactivity, so with ExceptionOnFail set a failure
            // never reaches the log.
            if (ExceptionOnFail)
            {
                throw new DebugAssertException(message);
            }

            if (IsInteractive)
            {
                if (_isActive)
                {
                    log.Error("Assert failed: " + message);
                }
                else
                {
                    // The try/finally guarantees _isActive is cleared even if the guarded section
                    // throws, so later asserts on this thread are not stuck logging.
                    try
                    {
                        _isActive = true;
                    }
                    finally
                    {
                        _isActive = false;
                    }
                }
            }
            else
            {
                log.Error("Assert failed: " + message);
            }
        }




        /// <summary>
        /// Conditional("DEBUG") removes calls, including argument evaluation, from builds without
        /// DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        public static void AssertFormat(bool condition, string format, params object[] args)
        {
        }


        /// <summary>
        /// В коде может быть добавлена остановка с сообщением message (задатчик "всегда сломан")
        /// </summary>
        [Conditional("DEBUG")]
        public static void Fail(string message)
        {
            // Fail has no condition; with ExceptionOnFail it always throws.
            if (ExceptionOnFail)
            {
                throw new DebugAssertException(message);
            }

            if (IsInteractive)
            {
                if (_isActive)
                {
                    log.Error("Fail: " + message);
                }
                else
                {
                    try
                    {
                        _isActive = true;
                    }
                    finally
                    {
                        _isActive = false;
                    }
                }
            }
            else
            {
                log.Error("Fail: " + message);
            }
        }


        /// <summary>
        /// В коде может быть добавлена остановка с сообщением message (задатчик "всегда сломан")
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailFormat(string format, params object[] args)
        {
        }


        /// <summary>
        /// Строит строковое представление строки данных, безопасно относится к полям с NULL-значениями
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static string VisualizeToString(DataRow row)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // Throws if row is null or detached from a table; a DBNull value is appended as an
            // empty string.
            DataColumnCollection cols = row.Table.Columns;

            for (int ind = 0; ind < cols.Count; ind++)
            {
                // Values are looked up by Caption, which only works while each caption equals its
                // column name; duplicate captions repeat a column in the text.
                string colname = cols[ind].Caption;
                sb.Append(colname);
                sb.Append("=");
                sb.Append(row[colname]);
                sb.Append(";");
            }

            return sb.ToString();
        }



        /// <summary>
        /// Строит отображение строки данных, безопасно относится к полям с NULL-значениями
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        public static Hashtable Visualize(DataRow row)
        {
            DataColumnCollection cols = row.Table.Columns;
            // With duplicate captions the later column overwrites the earlier entry in the table.
            Hashtable result = new Hashtable(cols.Count);

            for (int ind = 0; ind < cols.Count; ind++)
            {
                string colname = cols[ind].Caption;

                result[colname] = row[colname];
            }

            return result;
        }



        /// <summary>
        /// Строит отображение атрибутов объекта, риcкуя, что все будет переполнено лопатами.
        /// </summary>
        public static Hashtable Visualize(object businessObject)
        {
            // Expects a non-null object whose Attributes property returns a non-null value with a
            // non-public instance Source property holding a DataRow; either missing property gives
            // null.
            Type t = businessObject.GetType();

            System.Reflection.PropertyInfo pi_atts = t.GetProperty("Attributes");

            if (pi_atts == null)
            {
                return null;
            }

            object atts = pi_atts.GetValue(businessObject, null);

            Type at = atts.GetType();
            System.Reflection.PropertyInfo pi_source =
                at.GetProperty("Source", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            if (pi_source == null)
            {
                return null;
            }

            object row = pi_source.GetValue(atts, null);

            // The cast throws if Source holds something other than a DataRow.
            return Visualize((DataRow) row);
        }




        [Serializable]
        internal class DebugAssertException : ApplicationException
        {
            public DebugAssertException(string message)
                : base(SafeMessage(message))
            {
            }

            private static string SafeMessage(string message)
            {
                // A null or empty message gets a fixed text so the exception message is never
                // blank.
                if (string.IsNullOrEmpty(message))
                {
                    return "DebugHelper.Assert|Fail сработало";
                }

                return "Debug.Assert|Fail: " + message;
            }
        }
    }
}
