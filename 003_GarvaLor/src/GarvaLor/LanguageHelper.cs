/*
 * Loads a XAML ResourceDictionary from a file named after a language key, in a folder beside the
 * given assembly. CreateInstance builds the path with LocationWithoutName and ConnectPath, reads
 * the file through GetLanguageResource, and returns null when the file is missing, empty or not a
 * ResourceDictionary, or when anything throws.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Markup;

namespace GarvaLor
{
    public class LanguageHelper
    {
        public string ConfigFilePath { get; set; }

        public string LanConfigPropertyName { get; set; }

        public string ResourcesFolderName { get; set; }

        public string CurrentLanFilePath { get; private set; }

        /// <summary>
        /// XmlIgnore keeps the loaded dictionary out of XmlSerializer output, so serializing the
        /// helper writes only its string properties.
        /// </summary>
        [XmlIgnore]
        public ResourceDictionary TransTable { get; set; }

        /// <summary>
        /// Returns null for a missing file, for content that is not a ResourceDictionary, or for a
        /// dictionary with no entries; a parse failure is not caught here and reaches the caller.
        /// </summary>
        public static ResourceDictionary GetLanguageResource(string resourcePath)
        {
            if (!File.Exists(resourcePath))
            {
                return null;
            }

            XmlTextReader reader = new XmlTextReader(resourcePath);
            // A DTD in the file makes the read throw instead of being processed.
            reader.DtdProcessing = DtdProcessing.Prohibit;
            XmlReaderSettings settings = new XmlReaderSettings();
            XmlReader xml = XmlReader.Create(reader, settings);
            ResourceDictionary dictionary;
            try
            {
                dictionary = XamlReader.Load(xml) as ResourceDictionary;
            }
            finally
            {
                // Closing in finally releases the file even when XamlReader.Load throws.
                reader.Close();
            }
            if (dictionary == null)
            {
                return null;
            }
            else
            {
                if (dictionary.Count <= 0)
                {
                    return null;
                }

                return dictionary;
            }
        }

        /// <summary>
        /// Builds the assembly folder plus resourcesFolderName plus languageKey.xaml, so folder
        /// Lang and key en give a path ending in Lang\en.xaml. A null assembly gives an empty
        /// folder and so null, and any exception also gives null.
        /// </summary>
        public static LanguageHelper CreateInstance(Assembly assembly, string resourcesFolderName, string languageKey)
        {
            try
            {
                string resourcesPath = assembly.LocationWithoutName();
                if (string.IsNullOrEmpty(resourcesPath))
                {
                    return null;
                }

                resourcesPath = resourcesPath.ConnectPath(resourcesFolderName);
                resourcesPath = resourcesPath.ConnectPath(languageKey + ".xaml");

                LanguageHelper instance = new LanguageHelper();
                instance.TransTable = GetLanguageResource(resourcesPath);
                instance.CurrentLanFilePath = resourcesPath;

                if (instance.TransTable == null)
                {
                    return null;
                }                

                return instance;
            }
            catch
            {
                return null;
            }
        }
    }
}
