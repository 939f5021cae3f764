/*
 * Display channel named Workspace, active for any request carrying a wp value in its query string,
 * form, cookies or server variables.
 */
using System.Web;
using EPiServer.Web;
using Garveno.Translate.Xml;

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
