/*
 * Lists translation states, with 101 and 102 kept apart from the 0 to 3 range.
 */
using EPiServer.Core;

namespace Garveno.Translate
{
    public enum Status
    {
        New = 0,
        TranslationInProgress = 1,
        Imported = 2,
        Published = 3,
        OrderedToBeTranslated = 101,
        InProgressToBeSentForTranslation = 102
    }
}
