/*
 * Guard checks for project actions. Each returns true when the action must stop, and in that case
 * it sets Error and a message on the result model, which callers return unchanged. Every check
 * except the existence check reads the project's status, so callers must run the existence check
 * first.
 */
using EPiServer;
using FenbeRio.EPiServer.Constants;

namespace Garveno.Translate.Helpers
{
    public static class ValidateHelper
    {
        public static bool ProjectNotExists(TranslationProject translationProject, ResultModel resultmodel)
        {
            if (translationProject != null)
            {
                return false;
            }

            // Each message starts with an HTML break tag.
            resultmodel.Error = true;
            resultmodel.ErrorMessage = "<br/>This project does not exist.";
            return true;
        }

        public static bool ProjectHasSent(TranslationProject translationProject, ResultModel resultmodel)
        {
            if (translationProject.Status == (int)ProjectEnum.CancelledAndLastUpdate)
            {
                resultmodel.Error = true;
                resultmodel.ErrorMessage = "<br/>This project has already been cancelled for translation.";
                return true;
            }


            // Only Draft and InTranslation count as not yet sent. Any other code, such as
            // InTranslationAndLastUpdate or Sending, is reported as already sent.
            if (translationProject.Status != (int) ProjectEnum.Draft && translationProject.Status != (int)ProjectEnum.InTranslation)
            {
                resultmodel.Error = true;
                resultmodel.ErrorMessage = "<br/>This project has already been sent for translation.";
                return true;
            }

            return false;
        }

        public static bool ProjectHasCancelled(TranslationProject translationProject, ResultModel resultmodel)
        {
            // CancelledAndLastUpdate is the Cancelled code that DeleteAsync writes too.
            if (translationProject.Status == (int)ProjectEnum.CancelledAndLastUpdate)
            {
                resultmodel.Error = true;
                resultmodel.ErrorMessage = "<br/>This project has cancelled.";
                return true;
            }
            return false;
        }
    }
}
