/*
 * Holds the bridge version string that the /version route returns.
 */
namespace GloryBridge.Services.Glory
{
    internal static class Constants
    {
        // General constants
        public const string VERSION_BRIDGE = "1.0";
    }
}
