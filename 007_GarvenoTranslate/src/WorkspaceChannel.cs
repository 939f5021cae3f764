/*
 * A display channel named Workspace that is active for any request carrying a wp value, even an
 * empty one.
 */
using System.Web;
using EPiServer.Shell.Search;
using EPiServer.Web;

namespace Garveno.Translate
{
    public class WorkspaceChannel : DisplayChannel
    {
        public override string ChannelName => "Workspace";

        public override bool IsActive(HttpContextBase context)
        {
            return context.Request["wp"] != null;
        }
    }
}
