using System;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Cравнение версий
    /// </summary>
    public class VersionComparer : IComparer<Version>
    {        
        /// <summary>
        /// Gets or sets Level.
        /// </summary>
        private int Level { get; set; }

        /// <summary>
        /// Default resolves to Builds inside Compare, so this constructor ignores the revision
        /// number.
        /// </summary>
        public VersionComparer() : this(CompareLevels.Default)
        {
        }

        public VersionComparer (int level)
        {
            this.Level = level;
        }

        /// <summary>
        /// Сравнение версий
        /// </summary>
        /// <param name="x">первая версия</param>
        /// <param name="y">вторая версия</param>
        /// <returns></returns>
        public int Compare(Version x, Version y)
        {
            // Uses the level given to the constructor. The static overload lets callers pass a
            // level for each call.
            return Compare(this.Level, x, y);
        }
        
        /// <summary>
        /// Уровни сравнения версий
        /// </summary>
        public static class CompareLevels
        {
            /// <summary>
            /// 0 or any negative value is treated as Builds by Compare.
            /// </summary>
            public const int Default = 0;
            
            // Сравнигие полное
            public const int Full = 1;

            /// <summary>
            /// Сравнения до второго уровня- построения
            /// </summary>
            public const int Builds = 2;

            /// <summary>
            /// Compares the major and minor numbers only.
            /// </summary>
            public const int Minor = 3;

            /// <summary>
            /// Сравнения до первого уровня- магистраьной версии
            /// </summary>
            public const int Major = 4;

            /// <summary>
            /// Отмена сравнения
            /// </summary>
            public const int None = 5;
        }

        /// <summary>
        /// Сравнение версий
        /// </summary>
        /// <param name="level">уровень детальности (0-4)</param>
        /// <param name="x">первая версия</param>
        /// <param name="y">вторая версия</param>
        /// <returns></returns>
        public static int Compare(int level, Version x, Version y)
        {
            if (level <= 0)
            {
                level = CompareLevels.Builds;
            }
            // None, or any higher value, makes every pair of versions equal, null included.
            if (level >= CompareLevels.None)
            {
                return 0;
            }
            
            // Compares references, so the same object or two nulls give 0 here. Different objects
            // with the same numbers go on to the field checks.
            if (x == y)
            {
                return 0;
            }

            // Null sorts before any version.
            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            int result;
            result = x.Major.CompareTo(y.Major);
            if (result != 0)
            {
                return result;
            }

            // A larger level number means a coarser comparison. Each level stops after its own
            // part.
            if (level >= CompareLevels.Major)
            {
                return 0;
            }

            result = x.Minor.CompareTo(y.Minor);
            if (result != 0)
            {
                return result;
            }

            if (level >= CompareLevels.Minor)
            {
                return 0;
            }

            // An unset Build in System.Version is -1, so 1.2 sorts before 1.2.0.
            result = x.Build.CompareTo(y.Build);
            if (result != 0)
            {
                return result;
            }

            if (level >= CompareLevels.Builds)
            {
                return 0;
            }

            // Reached only for Full. An unset Revision is -1 and sorts first.
            result = x.Revision.CompareTo(y.Revision);
            return result;
        }
    }
}
