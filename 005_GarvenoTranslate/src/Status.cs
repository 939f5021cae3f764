/*
 * Translation states with fixed stored values; the last two use 101 and 102.
 */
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
