/*
 * Records the outcome of handling one message: whether it succeeded, whether the message may be
 * deleted, error and message text, a type, translation progress and status, and an XML payload.
 */
namespace FenbeRio.EPiServer.Workspace.Models
{
    public class HandleResult
    {
        /// <summary>
        /// Sets both flags to false, the same as their defaults, so success and deletion each have
        /// to be turned on by the handler; the strings start null and TranslationPercentage starts
        /// at 0.
        /// </summary>
        public HandleResult()
        {
            CanDeleteMessage = false;
            Success = false;
        }

        /// <summary>
        /// Gets or sets a value indicating if the method was successful.
        /// </summary>
        /// <value><c>true</c> if success; otherwise, <c>false</c>.</value>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can delete message.
        /// </summary>
        /// <value><c>true</c> if this instance can delete message; otherwise, <c>false</c>.</value>
        public bool CanDeleteMessage { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the translation percentage.
        /// </summary>
        /// <value>The translation percentage.</value>
        public int TranslationPercentage { get; set; }

        /// <summary>
        /// Gets or sets the translation status.
        /// </summary>
        /// <value>The translation status.</value>
        public string TranslationStatus { get; set; }

        /// <summary>
        /// Gets or sets the XML.
        /// </summary>
        /// <value>The XML.</value>
        public string XML { get; set; }
    }
}
