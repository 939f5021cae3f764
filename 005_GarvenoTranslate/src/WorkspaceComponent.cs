/*
 * An empty class whose Component attribute adds the workspace.bulkpublisher widget to the CMS
 * assets pane, with the highest possible sort order.
 */
using System;
using EPiServer.Shell.ViewComposition;

namespace Garveno.Translate {
    [Component(
        Title = "FenbeRio",
        Description = "Manage Garveno translation projects",
        WidgetType = "workspace.bulkpublisher",
        Categories = "cms",
        PlugInAreas = "/episerver/cms/assets", 
        SortOrder = Int32.MaxValue
    )]
    public class WorkspaceComponent {
    }
    
}
