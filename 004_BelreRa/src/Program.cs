/*
 * Creates the shared App.env at startup; MainWindow reads OEM and config path from it.
 */
using GarvaLor;

namespace BelreRa
{
    public partial class App
    {
        public static CommonEnvironment env = null;

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            env = new CommonEnvironment();
        }
    }
}
