/*
 * XML-serialized window preferences: MainWindow loads them from the config file at startup and
 * writes them back on close; both flags start as false.
 */
using System.Xml.Serialization;
namespace BelreRa
{
    /// <summary>
    /// set basic config
    /// </summary>
    [XmlRoot("Settings")]
    public class Settings
    {
        public Settings()
        {
            this.IsAutoUpdate = false;
            this.BIsShow3DView = false;
        }

        [XmlElement("IsAutoUpdate")]
        public bool IsAutoUpdate
        {
            get;
            set;
        }

        [XmlElement("IsShow3DView")]
        public bool BIsShow3DView
        {
            get;
            set;
        }
    }
}
