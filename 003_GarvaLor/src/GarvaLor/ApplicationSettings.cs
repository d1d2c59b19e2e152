/*
 * Holds the application's persisted settings as an XML document whose root element is Settings. It
 * stores the interface language, the server address and port, and one PageItemSettings for each
 * ProjectPage value. XmlSerializer builds the object through the parameterless constructor and
 * then assigns each element it finds. The constructor's values therefore act as defaults for any
 * element missing from the file.
 */
using System.Xml;
using System.Xml.Serialization;
using PageCtrl;


namespace GarvaLor
{
    /// <summary>
    /// Application settings container class for XML serialization.
    /// </summary>
    [XmlRoot("Settings")]
    public class ApplicationSettings
    {
        /// <summary>
        /// Every page starts with its own PageItemSettings tied to its ProjectPage, and the
        /// language starts as en-us. ServerIPAddress and Port stay null until a file supplies them.
        /// A file that holds only LangType still yields usable settings for all seven pages.
        /// </summary>
        public ApplicationSettings()
        {
            // Each settings object is built from its matching page value. When pages are added,
            // the property name and the page passed in must stay paired.
            PageSettings_CurrentUsage = new PageCtrl.PageItemSettings(ProjectPage.CurrentUsage);
            PageSettings_UsageTrend = new PageCtrl.PageItemSettings(ProjectPage.UsageTrend);
            PageSettings_EfficencyAnalysis = new PageCtrl.PageItemSettings(ProjectPage.EfficencyAnalysis);
            PageSettings_UsedTimeAnalysis = new PageCtrl.PageItemSettings(ProjectPage.UsedTimeAnalysis);
            PageSettings_UserUsageStatus = new PageCtrl.PageItemSettings(ProjectPage.UserUsageStatus);
            PageSettings_UsageSummary = new PageCtrl.PageItemSettings(ProjectPage.UsageSummary);
            PageSettings_Uniform = new PageCtrl.PageItemSettings(ProjectPage.Uniform);
            LangType = "en-us";
        }
        /// <summary>
        /// LangType.
        /// </summary>
        [XmlElement("LangType")]
        public string LangType { get; set; }

        /// <summary>
        /// serverIPAddress.
        /// </summary>
        [XmlElement("ServerIPAddress")]
        public string ServerIPAddress { get; set; }

        /// <summary>
        /// port.
        /// </summary>
        [XmlElement("Port")]
        public string Port { get; set; }
        /// <summary>
        /// PageSettings_CurrentUsage.
        /// </summary>
        [XmlElement("PageSettings_CurrentUsage")]
        public PageCtrl.PageItemSettings PageSettings_CurrentUsage { get; set; }
        /// <summary>
        /// PageSettings_UsageTrend.
        /// </summary>
        [XmlElement("PageSettings_UsageTrend")]
        public PageCtrl.PageItemSettings PageSettings_UsageTrend { get; set; }
        /// <summary>
        /// PageSettings_EfficencyAnalysis.
        /// </summary>
        [XmlElement("PageSettings_EfficencyAnalysis")]
        public PageCtrl.PageItemSettings PageSettings_EfficencyAnalysis { get; set; }
        /// <summary>
        /// PageSettings_UsedTimeAnalysis.
        /// </summary>
        [XmlElement("PageSettings_UsedTimeAnalysis")]
        public PageCtrl.PageItemSettings PageSettings_UsedTimeAnalysis { get; set; }
        /// <summary>
        /// PageSettings_UserUsageStatus.
        /// </summary>
        [XmlElement("PageSettings_UserUsageStatus")]
        public PageCtrl.PageItemSettings PageSettings_UserUsageStatus { get; set; }
        /// <summary>
        /// PageSettings_UsageSummary.
        /// </summary>
        [XmlElement("PageSettings_UsageSummary")]
        public PageCtrl.PageItemSettings PageSettings_UsageSummary { get; set; }
        /// <summary>
        /// PageSettings_Uniform.
        /// </summary>
        [XmlElement("PageSettings_Uniform")]
        public PageCtrl.PageItemSettings PageSettings_Uniform { get; set; }
        
    }
}
