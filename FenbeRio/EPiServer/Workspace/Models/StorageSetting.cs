using System.ComponentModel;

namespace FenbeRio.EPiServer.Workspace.Models
{
    /// <summary>How source files are uploaded to the content API's file store.</summary>
    public enum StorageSetting
    {
        [Description("Tus client")]
        TusClient = 0,
        [Description("FMS upload")]
        FmsUpload = 1
    }
}
