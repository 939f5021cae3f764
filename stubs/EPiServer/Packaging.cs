// Stand-in for the EPiServer CMS host (not the real product): EPiServer.Packaging.
namespace EPiServer.Packaging
{
    /// <summary>Called by the host when the add-on package is installed, updated or removed.</summary>
    public interface IPackageNotification
    {
        void AfterInstall();
        void AfterUpdate();
        void BeforeUninstall();
    }
}
