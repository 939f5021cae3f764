/*
 * Returns the master language from LanguageSelector through the IBuildHelpers interface.
 */
using EPiServer.Core;
using FenbeRio.Common;

namespace Garveno.Translate
{
    public class BuildHelper : IBuildHelpers
    {
        public object GetMasterLanguage()
        {
            return LanguageSelector.MasterLanguage();
        }
    }
}
