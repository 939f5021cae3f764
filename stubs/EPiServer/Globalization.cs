// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Globalization.
using System.Globalization;

namespace EPiServer.Globalization
{
    public static class ContentLanguage
    {
        /// <summary>The language of the current request; new content gets it when none is given.</summary>
        public static CultureInfo PreferredCulture { get; set; } = CultureInfo.GetCultureInfo("en");
    }
}
