/*
 * Returns the settings the workspace client needs. Get finds the first Workspace under the root
 * page and returns a dictionary with its content ID as pageRef and its FreewayLink, or the
 * constant default URL when that is empty. Without a workspace Get returns the string "Get", and
 * Post, Put and Delete likewise return their own method names.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using FenbeRio.EPiServer;

namespace Garveno.Translate
{
    [RestStore("settingstore")]
    public class SettingStore : RestControllerBase
    {
        public RestResult Get()
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // FirstOrDefault gives null when the root page has no Workspace child, which selects
            // the string fallback below.
            var workspace = repository.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
            if (workspace != null)
            {
                // The invariant culture keeps the ID text independent of the server's culture
                // settings.
                Dictionary<string, string> settings = new Dictionary<string, string>
                {
                    {
                        "pageRef",
                        workspace.ContentLink.ID.ToString(CultureInfo.InvariantCulture)
                    },
                    {
                        "freewayLink",
                        string.IsNullOrEmpty(workspace.FreewayLink) ? FenbeRio.EPiServer.Constants.Workspace.FreewayURL : workspace.FreewayLink
                    }
                };
                return Rest(settings);
            }


            // The client gets the plain string "Get" instead of a dictionary when no workspace
            // exists, so it has to handle both response shapes.
            return Rest("Get");
        }

        /// <summary>
        /// Method accept post request for setting store
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Post(string entity)
        {
            return Rest("Post");
        }

        /// <summary>
        /// Method accept put request for setting store
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Put(string entity)
        {
            return Rest("Put");
        }

        /// <summary>
        /// Method accept delete request for setting store
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Delete(ContentReference id)
        {
            return Rest("Delete");
        }
    }
}
