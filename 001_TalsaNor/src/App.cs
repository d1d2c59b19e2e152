/*
 * Creates the shared CommonEnvironment at startup and exposes it through a static field.
 */
using GarvaLor;

namespace TalsaNor
{
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            env = new CommonEnvironment();
        }

        public static CommonEnvironment env = null;
    }
}
