namespace Garveno.Translate
{
    using EPiServer.Core;
    using FenbeRio.Common;

    public class BuildHelper : IBuildHelpers
    {
        /// <summary>
        /// Returns the master language code from the EPiServer language selector.
        /// </summary>
        public object GetMasterLanguage()
        {
            return LanguageSelector.MasterLanguage().Language;
        }
    }
}
