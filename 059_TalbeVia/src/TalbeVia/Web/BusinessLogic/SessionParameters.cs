using System;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.Web.BusinessLogic
{
    #region Namespace TalbeVia.Web.BusinessLogic
    /// <summary>
    /// Параметры, устанавливаемые при создании сессии и определяющие поведение сервера в сессии. 
    /// Например, при формировании информации о поручении и обходном листе в сессии X заполняются 
    /// поля ЭЦП, а во всех остальных - нет. Это помогает разграничить поведение нового и старого 
    /// клиентов.
    /// </summary>
    [Serializable]
    public class SessionParameters
    {
        #region Nested type Flags
        /// <summary>
        /// Объект, хранящий значения булевских параметров
        /// </summary>
        [Flags]
        private enum Flags
        {
            /// <summary>
            /// Values are distinct single bits so they can be combined in one field; a new flag
            /// needs the next power of two.
            /// </summary>
            FillOperationESigns = 0x1,
            FillESigns = 0x2,
            EnableUserFolders = 0x4
        }

        #endregion

        #region Nested type Constants

        /// <summary>
        /// Типизированные константы для имен параметров
        /// </summary>
        public static class Constants
        {
            /// <summary>
            ///  Пытаться перед зачитыванием данных переадресации, предварительно заполнив ЭЦП операции
            /// </summary>
            public static readonly string FillOperationESigns = Flags.FillOperationESigns.ToString();
			
            /// <summary>
            /// Заполнять информацию о подписях под подписями к документам для взаимодействия с АРМом ЭЦП
            /// </summary>
            public static readonly string FillESigns = Flags.FillESigns.ToString();

            /// <summary>
            /// Вести учет пользовательских папок, чтобы обеспечить безопасность удаления папок без переносов
            /// </summary>
            public static readonly string EnableUserFolders = Flags.EnableUserFolders.ToString();
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Создает объект управления параметрами, пригодными для взаимодействия с отдельно взятоой сессией
        /// </summary>
        public SessionParameters()
        {
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Специальный интерфейс, который обеспечивает чтение/запись параметров в сессии
        /// </summary>
        /// <param name="name">Имя устанавливаемого параметра</param>
        /// <param name="value">Значение параметра</param>
        public bool SetValue(string name, string value)
        {
            // A null name or value is rejected before parsing, so Trim in ParseFlag is never
            // called on null from here.
            if (value == null || name == null)
                return false;
            // Matching is case-insensitive and ignores surrounding spaces, so "  fillesigns "
            // selects FillESigns.
            Flags? param = ParseFlag(name);
            if (param == null)
                return false;
            bool? val = null;
            // В неопределенном состоянии или объединении битов состояния --- игнорируем преобразование
            switch (param.Value)
            {
                // Only single known flags reach the conversion; a combined name such as
                // "FillESigns, EnableUserFolders" parses, but matches no case and is refused.
                case Flags.FillOperationESigns:
                case Flags.FillESigns:
                case Flags.EnableUserFolders:
                    bool tmp;
                    // A value that does not convert to a boolean leaves val null, so the method
                    // returns false and the flags stay unchanged.
                    if (CommonUtils.TryConvertToBool(value, out tmp))
                        val = tmp;
                    break;
            }
            if (val == null)
                return false;

            // The flag is written only after both name and value are valid, so a failed call never
            // changes state.
            SetFlagValues(param.Value, val.Value);
            return true;
        }

        /// <summary>
        /// Специальный интерфейс, который обеспечивает чтение/запись параметров в сессии
        /// </summary>
        /// <param name="name">Имя запрашиваемого параметра</param>
        public string GetValue(string name)
        {
            // Unknown names give null rather than "false", so callers can tell a missing parameter
            // from an unset one.
            Flags? param = ParseFlag(name);
            if (param == null)
                return null;
            bool fl = GetFlagValue(param.Value);
            return fl ? "true" : "false";
        }

        /// <summary>
        /// Внутренний интерфейс, обеспечивающий совместимость со старыми клиентами. Клиенты не имеют 
        /// доступа к этому свойству.
        /// </summary>
        public bool SetVersion(string version)
        {
            Version ver = null;
            // A null version counts as success but keeps the defaults; a version that fails to
            // parse returns false, and the defaults are still applied.
            bool res = version == null || CommonUtils.TryParseVersion(version, out ver);
            // Сбрасываем все в состояние по умолчанию, чтобы версию можно было бы вызывать несколько раз
            FillOperationESigns = false;
            FillESigns = true;
            if (ver != null)
            {
                // Version-specific values override the defaults only when a version was parsed.
                FillOperationESigns = InitFillOperationESigns(ver);
                EnableUserFolders = InitEnableUserFolders(ver);
            }
            return res;
        }

        /// <summary>
        /// Инициализация свойства подпись в операции
        /// </summary>
        private bool InitFillOperationESigns(Version v)
        {
            Version btm = new Version(3, 0, 2, 139);
            if (v.Major == 3 && v.Minor == 0)
            {
                if (_versionCmp.Compare(v, btm) >= 0)
                    return true;
            }
            else
            {
                btm = new Version(3, 1, 0, 29);
                if (_versionCmp.Compare(v, btm) >= 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Инициализация свойства EnableUserFolders
        /// </summary>
        private bool InitEnableUserFolders(Version v)
        {
            Version btm = new Version(3, 1, 1, 20);
            if (_versionCmp.Compare(v, btm) >= 0)
                return true;
            return false;
        }

        #endregion

        /// <summary>
        /// Нужно ли подгружать в сессии информацию о подписях ЭЦП к документам--- 
        /// установленное по умолчанию значение.
        /// </summary>
        public bool FillESigns
        {
            // These properties read and write the same bit field that SetValue and GetValue use by
            // name.
            get { return GetFlagValue(Flags.FillESigns); }
            set { SetFlagValues(Flags.FillESigns, value); }
        }

        /// <summary>
        /// Подгружать ли ЭЦП операции при разборе переадресации --- установленное по 
        /// умолчанию значение. Если считать, что конкретно эта ЭЦП позволяет идентифицировать 
        /// подлинность информации в операции, то изменять этот параметр не нужно. 
        /// Переопределенное значение можно задать через SetValue(
        /// SessionParameters.Constants.FillOperationESigns, "true").
        /// </summary>
        public bool FillOperationESigns
        {
            get { return GetFlagValue(Flags.FillOperationESigns); }
            set { SetFlagValues(Flags.FillOperationESigns, value); }
        }

        /// <summary>
        /// Вести учет пользовательских папок
        /// </summary>
        public bool EnableUserFolders
        {
            get { return GetFlagValue(Flags.EnableUserFolders); }
            set { SetFlagValues(Flags.EnableUserFolders, value); }
        }
        #region Internal functions

        private static Flags? ParseFlag(string name)
        {
            try
            {
                // Enum.Parse also accepts numeric text, so "2" selects FillESigns; invalid text
                // throws and is turned into null below.
                return (Flags)Enum.Parse(typeof(Flags), name.Trim(), true);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Setting ORs in the bit and clearing masks it out; neither touches the other flags.
        /// </summary>
        private void SetFlagValues(Flags param, bool value)
        {
            if (value)
                _flags |= param;
            else
                _flags = _flags & ~param;
        }

        /// <summary>
        /// Any non-zero overlap counts as set; callers pass a single flag here.
        /// </summary>
        private bool GetFlagValue(Flags param)
        {
            return (_flags & param) != 0;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Какие значения имеют флаги. По умолчанию установлен только флаг FillESigns
        /// </summary>
        private Flags _flags = Flags.FillESigns;

        /// <summary>
        /// Справочная информация по версиям
        /// </summary>
        private static readonly VersionComparer _versionCmp = new VersionComparer(1);
        #endregion
    }
    #endregion
}
