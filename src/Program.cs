/*
 * Sets process-wide JSON defaults, then creates DispenseAlpacaWindowsService and hands it the
 * command-line arguments.
 */
using Newtonsoft.Json;
using System.ServiceProcess;

namespace DispenseAlpacaWindowsService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var jsonSettings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
            // DefaultSettings is global, so every later JsonConvert call without its own settings
            // skips reference loops instead of throwing.
            JsonConvert.DefaultSettings = () => jsonSettings;
            var service = new DispenseAlpacaWindowsService();
            service.RunAsConsole(args);
        }
    }
}
