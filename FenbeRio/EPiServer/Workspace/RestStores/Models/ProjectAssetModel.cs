/*
 * Defines the models behind the asset, language and project tables. These are asset rows with
 * paging counts, per-language task rows, project rows with their list wrappers, and TypeDateTime.
 * TranslationProjectModel stores ProjectStatus as an int that is compared against
 * ProjectStatusEnum values cast to int. CanTranslate, CanCancel, CanRemove and CanEdit are
 * recomputed from that status on each read, while CanImport, CanPublish and CanArchive are plain
 * flags the caller must set. ProjectTranslationLanguageListModel links per-language rows to their
 * parent project model.
 */
using System;
using System.Collections.Generic;
using Garveno.Translate;

namespace FenbeRio.EPiServer.Workspace.RestStores.Models
{
    /// <summary>
    /// Model entity for asset table on project page
    /// </summary>
    public class ProjectAssetModel
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public string Id { get; set; }
        /// <summary>
        /// Type
        /// </summary>
        /// <value>The type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        /// <value>The asset name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Location
        /// </summary>
        /// <value>The location.</value>
        public string Location { get; set; }

        /// <summary>
        /// Link
        /// </summary>
        /// <value>The link.</value>
        public string Link { get; set; }

        /// <summary>
        /// Gets or sets the sign off.
        /// </summary>
        /// <value>
        /// The sign off.
        /// </value>
        public string SignOff { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        /// <value>The status.</value>
        public AssetEnum Status { get; set; }
        /// <summary>
        /// Gets or sets the ASSET Identifier.
        /// </summary>
        /// <value>
        /// The ASSET Identifier.
        /// </value>
        public string AssetID { get; set; }
    }

    /// <summary>
    /// ProjectAssetListModel
    /// </summary>
    public class ProjectAssetListModel
    {
        /// <summary>
        /// Data
        /// </summary>
        /// <value>The data.</value>
        public List<ProjectAssetModel> data { get; set; }

        /// <summary>
        /// Gets or sets the draw.
        /// </summary>
        /// <value>
        /// The draw.
        /// </value>
        public int draw { get; set; }

        /// <summary>
        /// Gets or sets the records total.
        /// </summary>
        /// <value>
        /// The records total.
        /// </value>
        public int recordsTotal { get; set; }

        /// <summary>
        /// Gets or sets the records filtered.
        /// </summary>
        /// <value>
        /// The records filtered.
        /// </value>
        public int recordsFiltered { get; set; }
    }

    /// <summary>
    /// Model entity for language table on task group page
    /// </summary>
    public class ProjectTranslationLanguageModel
    {
        /// <summary>
        /// Id
        /// </summary>
        /// <value>The id.</value>
        public string Id { get; set; }

        /// <summary>
        /// Project Id
        /// </summary>
        /// <value>The project id.</value>
        public string ProjectId { get; set; }

        /// <summary>
        /// Assets
        /// </summary>
        /// <value>The assets.</value>
        public string Assets { get; set; }

        /// <summary>
        /// Source Language
        /// </summary>
        /// <value>The source language.</value>
        public string SourceLanguages { get; set; }

        /// <summary>
        /// Target language
        /// </summary>
        /// <value>The target language.</value>
        public string TargetLanguages { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        /// Actions
        /// </summary>
        /// <value>The actions.</value>
        public string Actions { get; set; }

        /// <summary>
        /// If delivery is available
        /// </summary>
        /// <value>The delivery available.</value>
        public bool DeliveryAvailable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can import.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can import; otherwise, <c>false</c>.
        /// </value>
        public bool CanImport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can publish.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can publish; otherwise, <c>false</c>.
        /// </value>
        public bool CanPublish { get; set; }

        /// <summary>
        /// Gets or sets the service error message.
        /// </summary>
        /// <value>
        /// The service error message.
        /// </value>
        public string ServiceErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets the allow actions.
        /// </summary>
        /// <value>
        /// The allow actions.
        /// </value>
        public List<TranslationActionEnum> AllowActions { get; set; }
    }

    /// <summary>
    /// Model entity for language table on task group page
    /// </summary>
    public class ProjectTranslationLanguageListModel
    {
        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        public IList<ProjectTranslationLanguageModel> data { get; set; }

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public TranslationProjectModel parent { get; set; }
    }

    /// <summary>
    /// TranslationProjectListModel
    /// </summary>
    public class TranslationProjectListModel
    {
        /// <summary>
        /// Data
        /// </summary>
        /// <value>The data.</value>
        public IList<TranslationProjectModel> data { get; set; }
    }

    /// <summary>
    /// Holds a display string and a numeric timestamp side by side. Nothing here derives one from
    /// the other, so whoever fills it must keep the two consistent; Timestamp is 0 when unset.
    /// </summary>
    public class TypeDateTime
    {
        /// <summary>
        /// Gets or sets the display.
        /// </summary>
        /// <value>
        /// The display.
        /// </value>
        public string Display { get; set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        /// <value>
        /// The timestamp.
        /// </value>
        public long Timestamp { get; set; }
    }

    /// <summary>
    /// Model entity for project table on my project page
    /// </summary>
    public class TranslationProjectModel
    {/// <summary>
     /// Gets or sets the identifier.
     /// </summary>
     /// <value>
     /// The identifier.
     /// </value>
        public string Id { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        /// <value>The project name.</value>
        public string ProjectName { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        /// <value>The status.</value>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the freeway identifier.
        /// </summary>
        /// <value>
        /// The freeway identifier.
        /// </value>
        public string FreewayID { get; set; }

        /// <summary>
        /// Languages
        /// </summary>
        /// <value>Number of translation languages.</value>
        public int Languages { get; set; }

        /// <summary>
        /// Assets
        /// </summary>
        /// <value>Number of translation assets.</value>
        public int Assets { get; set; }

        /// <summary>
        /// Created by
        /// </summary>
        /// <value>The creator.</value>
        public string Creator { get; set; }

        /// <summary>
        /// Created
        /// </summary>
        /// <value>The created.</value>
        public TypeDateTime Created { get; set; }

        /// <summary>
        /// Deadline
        /// </summary>
        /// <value>The deadline.</value>
        public TypeDateTime Deadline { get; set; }

        /// <summary>
        /// If delivery is available
        /// </summary>
        /// <value>The delivery available.</value>
        public bool DeliveryAvailable { get; set; }

        /// <summary>
        /// Project status
        /// </summary>
        /// <value>The project status.</value>
        public int ProjectStatus { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can translate.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can translate; otherwise, <c>false</c>.
        /// </value>
        public bool CanTranslate
        {
            get
            {
                // True only when ProjectStatus equals New; a status such as Sent or Error gives
                // false.
                return ProjectStatus == (int)ProjectStatusEnum.New && ProjectStatus != (int)ProjectStatusEnum.Error;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can import.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can import; otherwise, <c>false</c>.
        /// </value>
        public bool CanImport { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can publish.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can publish; otherwise, <c>false</c>.
        /// </value>
        public bool CanPublish { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can cancel.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can cancel; otherwise, <c>false</c>.
        /// </value>
        public bool CanCancel
        {
            get
            {
                // True when the status is Sent, or whenever IsSending is set whatever the status;
                // for example, status New with IsSending true gives true.
                return ProjectStatus == (int)ProjectStatusEnum.Sent || IsSending;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can remove.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can remove; otherwise, <c>false</c>.
        /// </value>
        public bool CanRemove
        {
            get
            {
                // True for every status except Sent, including New and Error; a project with
                // IsSending set gives false, so it is cancellable but not removable.
                return ProjectStatus != (int)ProjectStatusEnum.Sent && !IsSending;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can archive.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can archive; otherwise, <c>false</c>.
        /// </value>
        public bool CanArchive { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance can edit.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can edit; otherwise, <c>false</c>.
        /// </value>
        public bool CanEdit
        {
            get
            {
                // Editing is allowed only in New status; any other status, including Error, gives
                // false.
                return ProjectStatus == (int)ProjectStatusEnum.New;
            }
        }

        /// <summary>
        /// Gets or sets the item link.
        /// </summary>
        public string ItemLink { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [over due].
        /// </summary>
        /// <value>
        /// <c>true</c> if [over due]; otherwise, <c>false</c>.
        /// </value>
        public bool OverDue { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether tasks have the same status at language level.
        /// </summary>
        /// <value>
        ///   <c>true</c> if same status at language level; otherwise, <c>false</c>.
        /// </value>
        public bool HasSameStatusAtLanguageLevel { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sending.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is sending; otherwise, <c>false</c>.
        /// </value>
        public bool IsSending { get; set; }

        /// <summary>
        /// Gets or sets the translation service status.
        /// </summary>
        /// <value>
        /// The translation service status.
        /// </value>
        public string TranslationServiceStatus { get; set; }


        /// <summary>
        /// Gets or sets the percentage completed.
        /// </summary>
        /// <value>
        /// The percentage completed.
        /// </value>
        public int PercentageCompleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TranslationProjectModel"/> is error.
        /// </summary>
        /// <value>
        ///   <c>true</c> if error; otherwise, <c>false</c>.
        /// </value>
        public bool Error { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TranslationProjectModel"/> is archive.
        /// </summary>
        /// <value>
        ///   <c>true</c> if archive; otherwise, <c>false</c>.
        /// </value>
        public bool Archive { get; set; }

        /// <summary>
        /// Gets or sets the freeway link.
        /// </summary>
        /// <value>
        /// The freeway link.
        /// </value>
        public string FreewayLink { get; set; }

        /// <summary>
        /// Gets or sets the asset logs.
        /// </summary>
        /// <value>
        /// The asset logs.
        /// </value>
        public string AssetLogs { get; set; }

        /// <summary>
        /// Gets or sets the allow actions.
        /// </summary>
        /// <value>
        /// The allow actions.
        /// </value>
        public List<TranslationActionEnum> AllowActions { get; set; }
    }
}
