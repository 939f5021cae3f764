/*
 * Returns the code of the master language, via LanguageSelector.MasterLanguage(), through the
 * IBuildHelpers interface.
 */
using EPiServer.Core;
using Garveno.Translate.Xml;

namespace Garveno.Translate
{
    public class BuildHelper: FenbeRio.Common.IBuildHelpers
    {
        public object GetMasterLanguage()
        {
            return LanguageSelector.MasterLanguage().Language;
        }
    }
}
