/*
 * Settings read from and written to an XML file. XmlSerializer maps each public field to an
 * element. Load records the file's path so that Save writes back to the same file, and XmlIgnore
 * keeps that path out of the XML.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace UpgraderPlus
{
    /// <summary>
    /// The settings of the upgrader, kept in Settings.xml beside the program.
    /// </summary>
    public class UIConfiguration
    {
        public const String STR_SETTINGS_FILE_NAME = "Settings.xml";

        /// <summary>
        /// XmlSerializer keeps these initial values for any element that is missing from the file.
        /// </summary>
        public String IPAddress = "";
        public String FtpUser = "";
        public String FtpPassword = "";
        public EnumLogLevel LogLevel = EnumLogLevel.INFO;
        public bool FactoryUpgradeMode;
        public bool BootRomMode;
        public bool OldBootRom;

        [XmlIgnore]
        public String strFilePath;

        public static UIConfiguration Load(String strPath)
        {
            using (FileStream file = File.OpenRead(strPath))
            {
                UIConfiguration configuration = (UIConfiguration)new XmlSerializer(typeof(UIConfiguration)).Deserialize(file);
                // Save needs this path; calling Save on an object that did not come from Load
                // fails with a null path.
                configuration.strFilePath = strPath;
                return configuration;
            }
        }//end-Load()

        public void Save()
        {
            // File.Create truncates the existing file, so the whole settings set is rewritten each
            // time.
            using (FileStream file = File.Create(strFilePath))
            {
                new XmlSerializer(typeof(UIConfiguration)).Serialize(file, this);
            }
        }//end-Save()
    }
}
