/*
 * Hands out a new logger named "Garveno" on every call.
 */
namespace Garveno.Translate.Helpers
{
    using ClayTablet;

    internal static class LogHelper
    {
        public static IMyLogger GetLogger()
        {
            // Every call creates a new logger under the "Garveno" name.
            return new Log4NetLogger("Garveno");
        }
    }
}
