/*
 * Holds an auth token with its expiry and type, all as strings, under lower-case property names.
 */
namespace DispenseAlpacaWindowsService.Models
{
    public class Token
    {
        public string token { get; set; }
        public string expires_in { get; set; }
        public string token_type { get; set; }
    }
}
