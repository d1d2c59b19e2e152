/*
 * XML-serialised service settings, stored under a root element Config with one element per
 * property. GetServiceConfig writes a file holding the constructor's defaults when none exists,
 * then reads the file back, so defaults and stored values come through the same deserialisation.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace GarvaLor
{
    [XmlRoot("Config")]
    public class GLMServiceSettings
    {
        public GLMServiceSettings()
        {
            LogPath = "";
            ServerAddress = "localhost";
            Port = "";
            WatchedFileName = "";
        }

        [XmlElement("LogPath")]
        public string LogPath { get; set; }

        [XmlElement("ServerAddress")]
        public string ServerAddress { get; set; }

        [XmlElement("Port")]
        public string Port { get; set; }

        [XmlElement("WatchedFileName")]
        public string WatchedFileName { get; set; }

        /// <summary>
        /// Files store the element name given in the attribute, not the property name, so changing
        /// that string stops existing files from filling this property.
        /// </summary>
        [XmlElement("WatchedDirectroy")]
        public string WatchedDirectory { get; set; }

        public static GLMServiceSettings GetServiceConfig(string strConfigPath)
        {
            // 文件不存在就创建 
            if (!File.Exists(strConfigPath))
            {
                // The folder is everything before the last backslash of the path.
                string strFolder = strConfigPath.Remove(strConfigPath.LastIndexOf('\\'));
                if (!Directory.Exists(strFolder))
                    Directory.CreateDirectory(strFolder);

                GLMServiceSettings setting = new GLMServiceSettings();
                XmlHelper.Object2Xml(strConfigPath, setting);
            }

            // Returns null when the file cannot be read or parsed, because Xml2Object logs the
            // error and returns null instead of throwing.
            return XmlHelper.Xml2Object(strConfigPath, typeof(GLMServiceSettings)) as GLMServiceSettings;
        }

    }
}
