/*
 * Serves the "settingstore" REST store, which reports the settings held by the first Workspace
 * content under the root page. Post, Put and Delete store nothing and only echo their verb name.
 */
using System.Linq;
using EPiServer;
using ClayTablet;
using EPiServer.Core;
using EPiServer.Web;
using EPiServer.Logging;
using EPiServer.DataAbstraction;
using System.Collections.Generic;
using ClayTablet.Model;
using System.Xml.Serialization;
using EPiServer.Logging.Log4Net;
using Garveno.Translate;
using EPiServer.Logging.Compatibility;
using EPiServer.Shell.Services.Rest;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ViewComposition;
using EPiServer.Core.Internal;
using EPiServer.Shell;
using System.Globalization;

namespace Garveno.Translate
{
    [RestStore("settingstore")]
    public class SettingStore : RestControllerBase
    {
        public   RestResult Get()
        {
            var workspace = ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
            if (workspace != null)
            {
                // The page id is written with the invariant culture, so the client gets plain
                // digits whatever the server culture is. The two XML strings are the values the
                // other stores pass to ClayTabletService.Connect.
                var result = new Dictionary<string, string>()
                {
                    { "pageRef", workspace.ContentLink.ID.ToString(CultureInfo.InvariantCulture) },
                    { "targetXML", workspace.TargetXML },
                    { "sourceXML", workspace.SourceXML }
                };
                return this.Rest(result);
            };
            // With no Workspace present, the client receives the bare string "Get" instead of the
            // settings dictionary.
            return this.Rest("Get");
        }

        public RestResult Post(string entity)
        {

            return this.Rest("Post");
        }

        public RestResult Put(string entity)
        {
            return this.Rest("Put");
        }

        public RestResult Delete(ContentReference id)
        {
            return this.Rest("Delete");
        }

    }
}
