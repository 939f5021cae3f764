/*
 * Wraps a queue Message with values taken from it for processing: the ClayTablet ID, asset, native
 * asset and task IDs, target language, XML, an order, a delete flag and translation progress.
 */
using com.garnonex.queue.model;

namespace FenbeRio.EPiServer.Workspace.Models
{
    public class ProjectMessageModel
    {
        /// <summary>
        /// The string fields start null and Delete starts false.
        /// </summary>
        public ProjectMessageModel()
        {
            // Starts at -1 rather than 0, so a reader can tell a message that carried no
            // percentage from one that reported 0.
            TranslationPercentage = -1;
        }
        /// <summary>
        /// Gets or sets the clay tablet identifier which can be used to get the message.
        /// </summary>
        /// <value>The clay tablet identifier for project.</value>
        public string ClayTabletId { get; set; }
        /// <summary>
        /// Gets or sets the asset id.
        /// </summary>
        /// <value>The asset id.</value>
        public string AssetId { get; set; }
        /// <summary>
        /// Gets or sets the translation percentage.
        /// </summary>
        /// <value>The translation percentage.</value>
        public int TranslationPercentage { get; set; }
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public ProjectMessageModelType Type { get; set; }
        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public Message Source { get; set; }
        /// <summary>
        /// Gets or sets when the message should be deleted.
        /// </summary>
        /// <value><c>true</c> if we need to delete message; otherwise, <c>false</c>.</value>
        public bool Delete { get; set; }
        /// <summary>
        /// Gets or sets the order.
        /// </summary>
        /// <value>The order.</value>
        public int Order { get; set; }
        /// <summary>
        /// Gets or sets the XML.
        /// </summary>
        /// <value>The XML.</value>
        public string XML { get; set; }
        /// <summary>
        /// Gets or sets the asset native identifier.
        /// </summary>
        /// <value>The asset native identifier.</value>
        public string AssetNativeId { get; set; }
        /// <summary>
        /// Gets or sets the asset task identifier.
        /// </summary>
        /// <value>The asset task identifier.</value>
        public string AssetTaskId { get; set; }
        /// <summary>
        /// Gets or sets the target language code.
        /// </summary>
        /// <value>The target language code.</value>
        public string TargetLanguageCode { get; set; }
        /// <summary>
        /// Gets or sets the freeway identifier.
        /// </summary>
        /// <value>The freeway identifier.</value>
        public string FreewayID { get; set; }
    }
}
