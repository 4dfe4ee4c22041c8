/*
 * Holds the fixed strings the converter shares: command-line switches, where login, password and
 * each UI mode accept several spellings, the names of application settings, the directory names
 * for source, patched and failed card XML, and the file mask for patch sources. AssemblyLocation
 * is read once, when the class is first used.
 */
using System.Reflection;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
    public static class Constants
    {
        // Options
        public const string UserNameOption = "-u";
        public const string UserNameOption1 = "-user";
        public const string UserNameOption2 = "-login";
        
        public const string PasswordOption = "-p";
        public const string PasswordOption1 = "-pwd";
        public const string PasswordOption2 = "-password";

        public const string ShowUIOption1 = "-ui";
        public const string ShowUIOption2 = "-showui";
        public const string ShowUIOption3 = "-uimode";

        public const string NoUIOption1 = "-noui";
        public const string NoUIOption2 = "-silent";
        public const string NoUIOption3 = "-silentmode";

        public const string LoadOption = "-load";
        public const string CompileOption = "-compile";
        public const string CompileAndSaveOption = "-save";

        /// <summary>
        /// Path of the assembly that holds this class, because GetExecutingAssembly is called from
        /// code inside it.
        /// </summary>
        public static readonly string AssemblyLocation = Assembly.GetExecutingAssembly().Location;

        // Application settings
        public static readonly string ServerLoginParameter = "ServerLogin";
        public static readonly string ServerPasswordParameter = "ServerPassword";
        public static readonly string WindowsAuthenticationParameter = "WindowsAuthentication";
        public static readonly string AppServerWaitingTimeParameter = "AppServerWaitingTime";

        public static readonly string SourceCardsDirectoryName = "ActiveCardsXml";
        public static readonly string PatchedCardsDirectoryName = "ReadyActiveCardsXml";
        public static readonly string FailedCardsDirectoryName = "FailedActiveCardsXml";

        public static readonly string CardXmlPatchesDirectory = "CardXmlPatchesDirectory";
        public static readonly string NeedApllyPatches = "ApplyPatches";
        public static readonly string CardXmlPatchesReferencedAssemblies = "CardXmlPatchesReferencedAssemblies";

        /// <summary>
        /// Matches patch source files such as CardXmlPatch_030100031_20130415_001.cs.
        /// </summary>
        public static readonly string CardXmlPathFileMask = "CardXmlPatch*.cs";
    }
}
