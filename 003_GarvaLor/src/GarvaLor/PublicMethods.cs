/*
 * Helpers for the file system: one prepares the folder part of a path, and the other loads an XML
 * config object, first writing a default one when the file is missing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarvaLor
{
    public static class PublicMethods
    {
        /// <summary>
        /// Returns everything up to and including the last backslash, creating that folder if
        /// needed: C:\a\b\f.txt gives C:\a\b\. An empty string means there was no backslash or
        /// creation failed.
        /// </summary>
        public static string EnsurePathExist(this string src)
        {
            string[] arrStr = src.Split('\\');
            string str = "";
            for (int i = 0; i < arrStr.Length - 1; i++)
            {
                str = str + arrStr[i] + @"\";
            }

            if (!Directory.Exists(str))
            {
                try
                {
                    Directory.CreateDirectory(str);
                }
                catch (Exception)
                {
                    return "";
                }
            }

            return str;
        }

        // 如果不存在则创建
        public static T GetConfigObject<T>(string szConfigPath) where T : class, new()
        {
            if (!File.Exists(szConfigPath))
            {
                // With no backslash, Math.Max turns -1 into 0, so the folder is empty and only the
                // file itself is written.
                string szFolder = szConfigPath.Remove(Math.Max(szConfigPath.LastIndexOf('\\'), 0));
                if (szFolder != string.Empty && !Directory.Exists(szFolder))
                    Directory.CreateDirectory(szFolder);
                T obj = new T();
                XmlHelper.Object2Xml(szConfigPath, obj);
            }

            return XmlHelper.Xml2Object(szConfigPath, typeof(T)) as T;
        }
    }
}
