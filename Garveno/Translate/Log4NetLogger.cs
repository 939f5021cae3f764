/*
 * Adapts an EPiServer.Logging logger, fetched by name once in the constructor, to the IMyLogger
 * interface. Errors go to Error, with or without an exception, while info and debug messages go
 * through Log at Information and Debug level.
 */
using System;
using ClayTablet;
using EPiServer.Logging;

namespace Garveno.Translate
{
    public class Log4NetLogger : IMyLogger
    {
        private readonly ILogger _logger;
        public void LogError(string message)
        {
            _logger.Error(message);
        }
        public void LogError(string message, Exception exception)
        {
            _logger.Error(message, exception);
        }

        public void LogInfo(string message)
        {
            _logger.Log(Level.Information, message);
        }

        public void LogDebug(string message)
        {
            _logger.Log(Level.Debug, message);
        }

        public Log4NetLogger(string loggerName)
        {
            _logger = LogManager.Instance.GetLogger(loggerName);
        }
    }
}
