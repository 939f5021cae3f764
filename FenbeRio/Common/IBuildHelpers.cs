/*
 * Lets shared code ask the host for its master language without naming EPiServer types;
 * Garveno.Translate.BuildHelper implements it.
 */
namespace FenbeRio.Common
{
    public interface IBuildHelpers
    {
        object GetMasterLanguage();
    }
}
