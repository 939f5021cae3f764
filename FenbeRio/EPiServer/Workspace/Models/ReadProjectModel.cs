/*
 * Extends ProjectModel with the state of a project as read back: a language, percent done, status,
 * an updated flag, the HandleResult of each handled message and a list of page entries.
 * ReadProjectPageModel groups property name/value pairs under a page ID.
 */
using System.Collections.Generic;

namespace FenbeRio.EPiServer.Workspace.Models
{
    public class ReadProjectModel : ProjectModel
    {
        /// <summary>
        /// Both lists are created here, so callers can add to them at once; their setters can still
        /// replace them with null.
        /// </summary>
        public ReadProjectModel()
        {
            HandleResults = new List<HandleResult>();
            Pages = new List<ReadProjectPageModel>();
        }

        /// <summary>
        /// Each page's properties, grouped under its page ID.
        /// </summary>
        public List<ReadProjectPageModel> Pages { get; set; }

        /// <summary>
        /// Gets or sets the language.
        /// </summary>
        /// <value>The language.</value>
        public string Language { get; set; }

        /// <summary>
        /// Gets or sets the percent done.
        /// </summary>
        /// <value>The percent done.</value>
        public int PercentDone { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is updated.
        /// </summary>
        /// <value><c>true</c> if updated; otherwise, <c>false</c>.</value>
        public bool Updated { get; set; }

        /// <summary>
        /// Gets or sets the handle results.
        /// </summary>
        /// <value>The handle results.</value>
        public List<HandleResult> HandleResults { get; set; }
    }

    /// <summary>
    /// Pairs a page ID string with its property list, which the constructor creates empty.
    /// </summary>
    public class ReadProjectPageModel
    {
        public ReadProjectPageModel()
        {
            Properties = new List<ReadProjectPropertyModel>();
        }

        public string EPiServerPageID { get; set; }
        public List<ReadProjectPropertyModel> Properties { get; set; }
    }

    /// <summary>
    /// One property as a name and value, both kept as strings.
    /// </summary>
    public class ReadProjectPropertyModel
    {
        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        /// <value>
        /// The name of the property.
        /// </value>
        public string PropertyName { get; set; }
        /// <summary>
        /// Gets or sets the property value.
        /// </summary>
        /// <value>
        /// The property value.
        /// </value>
        public string PropertyValue { get; set; }
    }
}
