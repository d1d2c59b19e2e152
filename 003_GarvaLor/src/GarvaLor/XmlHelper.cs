/*
 * Converts objects to and from XML files with XmlSerializer. Both methods log failures through
 * LogHelper instead of throwing and report them as null or false.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace GarvaLor
{
    public class XmlHelper
    {
        /// <summary>
        /// The caller casts the result; a missing file or XML that does not match the type gives
        /// null rather than an exception.
        /// </summary>
        public static object Xml2Object(string xmlPath, Type type)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(type);
                using (StreamReader sr = new StreamReader(xmlPath))
                {
                    return ser.Deserialize(sr);
                }
            }
            catch (Exception erro)
            {
                LogHelper.WriteLog(erro.Message);
                return null;
            }
        }


        public static bool Object2Xml(string xmlSavePath, object obj)
        {
            System.IO.FileStream fs = null;
            try
            {
                // FileMode.Create replaces the content of any existing file at that path.
                fs = new System.IO.FileStream(xmlSavePath, FileMode.Create, FileAccess.ReadWrite);
                XmlSerializer xmldes = new XmlSerializer(obj.GetType());
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true;
                settings.Encoding = System.Text.Encoding.UTF8;
                XmlWriter writer = XmlWriter.Create(fs, settings);
                // An explicit namespace set is passed to Serialize in place of the serializer's
                // default one.
                XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces(
                    new XmlQualifiedName[] { new XmlQualifiedName(string.Empty ,"aa")}
                );
                xmldes.Serialize(writer, obj, nameSpace);
                fs.Close();
                return true;
            }
            catch (Exception erro)
            {
                // fs stays null when the FileStream constructor itself fails, so it is only closed
                // when it was opened.
                if (fs != null)
                    fs.Close();
                LogHelper.WriteLog(erro.Message);
                return false;
            }
        }
    }
}
