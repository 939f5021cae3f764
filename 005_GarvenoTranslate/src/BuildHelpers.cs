/*
 * Creates a new BuildHelper on every call and passes on its master-language lookup, typed as
 * object.
 */
using FenbeRio.Common;

namespace Garveno.Translate
{
    public class BuildHelpers
    {
        public object GetMasterLanguage()
        {
            IBuildHelpers helper = new BuildHelper();
            return helper.GetMasterLanguage();
        }

    }
}
