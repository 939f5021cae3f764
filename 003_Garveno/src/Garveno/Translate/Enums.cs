/*
 * Status and action codes of translation projects and their assets, as the stores, jobs and
 * helpers compare and store them. Written from their callers: the numeric order matters (a
 * project takes the lowest status of its assets), and each description is the text shown.
 */
using System;
using System.ComponentModel;

namespace Garveno.Translate
{
    /// <summary>
    /// Status of a project asset, stored as AssetStatus; 0 marks an asset stored before statuses
    /// were kept, which the migration job recalculates.
    /// </summary>
    [Serializable]
    public enum AssetEnum
    {
        [Description("Unknown")] Unknown = 0,
        [Description("Draft")] Draft = 1,
        [Description("New")] New = 2,
        [Description("Sending")] InSendingForTranslation = 3,
        [Description("In Translation")] InTranslation = 4,
        [Description("Ready to Import")] ReadyForImport = 5,
        [Description("Importing")] Importing = 6,
        [Description("Imported")] Imported = 7,
        [Description("Publishing")] Publishing = 8,
        [Description("Published")] Published = 9,
        [Description("Cancelled")] Cancelled = 10
    }

    /// <summary>
    /// Status a project stored before the migration to asset statuses; 0 (Draft) is editable.
    /// </summary>
    [Serializable]
    public enum ProjectEnum
    {
        Draft = 0,
        Sending = 1,
        SendingAndLastUpdate = 2,
        InTranslation = 3,
        InTranslationAndLastUpdate = 4,
        Translated = 5,
        Imported = 6,
        Completed = 7,
        Cancelled = 8,
        CancelledAndLastUpdate = 9
    }

    /// <summary>
    /// What the edit-mode UI may offer on a project or asset.
    /// </summary>
    [Serializable]
    public enum TranslationActionEnum
    {
        ViewProject,
        EditProject,
        SendToTranslation,
        CancelProject,
        ImportProject,
        PublishProject,
        ArchiveProject,
        RemoveProject
    }
}
