/*
 * Reads and writes configuration values addressed by section, optional subsection and attribute,
 * as strings, integers, booleans, XML text or XmlNode. Every typed getter takes a defaultValue
 * argument. The overloads are not symmetric: the bool getter and setter have no subsection form, a
 * DateTime value can be written but has no getter, and XML is written from a Stream or a string
 * but read back only as a string or node.
 */
using System;
using System.IO;
using System.Xml;

namespace TalbeVia.Common.Client.Interfaces
{
    public interface IConfigurationHelper
    {
        string GetConfigurationString(string section, string attribute, string defaultValue);
        string GetConfigurationString(string section, string subsection, string attribute, string defaultValue);
        int GetConfigurationInt(string section, string attribute, int defaultValue);
        int GetConfigurationInt(string section, string subsection, string attribute, int defaultValue);
        bool GetConfigurationBool(string section, string attribute, bool defaultValue);
        string GetConfigurationXml(string section, string subSection);
        XmlNode GetConfigurationNode(string section, string subsection);
        XmlNode GetConfigurationNodeWithoutCreating(string section, XmlNode node);
        XmlNode GetConfigurationNodeWithoutCreating(string section);
        XmlNode GetConfigurationNode(string section);
        void SetConfigurationBool(string section, string attribute, bool value);
        void SetConfigurationInt(string section, string subsection, string attribute, int value);
        void SetConfigurationInt(string section, string attribute, int value);
        void SetConfigurationString(string section, string attribute, string value);
        void SetConfigurationString(string section, string subsection, string attribute, string value);
        void SetConfigurationXml(string section, string subSection, Stream xml);
        void SetConfigurationXml(string section, string subSection, string xml);
        void SetConfigurationDateTime(string section, string attribute, DateTime value);
    }
}
