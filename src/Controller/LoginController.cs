using System;
using DispenseAlpacaWindowsService.Interfaces;
using DispenseAlpacaWindowsService.Models;
using NLog;

namespace DispenseAlpacaWindowsService.Controller
{
    /// <summary>
    /// Login Controller
    /// Handle login to AlnoVio Cloud
    /// </summary>
    public class LoginController
    {
        private readonly ITokenProvider _tokenProvider;
        private static Logger logger = LogManager.GetLogger("AlnovioSync");

        /// <summary>
        /// Constructor
        /// </summary>
        public LoginController(ITokenProvider tokenProvider)
        {
            _tokenProvider = tokenProvider;
        }

        /// <summary>
        /// Login To AlnoVio Cloud
        /// </summary>
        /// <returns>Token</returns>
        public Token Login()
        {
            // Any exception from the token provider is logged and swallowed, so callers only ever
            // see null on failure, never an exception.
            try
            {
                logger.Info("Awatting login with AlnoVio Cloud...");
                // Login To AlnoVio Cloud.
                var tokenAndExpiresDateResponseModel = _tokenProvider.RefreshToken();

                // Check Login successfully.
                if (tokenAndExpiresDateResponseModel != null && !string.IsNullOrEmpty(tokenAndExpiresDateResponseModel.token))
                {
                    logger.Info("Login with Alnovio Cloud succeed!");
                    return tokenAndExpiresDateResponseModel;
                }
                logger.Error("Login with Alnovio Cloud failed!");
            }
            catch (Exception exception)
            {
                logger.Error(exception.ToString());
            }
            // Null here means either no token came back, the token string was empty, or the
            // provider threw.
            return null;
        }

        /// <summary>
        /// Re-Login To AlnoVio Cloud
        /// </summary>
        /// <returns>Token</returns>
        public Token ReLogin()
        {
            // Counts attempts within the current round of three; reset to zero after each long
            // pause.
            var count = 0;

            var tokenAndExpiresDateResponseModel = new Token();
            // Ends with a token that has a non-empty string, or with null once a round of three
            // attempts has failed and its pause is over.
            while (true)
            {
                count++;
                try
                {
                    logger.Info("Awatting Re-login with AlnoVio Cloud...");
                    // Re-Login To AlnoVio Cloud.
                    tokenAndExpiresDateResponseModel = _tokenProvider.RefreshToken();

                    // Check Re-Login successfully.
                    if (tokenAndExpiresDateResponseModel != null &&
                        !string.IsNullOrEmpty(tokenAndExpiresDateResponseModel.token))
                    {
                        logger.Info("Re-login with Alnovio Cloud succeed!");
                        break;
                    }

                    // A null or empty token is turned into an exception so both failure kinds
                    // share the catch path and the attempt count.
                    throw new Exception($"Re-login with Alnovio Cloud failed {count} times!");
                }
                catch (Exception exception)
                {
                    logger.Error(exception.ToString());
                    // After the third failed attempt the thread sleeps and the round ends; failures
                    // one and two retry immediately with no delay.
                    if (count == 3)
                    {
                        count = 0;
                        logger.Error("You have Re-login failed 3 times.!");
                        logger.Error("Please wait after 15 mind the app will automatically log in again!");
                        // 900000 ms is 15 minutes, matching the message logged above.
                        System.Threading.Thread.Sleep(900000);
                        return null;
                    }
                }
            }
            return tokenAndExpiresDateResponseModel;
        }
    }
}
