/*
 * Kind of a platform message that ProjectMessageModel carries, as the projects job tells them
 * apart: a translation's progress or a translated asset ready to download.
 */
namespace FenbeRio.EPiServer.Workspace.Models
{
    public enum ProjectMessageModelType
    {
        WORK_IN_PROGRESS,
        ASSET_DOWNLOADED
    }
}
