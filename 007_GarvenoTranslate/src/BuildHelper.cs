using EPiServer.Core;
using FenbeRio.Common;

namespace Garveno.Translate
{
	/// <summary>
	/// Used to get build-specific features from this build without introducing dependencies.
    /// Values should be only a single call for a simple value.
	/// </summary>
	public class BuildHelper : IBuildHelpers
	{
		/// <summary>
		/// Returns the master language.
		/// </summary>
		public object GetMasterLanguage()
		{
			// Returns the language object as object so callers need no CMS reference.
			return LanguageSelector.MasterLanguage().Language;
		}
	}
}
