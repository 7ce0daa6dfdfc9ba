using DispenseAlpacaWindowsService.Models;

namespace DispenseAlpacaWindowsService.Interfaces
{
    /// <summary>
    /// Token provider
    /// </summary>
    public interface ITokenProvider
    {
        /// <summary>
        /// Get token
        /// </summary>
        /// <returns></returns>
        Token GetToken();

        /// <summary>
        /// Refresh token
        /// </summary>
        Token RefreshToken();

        /// <summary>
        /// Is token valid
        /// </summary>
        /// <returns></returns>
        bool IsTokenValid();
    }
}
