/*
 * Registers a cms component titled FenbeRio in the assets pane that loads the
 * workspace.bulkpublisher widget and is sorted after components with a lower SortOrder.
 */
using EPiServer.Shell.ViewComposition;

namespace Garveno.Translate
{
    [Component(PlugInAreas = "/episerver/cms/assets",
        Categories = "cms",
        Title = "FenbeRio",
        Description = "Manage Garveno translation projects",
        SortOrder = int.MaxValue,
        WidgetType = "workspace.bulkpublisher")]
    public class WorkspaceComponent
    {
        
    }
}
