/*
 * Holds a connector's name and version as two plain strings with no defaults, so both are null
 * until set.
 */
namespace FenbeRio.EPiServer.Workspace.Models
{
    public class ConnectorInfo
    {
        /// <summary>
        /// Gets or sets the name of the connector.
        /// </summary>
        /// <value>
        /// The name of the connector.
        /// </value>
        public string ConnectorName { get; set; }
        /// <summary>
        /// Gets or sets the version of the connector.
        /// </summary>
        /// <value>
        /// The version of the connector.
        /// </value>
        public string ConnectorVersion { get; set; }
    }
}
