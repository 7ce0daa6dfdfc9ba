/*
 * Holds the API token shared by the cloud helper and gets a new one by posting the configured
 * credentials to /api/token. A single lock guards the cached token, and GetToken calls
 * RefreshToken while holding it; C# locks are re-entrant on the same thread, so this does not
 * deadlock. A failed refresh keeps whatever token was cached before, which may be null.
 */
using System;
using System.Net;
using System.Net.Security;
using DispenseAlpacaWindowsService.Interfaces;
using DispenseAlpacaWindowsService.Models;
using NLog;
using Newtonsoft.Json;

namespace DispenseAlpacaWindowsService.Helper
{
    public class TokenProvider : ITokenProvider
    {
        private Token _token;
        private readonly WebApiConfig _webApiConfig;
        private readonly object _tokenLock = new object();
        private static NLog.Logger logger = LogManager.GetLogger("AlnovioSync");

        public TokenProvider(WebApiConfig webApiConfig)
        {
            _webApiConfig = webApiConfig;
        }

        /// <summary>
        /// Logs in only when no usable token is cached. Here valid means a non-empty string, not an
        /// unexpired one, so a stale token is replaced only when a caller such as
        /// GetConfigFromCloud gets a 401 and calls RefreshToken.
        /// </summary>
        public Token GetToken()
        {
            lock (_tokenLock)
            {
                if (_token == null || !IsTokenValid())
                {
                    _token = RefreshToken();
                }
                return _token;
            }
        }

        public Token RefreshToken()
        {
            lock (_tokenLock)
            {
                try
                {
                    var url = $"{_webApiConfig.URL}/api/token";
                    // Both credentials go through EncryptHelper.DecryptString and are URL-escaped,
                    // so an & or = inside them cannot break the form body.
                    var data = $"username={Uri.EscapeDataString(EncryptHelper.DecryptString(_webApiConfig.UserName))}&password={Uri.EscapeDataString(EncryptHelper.DecryptString(_webApiConfig.Password))}";

                    using (var client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                        var result = client.UploadString(url, data);

                        var token = JsonConvert.DeserializeObject<Token>(result);
                        // Only a response with a non-empty token replaces the cache; otherwise the
                        // previous token is returned.
                        if (token != null && !string.IsNullOrEmpty(token.token))
                        {
                            _token = token;
                            logger.Info("Token refreshed successfully");
                        }
                        else
                        {
                            logger.Error("Token refresh failed - invalid response");
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Token refresh failed: " + ex.ToString());
                }
                return _token;
            }
        }

        public bool IsTokenValid()
        {
            lock (_tokenLock)
            {
                return _token != null && !string.IsNullOrEmpty(_token.token);
            }
        }
    }
}
