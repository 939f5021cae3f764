using System.ComponentModel;

namespace FenbeRio.EPiServer.Workspace.Models.Enum
{
    /// <summary>How an import treats content that the target language version already has.</summary>
    public enum ImportSettingEnum
    {
        [Description("Keep all from destination")]
        KeepAllFromDestination = 0,
        [Description("Merge destination and source")]
        MergeDestinationAndSource = 1
    }

    /// <summary>Whether imported content may be published.</summary>
    public enum PublishSettingEnum
    {
        [Description("Non-Publishable")]
        NonPublishable = 0,
        [Description("Publishable")]
        Publishable = 1
    }
}
