/*
 * Holds the text keys for the cloud connection settings and an enum that numbers the supported
 * dispensing systems.
 */
namespace DispenseAlpacaWindowsService.Common
{
    public static class CommonConsts
    {
        public const string ALNOVIO_CLOUD_URL = "ApiURL";
        public const string ALNOVIO_CLOUD_USERNAME = "UserName";
        public const string ALNOVIO_CLOUD_PASSWORD = "PassWord";
        public const string ALNOVIO_CLOUD_CLIENT_ID = "Client_Id";
        public const string ALNOVIO_CLOUD_CLIENT_SECRET = "Client_Secret";
    }

    public enum DispensingSystem
    {
        /// <summary>
        /// None sits at -1, below the 0 to 13 range used by the real systems.
        /// </summary>
        None = -1,
        Fred = 0,
        FredPak = 1,
        Minfos = 2,
        Lots_MSAccess = 3,
        Lots_SQL = 4,
        Z = 5,
        Simple = 6,
        MyScript = 7,
        AquariusWebService = 8,
        NewMinfos = 9,
        FredNXT = 10,
        CorumClear = 11,
        DispenseWorks = 12,
        FredDispensePlus = 13
    }
}
