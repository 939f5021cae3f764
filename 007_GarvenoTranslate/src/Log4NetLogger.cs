/*
 * Adapts a log4net ILog to the IMyLogger interface used by the ClayTablet code. Error messages are
 * always passed on, while info and debug messages are written only when log4net reports that level
 * as enabled.
 */
using ClayTablet;
using log4net;

namespace Garveno.Translate
{
    public class Log4NetLogger : IMyLogger
    {
        private readonly ILog _logger;

        public void LogError(string message)
        {
            _logger.Error(message);
        }

        public void LogInfo(string message)
        {
            if (_logger.IsInfoEnabled)
            {
                _logger.Info(message);
            }
        }

        public void LogDebug(string message)
        {
            if (_logger.IsDebugEnabled)
            {
                _logger.Debug(message);
            }
        }

        public Log4NetLogger(ILog logger)
        {
            _logger = logger;
        }
    }
}
