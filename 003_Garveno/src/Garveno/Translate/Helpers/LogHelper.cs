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
            return new Log4NetLogger("Garveno");
        }
    }
}
