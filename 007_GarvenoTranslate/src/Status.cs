/*
 * Named workflow states stored as fixed integers: 0 to 3, then 101 and 102.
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
