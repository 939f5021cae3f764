namespace FenbeRio.EPiServer.Constants
{
    /// <summary>
    /// A project status: the text shown for it and, cast to int, the TranslationProject.Status code
    /// that it stands for (the ProjectEnum values: 0 Draft, 1 Sending, 3 in translation,
    /// 5 translated, 6 imported, 7 completed, 8 cancelled).
    /// </summary>
    public sealed class ProjectStatus
    {
        public static readonly ProjectStatus Draft = new ProjectStatus(0, "Draft");
        public static readonly ProjectStatus Sending = new ProjectStatus(1, "Sending");
        public static readonly ProjectStatus TranslationInProgress = new ProjectStatus(3, "Translation in progress");
        public static readonly ProjectStatus InTranslation = new ProjectStatus(3, "In translation");
        public static readonly ProjectStatus Analysed = new ProjectStatus(5, "Analysed");
        public static readonly ProjectStatus ReadyToImport = new ProjectStatus(5, "Ready to import");
        public static readonly ProjectStatus Imported = new ProjectStatus(6, "Imported");
        public static readonly ProjectStatus Published = new ProjectStatus(7, "Published");
        public static readonly ProjectStatus Processed = new ProjectStatus(7, "Processed");
        public static readonly ProjectStatus Cancelled = new ProjectStatus(8, "Cancelled");

        private readonly int _code;
        private readonly string _text;

        private ProjectStatus(int code, string text)
        {
            _code = code;
            _text = text;
        }

        public static explicit operator int(ProjectStatus status)
        {
            return status._code;
        }

        public static implicit operator string(ProjectStatus status)
        {
            return status._text;
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public static class Common
    {
        public const string ImportedSuccess = "Imported successfully";
        public const string PublishedSuccess = "Published successfully";
        /// <summary>Line between two entries of an asset's log.</summary>
        public const string SeparateChars = "------------------------------";
    }

    /// <summary>Kinds of rows in the project's asset and language lists.</summary>
    public static class ProjectLanguage
    {
        public const string Page = "Page";
        public const string Block = "Block";
        public const string Assets = "Assets";
    }

    public static class Workspace
    {
        /// <summary>Order page on the translation platform, when the workspace sets no link.</summary>
        public const string FreewayURL = "https://orders.staging.vendor.example/Bundles/Details/";
    }
}
