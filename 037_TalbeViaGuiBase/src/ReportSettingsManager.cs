/*
 * Stores report parameter values in the user settings as one XML node per report under the
 * ReportSettings section, and reads them back as key and text pairs. Saving writes each parameter
 * as a child element whose name is the key with a fixed prefix. Loading takes the child elements
 * of that node and strips the prefix to recover the keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using log4net;
using System.Xml;
using System.Reflection;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Služba zajišťující uložení parametrů pro reporty v souboru UserSettings.xml
    /// </summary>
    [Serializable]
    public class ReportSettingsManager : IReportSettingsManager
    {
        const string ParamPrefix = "Param_";
        const string ReportPrefix = "Report_";

        /// <summary>
        /// Defaults to the class's own log4net logger. The second constructor replaces it, which a
        /// readonly field allows only inside a constructor.
        /// </summary>
        readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ReportSettingsManager()
        {
        }

        public ReportSettingsManager(log4net.ILog log)
        {
            this.log = log;
        }

        /// <summary>
        /// Nastaví hodnoty parametrů pro report
        /// </summary>
        /// <param name="reportId">id reportu</param>
        public void SetParametersForReport(int reportId, IEnumerable<ParamWithValue> paramValues)
        {
            // Example: report 7 with key From and value a<b builds
            // <Param_From>a&lt;b</Param_From>, stored under the node Report_7.
            StringBuilder sb = new StringBuilder();

            foreach (var paramValue in paramValues)
            {
                // A key that makes an invalid XML element name throws from VerifyName and is only
                // logged, so that parameter is skipped and the rest are still saved.
                try
                {
                    string id = ParamPrefix + paramValue.Key;
                    sb.AppendFormat("<{0}>{1}</{0}>", XmlConvert.VerifyName(id), SecurityElement.Escape(Convert.ToString(paramValue.Value)));
                }
                catch (XmlException ex)
                {
                    log.Error(string.Format("Error save parameters into UserSettings.xml: Not valid xml name \"{0}\"", paramValue.Key), ex);
                }

            }

            ConfigurationHelper.UserConfig.SetConfigurationXml("ReportSettings", GetReportNodeName(reportId), sb.ToString());
            // Saved straight after writing, so each call persists its values at once.
            ConfigurationHelper.UserConfig.SaveSettings();
        }

        /// <summary>
        /// Vrací předchozí nastavené hodnoty parametrů pro daný report
        /// </summary>
        public IEnumerable<ParamWithValue> GetParamValuesForReport(int reportId)
        {
            XmlNode node = ConfigurationHelper.UserConfig.GetConfigurationNode("ReportSettings", GetReportNodeName(reportId));

            // Each value is returned as its element's InnerText, so the escaping is undone and
            // every value comes back as a string, whatever type it had when saved.
            return node.ChildNodes.Cast<XmlNode>()
                .Select(paramNode => new ParamWithValue(paramNode.Name.Replace(ParamPrefix, ""), paramNode.InnerText))
                .ToList();
        }

        /// <summary>
        /// Gives Report_ followed by the id, for example Report_42. Saving and loading both use it,
        /// so their node names match.
        /// </summary>
        private string GetReportNodeName(int reportId)
        {
            return string.Format("{0}{1}", ReportPrefix, reportId);
        }
    }
}
