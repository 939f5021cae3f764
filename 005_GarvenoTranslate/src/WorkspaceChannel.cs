/*
 * Display channel named Workspace. It is active for any request carrying a wp value, since the
 * Request indexer checks query string, form, cookies and server variables.
 */
using System.Web;
using EPiServer;
using EPiServer.Web;
using Garveno.Translate;

namespace Garveno.Translate
{
    public class WorkspaceChannel : DisplayChannel
    {
        public override string ChannelName
        {
            get { return "Workspace"; }
        }

        public override bool IsActive(HttpContextBase context)
        {
            return context.Request["wp"] != null;
        }
    }


}
