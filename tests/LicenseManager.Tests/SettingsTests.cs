/*
 * Saves the service settings with XmlHelper after a failed save to the same path, then reads
 * LogPath back to show that the second save took effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarvaLor;
using Xunit;

namespace LicenseManager.Tests
{
    /// <summary>
    /// The service's Config.xml as the control program writes it through XmlHelper.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void AFailedSaveLeavesTheFileFreeForTheNextSave()
        {
            string path = Path.Combine(Path.GetTempPath(), "lmtest_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // The test expects saving a Dictionary to return false, and the next save to the
                // same path must still succeed.
                Assert.False(XmlHelper.Object2Xml(path, new Dictionary<string, string>()));
                Assert.True(XmlHelper.Object2Xml(path, new GLMServiceSettings { LogPath = "/var/log/lmgrd.log" }));

                Assert.Equal("/var/log/lmgrd.log", ((GLMServiceSettings)XmlHelper.Xml2Object(path, typeof(GLMServiceSettings))).LogPath);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
