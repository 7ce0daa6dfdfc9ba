/*
 * Cloud URL and login credentials, filled from configuration in OnStart and passed to the cloud
 * helper and the sync and file-transfer controllers.
 */
namespace DispenseAlpacaWindowsService.Models
{
    public class WebApiConfig
    {
        public string URL { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Client_Id { get; set; }
        public string Client_Secret { get; set; }
    }
}
