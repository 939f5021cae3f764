/*
 * Base for ReadProjectModel and SendProjectModel, holding the project name, description and
 * EPiServer translation project ID as plain strings.
 */
namespace FenbeRio.EPiServer.Workspace.Models
{
    public class ProjectModel
    {
        /// <summary>
        /// Gets or sets the name of the project.
        /// </summary>
        /// <value>
        /// The name of the project.
        /// </value>
        public string ProjectName { get; set; }
        /// <summary>
        /// Gets or sets the project description.
        /// </summary>
        /// <value>
        /// The project description.
        /// </value>
        public string ProjectDescription { get; set; }
        /// <summary>
        /// Gets or sets the episerver translation project identifier.
        /// </summary>
        /// <value>
        /// The episerver translation project identifier.
        /// </value>
        public string EPiServerTranslationProjectID { get; set; }
    }
}
