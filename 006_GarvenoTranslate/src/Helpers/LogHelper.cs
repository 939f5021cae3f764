/*
 * Configures log4net from the application configuration on each call, then returns the logger
 * named Garveno wrapped for IMyLogger.
 */
using ClayTablet;
using log4net;
using log4net.Config;
using Garveno.Translate.Helpers;

namespace Garveno.Translate.Helpers
{
    internal static class LogHelper
    {
        public static IMyLogger GetLogger()
        {
            XmlConfigurator.Configure();
            return new Log4NetLogger(LogManager.GetLogger("Garveno"));
        }
    }
}
