/*
 * Seeds alnovio-cloud-config.xml from the executable's .config file when it is absent, and looks
 * up appSettings values in it by key. GetConfigValue reads and parses the file again on every
 * call.
 */
using NLog;
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DispenseAlpacaWindowsService.Helper
{
    /// <summary>
    /// Reads appSettings entries from alnovio-cloud-config.xml next to the executable. It is seeded
    /// once from the app's own .config file.
    /// </summary>
    public static class ConfigurationHelper
    {
        private const string CONFIG_FILE_NAME = "alnovio-cloud-config.xml";
        private static Logger logger = LogManager.GetLogger("AlnovioSync");

        public static void CreateConfigurationFile()
        {
            var destConfig = Path.Combine(Application.StartupPath, CONFIG_FILE_NAME);
            // An existing file is never overwritten, so edits made to it survive restarts.
            if (File.Exists(destConfig))
            {
                return;
            }

            // Argument 0 is the executable path, so Service.exe gives Service.exe.config; if that
            // file is also missing, nothing is created and every lookup returns "".
            var appConfigFilePath = Environment.GetCommandLineArgs()[0] + ".config";

            if (File.Exists(appConfigFilePath))
            {
                File.Copy(appConfigFilePath, destConfig);
            }
        }
        public static string GetConfigValue(string configKey)
        {
            var value = "";
            var configPath = Path.Combine(Application.StartupPath, CONFIG_FILE_NAME);
            if (File.Exists(configPath))
            {
                var xmlFile = File.ReadAllText(configPath);

                var xmlDocument = new XmlDocument();
                // With no resolver, the parser does not fetch external resources named in the
                // document.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(xmlFile);

                var selectNodes = xmlDocument.DocumentElement.SelectNodes("//configuration/appSettings/add");
                foreach (XmlNode node in selectNodes)
                {
                    // A missing key or value attribute reads as "", so a missing setting and an
                    // empty one look the same to callers.
                    var key = node.Attributes["key"] != null ? node.Attributes["key"].Value : "";
                    var nodeValue = node.Attributes["value"] != null ? node.Attributes["value"].Value : "";

                    // The first matching add element wins; later duplicates are ignored.
                    if (key == configKey)
                    {
                        value = nodeValue;
                        break;
                    }
                }
            }
            return value;
        }
    }
}
