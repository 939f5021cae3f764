/*
 * Progress summary that TranslationProject.ToResult fills, adding status, percentage and pending
 * import and publish flags to ResultModel.
 */
namespace Garveno.Translate
{
    public class TranslationProjectResult : ResultModel
    {
        public int Status { get; set; }

        public int PercentageCompleted { get; set; }

        public bool UnimportedContent { get; set; }

        public bool UnpublishedContent { get; set; }
    }
}
