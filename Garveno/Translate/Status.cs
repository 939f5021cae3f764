/*
 * Serializable translation job states, with order stages numbered from 101 apart from workflow
 * states.
 */
using System;
namespace Garveno.Translate
{
    [Serializable]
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
