/*
 * Registers the executable as an automatically started Windows service running as LocalSystem,
 * with its service name read from the assembly's config file when the installer is constructed.
 * The install framework creates this class, runs the two child installers added in
 * InitializeComponent, and then calls the OnAfter hooks. After installing, it calls
 * InternalInstall.Install and records a flag in savedState. Rollback checks that flag, so
 * InternalInstall.UnInstall runs only if that step finished, while uninstall calls it
 * unconditionally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Configuration.Install;
using System.ServiceProcess;
using TalbeVia.ServerService.Properties;


namespace TalbeVia.ServerService
{
    /// <summary>
    /// RunInstaller(true) lets installer tools find this class by reflection and create it.
    /// </summary>
    [RunInstaller(true)]
    public class ServiceInstaller : Installer
    {
        /// <summary>
        /// Key written to savedState after the extra install step; rollback checks only that the
        /// key is present, not its value.
        /// </summary>
        private const string INTERNAL_INSTALL_KEY = "InternalInstall";

        #region Initialize
        #region Designer components
        private IContainer components;
        private System.ServiceProcess.ServiceInstaller serviceInstaller;
        private ServiceProcessInstaller serviceProcessInstaller;
        #endregion

        #region constructor
        public ServiceInstaller()
        {
            InitializeComponent();

            // Set the service name
            // Default service name is the default for the DorvaDor. You can
            // override this in the DorvaDorService.exe.config file
            string serviceName = "DorvaDor";
            // The path is the running assembly plus ".config", so Service.exe reads
            // Service.exe.config; if that file is absent, StreamReader throws and construction
            // fails.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location + ".config";

            var doc = new XmlDocument();
            using (var reader = new StreamReader(path))
            {
                doc.Load(reader);
            }

            var element = doc.DocumentElement;
            if (element != null)
            {
                // Finds the first appSettings add element at any depth whose key is ServiceName;
                // if none exists, the default name stays.
                var appSettings = element.SelectSingleNode("descendant::appSettings/add[@key='ServiceName']");

                XmlNode valueAttribute = appSettings == null ? null : appSettings.Attributes.GetNamedItem("value");

                string value = valueAttribute == null ? null : valueAttribute.Value;
                // An empty value keeps the default "DorvaDor".
                if (!String.IsNullOrEmpty(value))
                {

                    serviceName = value;
                }
            }
            // Overwrites the name assigned in InitializeComponent, so the config value takes
            // effect.
            this.serviceInstaller.ServiceName = serviceName;
            this.serviceInstaller.DisplayName = Resources.ServiceDisplayName;
            this.serviceInstaller.Description = Resources.ServiceDescription;
        }

        #endregion
        #endregion

        #region Override OnAfterInstall

        protected override void OnAfterInstall(IDictionary savedState)
        {
            base.OnAfterInstall(savedState);

            InternalInstall.Install();
            // Set only after Install returns, so if Install throws, the key stays unset and
            // rollback skips UnInstall.
            savedState[INTERNAL_INSTALL_KEY] = 1;
        }

        #endregion

        #region Override OnAfterUnInstall

        protected override void OnAfterUninstall(IDictionary savedState)
        {
            base.OnAfterUninstall(savedState);

            InternalInstall.UnInstall();
        }

        #endregion

        #region Override OnAfterRollBack

        protected override void OnAfterRollback(IDictionary savedState)
        {
            base.OnAfterRollback(savedState);

            if (savedState.Contains(INTERNAL_INSTALL_KEY))
            {
                InternalInstall.UnInstall();
            }
        }

        #endregion

        #region Override Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceInstaller = new System.ServiceProcess.ServiceInstaller();
            this.serviceProcessInstaller = new ServiceProcessInstaller();
            // 
            // serviceInstaller
            // 
            // the ServiceName is set in the constructor, and can be modified in the DorvaDorService.exe.config file on the appSettings. 
            this.serviceInstaller.ServiceName = "DorvaDor";
            // 
            // serviceInstaller
            // 
            this.serviceInstaller.StartType = ServiceStartMode.Automatic;
            // 
            // serviceProcessInstaller
            // 
            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller.Password = null;
            this.serviceProcessInstaller.Username = null;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new Installer[] {
                this.serviceInstaller,
                this.serviceProcessInstaller});
        }

        #endregion
    }
}
