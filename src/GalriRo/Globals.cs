/*
 * Holds fixed option codes 1 to 3 that select how an IP address scan is scoped.
 */
namespace GalriRo
{
    static class Globals
    {
        #region <<- ASSIGNED IP ENUMERATIONS ->>
        public const int OPTION_SCAN_AVAILABLE = 1;
        public const int OPTION_SCAN_SPECIFIC_SUBNET = 2;
        public const int OPTION_SCAN_SINGLE_IP = 3;
        #endregion
    }
}
