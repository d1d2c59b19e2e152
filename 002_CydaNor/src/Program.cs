/*
 * Entry point for both running and installing the service. With no arguments it hands GLM_Server
 * to the service control manager; with /i or -i in any case it installs, and with /u or -u it
 * uninstalls. Both use a TransactedInstaller around an AssemblyInstaller for this executable,
 * which finds ProjectInstaller through its RunInstaller attribute. A failed install is rolled back
 * by the transaction.
 */
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;

namespace CydaNor
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                ServiceBase[] ServicesToRun = new ServiceBase[] { new GLM_Server() };

                // Blocks while the service runs; this path is meant for a start by the service
                // control manager.
                ServiceBase.Run(ServicesToRun);                
            }
            else
            {
                // Only the first argument is read; any other value does nothing and the process
                // ends with exit code 0.
                if (args[0].ToLower() == "/i" || args[0].ToLower() == "-i")
                {
                    try
                    {
                        String[] commandLineOptions = new String[0];
                        string path = Assembly.GetExecutingAssembly().Location;

                        TransactedInstaller transactedInstaller = new TransactedInstaller();
                        AssemblyInstaller assemblyInstaller = new AssemblyInstaller(path, commandLineOptions);

                        transactedInstaller.Installers.Add(assemblyInstaller);
                        // The empty Hashtable receives the saved state that the installers record
                        // during installation.
                        transactedInstaller.Install(new Hashtable());
                    }
                    catch(Exception ex)
                    {
                        // A failed install is reported and ends the process with exit code 1.
                        Console.Error.WriteLine(ex.Message);
                        Environment.ExitCode = 1;
                    }   
                }
                else if (args[0].ToLower() == "/u" || args[0].ToLower() == "-u")
                {
                    try
                    {
                        String[] commandLineOptions = new String[0];
                        string path = Assembly.GetExecutingAssembly().Location;

                        TransactedInstaller transactedInstaller = new TransactedInstaller();
                        AssemblyInstaller assemblyInstaller = new AssemblyInstaller(path, commandLineOptions);

                        transactedInstaller.Installers.Add(assemblyInstaller);
                        // Uninstall is given no saved state.
                        transactedInstaller.Uninstall(null);
                    }
                    catch (Exception ex)
                    {
                        // As with install, an uninstall failure goes to stderr and sets exit code
                        // 1.
                        Console.Error.WriteLine(ex.Message);
                        Environment.ExitCode = 1;
                    }                   
                }

                return;
            }
        }
    }
}
