/*
 * Implements IBuildHelpers by returning the master language selector's Language as an untyped
 * object.
 */
using EPiServer;
using FenbeRio.Common;
using EPiServer.ServiceLocation;
using EPiServer.Core;

namespace Garveno.Translate
{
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
