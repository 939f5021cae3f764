/*
 * Reconfigures log4net from application configuration on each call and returns the Garveno logger
 * wrapped as IMyLogger.
 */
using ClayTablet;
using log4net;
using log4net.Config;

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
