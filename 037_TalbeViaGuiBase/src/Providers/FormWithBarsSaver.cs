/*
 * Restores and saves a form's toolbar layout and ribbon commands when a persistence provider
 * raises its load and save events. On load, the bar items' image indexes are captured by item
 * name, the TOOLBARS section is restored into the form's bar manager, those indexes are written
 * back, and ribbon commands are loaded if the form is a RibbonForm. On save, the bar manager
 * layout goes into the same TOOLBARS section, and ribbon commands are then saved. Subscribe and
 * Unsubscribe attach and detach the two handlers on the provider.
 */
using System;
using System.IO;
using System.Collections;

using log4net;

using TalbeVia.Common.Client.Interfaces;
using TalbeVia.GuiBase.Interfaces;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.GuiBase.Providers
{
    ///<summary>Провайдер реализующий сохранение состояние формы</summary>
    public class FormWithBarsSaver : SubscribingProvider<IPersistenceProvider>
    {
        /// <summary>
        /// Supplies the bar manager and receives the HasBarSettings flag; when Manager is null,
        /// loading and saving do nothing.
        /// </summary>
        private readonly IFormWithBars form;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The explicit cast to IServiceProviderManagement throws InvalidCastException if the form
        /// does not implement that interface.
        /// </summary>
        public FormWithBarsSaver(IFormWithBars form) : base((IServiceProviderManagement)form)
        {
            this.form = form;
        }

        /// <summary>
        /// Writes the stored XML text into a memory stream and hands that stream to
        /// RestoreFromStream.
        /// </summary>
        protected virtual void LoadBars(string configurationName, IConfigurationHelper config)
        {
            log.Debug("Метод LoadBars, вход");

            // Проводим загрузку только если в конфигурации присутствует раздел TOOLBARS
            string strBars =
                config.GetConfigurationXml(configurationName, "TOOLBARS");
            if (string.IsNullOrEmpty(strBars) == false)
            {
                using(MemoryStream stream = new MemoryStream())
                using(TextWriter writer = new StreamWriter(stream))
                {
                    writer.Write(strBars);
                    // Flush moves the buffered characters into the memory stream before it is
                    // read.
                    writer.Flush();
                    // Writing leaves the position at the end, so without this rewind
                    // RestoreFromStream would start at the end of the data.
                    stream.Seek(0, SeekOrigin.Begin);
                    try
                    {
                        form.Manager.RestoreFromStream(stream);
                    }
                    catch (Exception)
                    {
                    }
                    writer.Close();
                    stream.Close();
                    // Set to true whenever the section is non-empty, whether or not
                    // RestoreFromStream returned normally.
                    form.HasBarSettings = true;
                }
            }
            else
            {
                // Reached when the TOOLBARS section is missing or empty.
                form.HasBarSettings = false;
            }

            log.Debug("Метод LoadBars, выход");
        }

        private void ProviderOnSave(object sender, PersistenceEventArgs e)
        {
            SaveFormSettings(e.ConfigurationName, e.Configuration);
        }

        private void ProviderOnLoad(object sender, PersistenceEventArgs e)
        {
            LoadFormSettings(e.ConfigurationName, e.Configuration);
        }

        /// <summary>
        /// Загрузка состояния формы
        /// </summary>
        protected virtual void LoadFormSettings(string configurationName, IConfigurationHelper config)
        {
            log.Debug("Метод LoadFormSettings, вход");

            if (form.Manager != null)
            {
                // Indexes are captured before LoadBars and written back after it, so items keep
                // the icons they had before the layout restore.
                Hashtable imageIndexes = SaveImageIndexes();

                LoadBars(configurationName, config);

                RestoreImageIndexes(imageIndexes);

                // Ribbon commands are loaded after the bar layout and image indexes.
                LoadRibbonSettings(configurationName, config);
            }

            log.Debug("Метод LoadFormSettings, выход");
        }

        /// <summary>
        /// Сохраняет индексы значков всех элементов панелей инструментов для формы.
        /// </summary>
        /// <returns>Хеш-таблица, содержащая индексы</returns>
        protected virtual Hashtable SaveImageIndexes()
        {
            // A null result is treated as nothing to restore by RestoreImageIndexes.
            if (form.Manager == null)
                return null;

            Hashtable indexes = new Hashtable();
            foreach (BarItem item in form.Manager.Items)
            {
                // For duplicate names the first item wins; for example, two items named "btnSave"
                // with indexes 3 and 5 store 3.
                if (indexes.ContainsKey(item.Name) == false)
                {
                    indexes.Add(item.Name, item.ImageIndex);
                }
            }
            return indexes;
        }

        /// <summary>
        /// Восстанавливает индексы значков всех элементов панелей инструментов для формы.
        /// </summary>
        /// <param name="storage">Хеш-таблица, с индексами</param>
        protected virtual void RestoreImageIndexes(Hashtable storage)
        {
            if (form.Manager == null || storage == null)
                return;

            foreach (DictionaryEntry pair in storage)
            {
                // Items are matched by name, and the null check skips names that do not resolve to
                // an item.
                BarItem item = form.Manager.Items[pair.Key.ToString()];
                if (item != null)
                {
                    // Unboxes the int that SaveImageIndexes stored for this name.
                    int imageIndex = (int)pair.Value;
                    item.ImageIndex = imageIndex;
                    // The same index is used for the disabled image.
                    item.ImageIndexDisabled = imageIndex;

                    // Every link of the item also receives the index.
                    foreach (BarItemLink link in item.Links)
                    {
                        link.ImageIndex = imageIndex;
                    }
                }
            }
        }

        /// <summary>
        /// Only a RibbonForm has ribbon commands to load; any other form returns at once.
        /// </summary>
        private void LoadRibbonSettings(string configurationName, IConfigurationHelper config)
        {
            RibbonForm ribbonForm = form as RibbonForm;

            if (ribbonForm == null)
                return;

            RibbonSettingsHelper helper = new RibbonSettingsHelper(ribbonForm, config);

            helper.LoadCommandsFromSettings(configurationName);
        }

        /// <summary>
        /// Serializes the bar manager layout into the TOOLBARS section that LoadBars reads.
        /// </summary>
        protected virtual void SaveBars(string configurationName, IConfigurationHelper config)
        {
            log.Debug("Метод SaveBars, вход");
            using (MemoryStream stream = new MemoryStream())
            {
                form.Manager.SaveToStream(stream);
                config.SetConfigurationXml(configurationName, "TOOLBARS", stream);
                stream.Close();
            }
            log.Debug("Метод SaveBars, выход");
        }

        protected virtual void SaveFormSettings(string configurationName, IConfigurationHelper config)
        {
            log.Debug("Метод SaveFormSettings, вход");

            // With no bars, nothing is written and any earlier TOOLBARS section is left as it was.
            if (form.Manager != null && form.Manager.Bars.Count > 0)
            {
                SaveBars(configurationName, config);
            }
     
            // Ribbon commands are saved only when a bar manager exists, even if there are no bars.
            if (form.Manager != null)
            {
                SaveRibbonSettings(configurationName, config);
            }

            log.Debug("Метод SaveFormSettings, выход");
        }

        /// <summary>
        /// Unlike loading, this also returns when the RibbonForm has no Ribbon control.
        /// </summary>
        private void SaveRibbonSettings(string configurationName, IConfigurationHelper config)
        {
            RibbonForm ribbonForm = form as RibbonForm;

            if (ribbonForm == null)
                return;

            RibbonControl ribbonControl = ribbonForm.Ribbon;

            if (ribbonControl == null)
                return;

            RibbonSettingsHelper helper = new RibbonSettingsHelper(ribbonForm, config);

            helper.SaveCommandsToSettings(configurationName);
        }

        /// <summary>
        /// Load and save requests from the provider are routed to LoadFormSettings and
        /// SaveFormSettings.
        /// </summary>
        protected override void Subscribe(IPersistenceProvider provider)
        {
            provider.OnLoad += ProviderOnLoad;
            provider.OnSave += ProviderOnSave;
        }

        protected override void Unsubscribe(IPersistenceProvider provider)
        {
            provider.OnLoad -= ProviderOnLoad;
            provider.OnSave -= ProviderOnSave;
        }
    }
}
