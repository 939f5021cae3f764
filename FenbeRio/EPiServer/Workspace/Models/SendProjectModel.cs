/*
 * Describes the data for sending a translation project. SendProjectModel extends ProjectModel with
 * job details, start and due dates, source and target languages, a PO reference, SEO and
 * instruction text, a task count, a provider ID, analysis codes and a list of assets. Each
 * SendProjectAssetModel holds a page ID, name, file bytes, an IAssetDtoType and its target
 * languages. DateFormat is static and shared, and ProjectTags always returns the same fixed text.
 */
using System;
using System.Collections.Generic;
using Garveno.Translate.Xml;

namespace FenbeRio.EPiServer.Workspace.Models
{
    public class SendProjectModel : ProjectModel
    {
        /// <summary>
        /// Only Assets is created here; TargetLanguages and AnalysisCodes stay null until set.
        /// </summary>
        public SendProjectModel()
        {
            Assets = new List<SendProjectAssetModel>();
        }

        /// <summary>
        /// Gets or sets the XML data.
        /// </summary>
        /// <value>
        /// The XML.
        /// </value>
        public string Xml { get; set; }
        /// <summary>
        /// Gets or sets the name of the job.
        /// </summary>
        /// <value>
        /// The name of the job.
        /// </value>
        public string JobName { get; set; }
        /// <summary>
        /// Gets or sets the job producer identifier.
        /// </summary>
        /// <value>
        /// The job producer identifier.
        /// </value>
        public string JobProducerId { get; set; }
        /// <summary>
        /// Gets or sets the job description.
        /// </summary>
        /// <value>
        /// The job description.
        /// </value>
        public string JobDescription { get; set; }
        /// <summary>
        /// Gets or sets the job client.
        /// </summary>
        /// <value>
        /// The job client.
        /// </value>
        public string JobClient { get; set; }
        /// <summary>
        /// Gets or sets the job creator.
        /// </summary>
        /// <value>
        /// The job creator.
        /// </value>
        public string JobCreator { get; set; }
        /// <summary>
        /// Gets or sets the job creator contact email.
        /// </summary>
        /// <value>
        /// The job creator contact email.
        /// </value>
        public string JobCreatorContactEmail { get; set; }
        /// <summary>
        /// Gets or sets the job start date.
        /// </summary>
        /// <value>
        /// The job start date.
        /// </value>
        public DateTime JobStartDate { get; set; }
        /// <summary>
        /// Gets or sets the job due date.
        /// </summary>
        /// <value>
        /// The job due date.
        /// </value>
        public DateTime JobDueDate { get; set; }
        /// <summary>
        /// Gets or sets the assets.
        /// </summary>
        /// <value>
        /// The assets.
        /// </value>
        public List<SendProjectAssetModel> Assets { get; set; }
        /// <summary>
        /// Gets or sets the source language.
        /// </summary>
        /// <value>
        /// The source language.
        /// </value>
        public string SourceLanguage { get; set; }
        /// <summary>
        /// Gets or sets the target languages.
        /// </summary>
        /// <value>
        /// The target languages.
        /// </value>
        public string[] TargetLanguages { get; set; }
        /// <summary>
        /// Gets the date format.
        /// </summary>
        /// <value>
        /// The date format.
        /// </value>
        public static string DateFormat { get { return "yyyy-MM-dd HH:mm:ss"; } }
        /// <summary>
        /// Gets the project tags.
        /// </summary>
        /// <value>
        /// The project tags.
        /// </value>
        public string ProjectTags { get { return "project, submission, test"; } }
        /// <summary>
        /// Gets or sets the po reference.
        /// </summary>
        /// <value>
        /// The po reference.
        /// </value>
        public string PoReference { get; set; }

        /// <summary>
        /// Gets or sets the seo translation.
        /// </summary>
        /// <value>
        /// The seo translation.
        /// </value>
        public string SEOTranslation { get; set; }

        /// <summary>
        /// Gets or sets the special instruction.
        /// </summary>
        /// <value>
        /// The special instruction.
        /// </value>
        public string SpecialInstruction { get; set; }

        /// <summary>
        /// Gets or sets the asset task count.
        /// </summary>
        /// <value>
        /// The asset task count.
        /// </value>
        public int AssetTaskCount { get; set; }

        /// <summary>
        /// Gets or sets the provider id.
        /// </summary>
        /// <value>
        /// The provider id.
        /// </value>
        public string ProviderId { get; set; }

        /// <summary>
        /// Gets or sets the analysis codes.
        /// </summary>
        /// <value>
        /// The analysis codes.
        /// </value>
        public IList<AnalysisCode> AnalysisCodes { get; set; }
    }

    /// <summary>
    /// Holds target languages in two forms kept in step one way only. Setting TargetLanguage
    /// replaces the array, but setting TargetLanguages leaves TargetLanguage unchanged, so the
    /// order of setting matters. Trace: setting TargetLanguages to ["de", "fr"] and then
    /// TargetLanguage to "es" leaves ["es"]. Setting "es" first and then ["de", "fr"] leaves
    /// TargetLanguage still "es".
    /// </summary>
    public class SendProjectAssetModel
    {

        /// <summary>
        /// The target language
        /// </summary>
        private string _targetLanguage;
        /// <summary>
        /// The target languages
        /// </summary>
        private string[] _targetLanguages;

        /// <summary>
        /// Gets or sets the episerver page unique identifier.
        /// </summary>
        /// <value>
        /// The episerver page unique identifier.
        /// </value>
        public string EPiServerPageID { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the file bytes.
        /// </summary>
        /// <value>
        /// The file bytes.
        /// </value>
        public byte[] FileBytes { get; set; }
        /// <summary>
        /// Gets or sets the asset.
        /// </summary>
        /// <value>
        /// The asset.
        /// </value>
        public IAssetDtoType Asset { get; set; }
        /// <summary>
        /// Gets or sets the ASSET Identifier.
        /// </summary>
        /// <value>
        /// The ASSET Identifier.
        /// </value>
        public string AssetID { get; set; }
        /// <summary>
        /// Gets or sets the target languages.
        /// </summary>
        /// <value>
        /// The target languages.
        /// </value>
        public string[] TargetLanguages
        {
            get
            {
                return _targetLanguages;
            }
            set
            {
                // Stores the caller's array reference without copying, so later changes to that
                // array show through here.
                _targetLanguages = value;
            }
        }
        /// <summary>
        /// Gets or sets the target language.
        /// </summary>
        /// <value>
        /// The target language.
        /// </value>
        public string TargetLanguage
        {
            get
            {
                return _targetLanguage;
            }
            set
            {
                _targetLanguage = value;
                // A null value yields a one-element array holding null, not a null array.
                _targetLanguages = new[] { _targetLanguage };
            }
        }
    }

    /// <summary>
    /// A name/value string pair; SendProjectModel carries a list of them in AnalysisCodes.
    /// </summary>
    public class AnalysisCode
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public string Value { get; set; }
    }

    /// <summary>
    /// Holds only a configuration name.
    /// </summary>
    public class ProjectConfiguration
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }
    }
}
