/*
 * Carries, as a string, the identifier of the project to cancel.
 */
namespace FenbeRio.EPiServer.Workspace.Models
{
    public class CancelProjectModel
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string ID { get; set; }
    }
}
