using System;
using EPiServer.Logging;
using FenbeRio.Common.Domain;

namespace FenbeRio.Common.Services
{
    public interface IGarvenoLogService
    {
    }

    /// <summary>
    /// Records project events in the "Garveno" log, at the level named by the event type
    /// (Information when it names none).
    /// </summary>
    public class GarvenoLogService : IGarvenoLogService
    {
        private readonly ILogger _logger = LogManager.Instance.GetLogger("Garveno");

        public void SaveGarvenoLog(GarvenoLog log)
        {
            Level level;
            if (!Enum.TryParse(log.EventType, out level))
                level = Level.Information;
            _logger.Log(level, string.Format("{0} project {1} ({2}) asset {3} [{4}]: {5}",
                log.Id, log.ProjectId, log.ProjectName, log.AssetId, log.Procedure, log.LogMessage));
        }
    }
}
