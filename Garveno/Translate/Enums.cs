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
    /// Status of a project asset, stored as AssetStatus, in the order of ConnectorHelper's action
    /// table (8 is the cancelled project that UpdateAssetStatus tests; 3, 5 and 7 are complete).
    /// Draft (0) is the editable status; New is Draft under another name, and Unknown marks an
    /// asset stored before statuses were kept, which the migration job recalculates.
    /// </summary>
    [Serializable]
    public enum AssetEnum
    {
        [Description("Draft")] Draft = 0,
        [Description("Draft")] New = Draft,
        [Description("Draft")] Unknown = Draft,
        [Description("Sending")] InSendingForTranslation = 1,
        [Description("In Translation")] InTranslation = 2,
        [Description("Ready to Import")] ReadyForImport = 3,
        [Description("Importing")] Importing = 4,
        [Description("Imported")] Imported = 5,
        [Description("Publishing")] Publishing = 6,
        [Description("Published")] Published = 7,
        [Description("Cancelled")] Cancelled = 8
    }

    /// <summary>
    /// Status a project stored before the migration to asset statuses; 0 (Draft) is editable.
    /// A cancelled project has AssetEnum's Cancelled code, which the lists test.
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
        Cancelled = AssetEnum.Cancelled,
        CancelledAndLastUpdate = Cancelled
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
