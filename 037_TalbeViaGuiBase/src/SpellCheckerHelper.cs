/*
 * Loads spell-checking dictionaries once into a shared singleton and attaches DevExpress
 * as-you-type checking to WinForms controls. The Lazy instance's constructor reads the enabled
 * flag from the user configuration and, when it is on, builds and loads a main and a custom
 * dictionary; a value passed earlier to SetEnabled is applied right after that. Initialize
 * triggers the load on a long-running task. InitSpellCheckingForControl then gives each control
 * its own SpellChecker over the shared dictionaries. Turning checking on after a disabled start
 * saves the flag and loads the dictionaries at that point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using DevExpress.XtraSpellChecker;
using DevExpress.XtraSpellChecker.Native;
using log4net;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.GuiBase
{
	[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses"), SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
    public sealed class SpellCheckerHelper
    {
        public enum SpellCheckerControlType
        {
            TextEdit,

            MemoEdit,
        }

        private static readonly ILog _log = LogManager.GetLogger(typeof(SpellCheckerHelper));

        /// <summary>
        /// This class fills it only in InternalInitialize, after both dictionaries have loaded.
        /// </summary>
        private readonly SharedDictionaryStorage _storage = new SharedDictionaryStorage();

        private int _suggestionLimit;
        private bool _spellCheckingEnabled;

        private SpellCheckerHelper()
        {
            InternalInitialize();
        }

        private static readonly Lazy<SpellCheckerHelper> LazyInstance
            = new Lazy<SpellCheckerHelper>(CreateSpellCheckerHelper, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);

        public static SpellCheckerHelper Instance
        {
            get { return LazyInstance.Value; }
        }

        private static SpellCheckerHelper CreateSpellCheckerHelper()
        {
            var helper = new SpellCheckerHelper();

            // Example: the stored flag is false and SetEnabled(true) was called before first use.
            // The constructor returns without loading. This setter then saves true and, if the
            // storage holds no dictionaries, runs InternalInitialize, which reads the flag back
            // right after it was written.
            if (_enabled.HasValue)
                helper.SpellCheckingEnabled = _enabled.Value;

            return helper;
        }

        public DictionaryCollection Dictionaries
        {
            get { return _storage.Dictionaries; }
        }

        /// <summary>
        /// Null until SetEnabled is called; it holds the value for an instance not created yet.
        /// </summary>
        private static bool? _enabled;

        public bool SpellCheckingEnabled
        {
            get { return _spellCheckingEnabled; }
            set
            {
                // An unchanged value returns early and writes nothing. Turning checking off keeps
                // the loaded dictionaries, so turning it back on does not reload them.
                if (_spellCheckingEnabled == value)
                    return;

                _spellCheckingEnabled = value;
                ConfigurationHelper.UserConfig.SetConfigurationBool("SpellCheckerOptions", "SpellCheckerEnabled", _spellCheckingEnabled);

                // Dictionaries stay empty when startup found checking disabled. Turning it on
                // later loads them.
                if (value && _storage.Dictionaries.Count == 0)
                    InternalInitialize();
            }
        }

        /// <summary>
        /// Установка первичного, до инициализации <see cref="SpellCheckerHelper.Instance"/> состояния включения
        /// </summary>
        /// <param name="value"></param>
        public static void SetEnabled(bool value)
        {
            _enabled = value;
            // Without this check, reading Value would create the instance and load the
            // dictionaries just to set the flag.
            if (LazyInstance.IsValueCreated)
                LazyInstance.Value.SpellCheckingEnabled = value;
        }        

        /// <summary>
        /// Инициализация перед первым 
        /// </summary>
        public static void Initialize()
        {
            // StartNew returns at once, so the calling thread is not held up by the load; the
            // returned flag is discarded. With ExecutionAndPublication, any other Instance access
            // during the load waits until the load ends.
            Task.Factory
                .StartNew(() =>
                              {
                                  return Instance.SpellCheckingEnabled;
                              }, TaskCreationOptions.LongRunning)
                .IgnoreExceptions();
        }


        [Pure]
        public List<SpellChecker> InitSpellCheckingForControls(List<Control> controls)
        {
            // Returns null, not an empty list, when checking is off. Null controls are skipped,
            // and the remaining controls map to one result each, in order.
            if (SpellCheckingEnabled)
                return controls.Where(p => p != null).Select(InitSpellCheckingForControl).ToList();

            return null;
        }

        [Pure]
        public SpellChecker InitSpellCheckingForControl(Control control)
        {
            if (!SpellCheckingEnabled)
                return null;

            // Each control gets its own SpellChecker, but the dictionary objects come from the
            // singleton's storage.
            var spellChecker = new SpellChecker();
            spellChecker.Dictionaries.AddRange(Instance.Dictionaries);

            spellChecker.SpellCheckMode = SpellCheckMode.AsYouType;
            // The limit comes from SpellCheckerOptionsLimit, default 5. It is read together with
            // the dictionaries, also when checking is turned on after a disabled startup.
            spellChecker.CheckAsYouTypeOptions.SuggestionCount = _suggestionLimit;

            spellChecker.SetShowSpellCheckMenu(control, true);

            spellChecker.Check(control);

            return spellChecker;
        }

        public void RegisterType(Type type, SpellCheckerControlType controlType)
        {
            // Both kinds use SimpleTextEditTextController and differ only in the text box finder.
            // Registration goes to the global Default managers, and values outside the two cases
            // register nothing.
            switch (controlType)
            {
                case SpellCheckerControlType.MemoEdit:
                    SpellCheckTextControllersManager.Default.RegisterClass(type, typeof(SimpleTextEditTextController));
                    SpellCheckTextBoxBaseFinderManager.Default.RegisterClass(type, typeof(MemoEditTextBoxFinder));
                    break;
                case SpellCheckerControlType.TextEdit:
                    SpellCheckTextControllersManager.Default.RegisterClass(type, typeof(SimpleTextEditTextController));
                    SpellCheckTextBoxBaseFinderManager.Default.RegisterClass(type, typeof(TextEditTextBoxFinder));
                    break;
            }
        }

        /// <summary>
        /// Every path and setting is resolved and both dictionaries are loaded before the storage
        /// is cleared and refilled. An exception at any step is therefore only logged and leaves
        /// the earlier dictionaries in place.
        /// </summary>
        private void InternalInitialize()
        {
            try
            {
                _spellCheckingEnabled = ConfigurationHelper.UserConfig.GetConfigurationBool("SpellCheckerOptions",
                                                                                            "SpellCheckerEnabled",
                                                                                            true);

                if (!_spellCheckingEnabled)
                    return;

                // GetDirectoryName gives null for a root path. The empty string then makes
                // Path.Combine return the configured name unchanged.
                var ExePath = Path.GetDirectoryName(Application.ExecutablePath) ?? String.Empty;

                var appSettingsPath = AppSettingsHelper.GetLocalSettingsRootPath(CommonUtils.ProductName,
                                                                                  CommonUtils.ApplicationVersion);

                // Path.Combine returns its second part as is when that part is rooted, so an
                // absolute path in the settings overrides the executable folder.
                var dictionaryFilePath = Path.Combine(ExePath, AppSettingsHelper.GetAppSettingsString("SpellCheckerDictionaryFileName", @"Dictionaries\Dictionary.dic"));
                var grammarFilePath = Path.Combine(ExePath, AppSettingsHelper.GetAppSettingsString("SpellCheckerGrammarFileName", @"Dictionaries\Dictionary.aff"));
                var alphabetFilePath = Path.Combine(ExePath, AppSettingsHelper.GetAppSettingsString("SpellCheckerAlphabetFileName", @"Dictionaries\Alphabet.aff"));
                // The custom dictionary lives under the per-user settings root, not next to the
                // executable.
                var customDictionaryFilePath = Path.Combine(appSettingsPath, AppSettingsHelper.GetAppSettingsString("SpellCheckerCustomDictionaryFileName", @"Dictionaries\CustomDictionary.dic"));
                var culture = AppSettingsHelper.GetAppSettingsString("SpellCheckerCulture", @"ru-RU");

                // A non-numeric setting throws FormatException here. The catch logs it, and
                // nothing below runs, so this call loads no dictionaries.
                _suggestionLimit = Convert.ToInt32(AppSettingsHelper.GetAppSettingsString("SpellCheckerOptionsLimit", "5"));

                var customDictionaryFolder = Path.GetDirectoryName(customDictionaryFilePath) ?? String.Empty;

                if (!Directory.Exists(customDictionaryFolder))
                    Directory.CreateDirectory(customDictionaryFolder);

                if (!File.Exists(customDictionaryFilePath))
                {
                    // Creates an empty file and closes the writer at once, so the custom
                    // dictionary has a file to load.
                    using (File.CreateText(customDictionaryFilePath))
                    {
                    }
                }

                var openOfficeDictionary =
                    new SpellCheckerOpenOfficeDictionary
                        {
                            DictionaryPath = dictionaryFilePath,
                            GrammarPath = grammarFilePath,
                            AlphabetPath = alphabetFilePath,
                            Culture = new CultureInfo(culture)
                        };

                var customDictionary =
                    new SpellCheckerCustomDictionary
                        {
                            AlphabetPath = alphabetFilePath, Culture = new CultureInfo(culture),
                            DictionaryPath = customDictionaryFilePath
                        };

                _log.Info("openOfficeDictionary.Load, start");
                openOfficeDictionary.Load();
                _log.Info("openOfficeDictionary.Load, end");

                customDictionary.Load();

                _storage.Dictionaries.Clear();
                _storage.Dictionaries.Add(openOfficeDictionary);
                _storage.Dictionaries.Add(customDictionary);
            }
            catch (Exception ex)
            {
                _log.Error("Ошибка загрузки словарей для проверки орфографии", ex);
            }
        }
    }
}
