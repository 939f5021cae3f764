using EPiServer.Core.PropertySettings;

namespace FenbeRio.EPiServer.Workspace.EPiServerExtensions
{
    /// <summary>
    /// Settings an administrator gives a property: with DisallowSyneRexTranslate set, the
    /// connector leaves the property out of what it sends for translation.
    /// </summary>
    public class FenbeRioPropertySettings : PropertySettingsBase
    {
        public bool DisallowSyneRexTranslate { get; set; }

        public override IPropertySettings GetDefaultValues()
        {
            return new FenbeRioPropertySettings();
        }
    }
}
