using System;
using System.ServiceProcess;
using DispenseAlpacaWindowsService.Helper;
using DispenseAlpacaWindowsService.Models;

namespace DispenseAlpacaWindowsService
{
    /// <summary>
    /// The Windows service. It creates the helpers from the settings and hands them to
    /// CymeVanDispenseWindowsService, which does the work; RunAsConsole runs it in a console.
    /// </summary>
    public class DispenseAlpacaWindowsService : ServiceBase
    {
        private CymeVanDispenseWindowsService worker;

        public DispenseAlpacaWindowsService()
        {
            ServiceName = "DispenseAlpacaWindowsService";
        }

        protected override void OnStart(string[] args)
        {
            // The cloud settings are read from alnovio-cloud-config.xml, which a first run seeds.
            ConfigurationHelper.CreateConfigurationFile();
            var configurationManager = new ConfigurationManager();
            var tokenProvider = new TokenProvider(new WebApiConfig
            {
                URL = configurationManager.AlnoVioCloudUrl,
                UserName = configurationManager.AlnoVioCloudUsername,
                Password = configurationManager.AlnoVioCloudPassword,
            });
            worker = new CymeVanDispenseWindowsService(configurationManager,
                new AlnoVioCloudHelper(tokenProvider),
                new S3Helper(configurationManager),
                tokenProvider);
            worker.OnStart();
        }

        protected override void OnStop()
        {
            worker?.OnStop();
        }

        public void RunAsConsole(string[] args)
        {
            OnStart(args);
            Console.WriteLine("Running. Press Enter to stop.");
            Console.ReadLine();
            OnStop();
        }
    }
}
