namespace Garveno.Translate
{
    /// <summary>
    /// Status codes that the sending and importing helpers store in TranslationProject.Status.
    /// They follow AssetEnum, since a project takes the lowest status of its assets; the states
    /// that assets do not have come after AssetEnum's values.
    /// </summary>
    public static class TranslationProjectStatusEnum
    {
        public const int New = (int)AssetEnum.New;
        public const int Sending = (int)AssetEnum.InSendingForTranslation;
        public const int Pending = (int)AssetEnum.InTranslation;
        public const int ExecuteSuccessful = (int)AssetEnum.Imported;
        public const int IsPublished = (int)AssetEnum.Published;
        public const int Cancelled = (int)AssetEnum.Cancelled;
        public const int Cancelling = 11;
    }

    /// <summary>
    /// Status codes that the project store compares with TranslationProject.Status; the same
    /// scheme as TranslationProjectStatusEnum.
    /// </summary>
    public static class TranslationStatus
    {
        public const int Created = TranslationProjectStatusEnum.New;
        public const int Sending = TranslationProjectStatusEnum.Sending;
        public const int Cancelled = TranslationProjectStatusEnum.Cancelled;
        public const int Rejected = 12;
        public const int ContentCanceledByProvider = 13;
    }

    /// <summary>A project row's status in the edit-mode tables (TranslationProject.Status).</summary>
    public enum ProjectStatusEnum
    {
        New = AssetEnum.New,
        Sent = AssetEnum.InTranslation,
        Error = 14
    }

    /// <summary>
    /// Status codes of the queue route (TranslationBackgroundWorkJob), the Status values: Ready is
    /// an editable project, Manual one that an editor has asked to send.
    /// </summary>
    public enum TranslationProjectStatus
    {
        Ready = Status.New,
        Sending = Status.InProgressToBeSentForTranslation,
        Waiting = Status.TranslationInProgress,
        Downloaded = Status.Imported,
        Completed = Status.Published,
        Manual = Status.OrderedToBeTranslated
    }
}
