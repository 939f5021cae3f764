/*
 * Exposes the translation license settings stored on the first Workspace under the root page. Get
 * returns that Workspace's content id, SourceXML and TargetXML as a string map. If no Workspace
 * exists, it returns just the text "Get". The other verbs only echo their name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EPiServer.Shell.Services.Rest;
using EPiServer;
using EPiServer.ServiceLocation;
using EPiServer.Core;
using System.Globalization;

namespace Garveno.Translate
{
    [RestStore("settingstore")]
    public class SettingStore : RestControllerBase
    {
        public RestResult Get()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
       
            var ws = contentRepository.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();

            if (ws != null)
            {
                var returnresult = new Dictionary<string, string>();

                returnresult["pageRef"] = ws.ContentLink.ID.ToString(CultureInfo.InvariantCulture);
                returnresult["targetXML"] = ws.TargetXML;
                returnresult["sourceXML"] = ws.SourceXML;

                return Rest(returnresult);
            }

            // With no Workspace the caller receives a plain string rather than the dictionary
            // above.
            return Rest("Get");

        }

        public RestResult Post(string entity)
        {
            return Rest("Post");
        }


        public RestResult Put(string entity)
        {
            return Rest("Put");
        }

        public RestResult Delete(EPiServer.Core.ContentReference id)
        {
            return Rest("Delete");
        }
    }
}
