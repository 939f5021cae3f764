using System;

namespace FenbeRio.Common.Domain
{
    /// <summary>
    /// One event of a translation project (or of one of its assets) that the connector records.
    /// </summary>
    public class GarvenoLog
    {
        public Guid Id { get; set; }
        public string ProjectId { get; set; }
        public string ProjectName { get; set; }
        public string AssetId { get; set; }
        public string Procedure { get; set; }
        public string EventType { get; set; }
        public string LogMessage { get; set; }
    }
}
