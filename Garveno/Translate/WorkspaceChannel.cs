/*
 * Defines a display channel named "Workspace" that is active whenever the request carries any "wp"
 * value, even an empty one.
 */
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using EPiServer.Web.Routing;
using System.Web;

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
