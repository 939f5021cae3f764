// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Logging, writing through
// log4net.
using System;

namespace EPiServer.Logging
{
    public enum Level
    {
        Trace,
        Debug,
        Information,
        Warning,
        Error,
        Critical
    }

    public interface ILogger
    {
        void Log(Level level, string message, Exception exception);
    }

    public static class LoggerExtensions
    {
        public static void Log(this ILogger logger, Level level, string message)
        {
            logger.Log(level, message, null);
        }

        public static void Error(this ILogger logger, string message)
        {
            logger.Log(Level.Error, message, null);
        }

        public static void Error(this ILogger logger, string message, Exception exception)
        {
            logger.Log(Level.Error, message, exception);
        }
    }

    public class LogManager
    {
        public static LogManager Instance { get; } = new LogManager();

        public ILogger GetLogger(string name)
        {
            // This always writes through log4net, picking the logger by this assembly and the
            // name; the real LogManager hands out loggers from whichever logger factory is
            // configured.
            return new Log4NetLogger(log4net.LogManager.GetLogger(typeof(LogManager).Assembly, name));
        }

        private class Log4NetLogger : ILogger
        {
            private readonly log4net.ILog _log;

            public Log4NetLogger(log4net.ILog log)
            {
                _log = log;
            }

            public void Log(Level level, string message, Exception exception)
            {
                switch (level)
                {
                    case Level.Trace:
                    case Level.Debug: _log.Debug(message, exception); break;
                    case Level.Information: _log.Info(message, exception); break;
                    case Level.Warning: _log.Warn(message, exception); break;
                    case Level.Error: _log.Error(message, exception); break;
                    default: _log.Fatal(message, exception); break;
                }
            }
        }
    }
}
