/*
 * Serves the "settingstore" REST endpoint, which reports the connection settings held on the first
 * Workspace child of the root page. Get returns that page's ID and its targetXML and sourceXML
 * values as a string dictionary, or the string "Get" when no Workspace exists. Post, Put and
 * Delete only echo their verb.
 */
using ClayTablet;
using ClayTablet.Model;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Helpers;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Garveno.Translate
{
    [RestStoreAttribute("settingstore")]
    public class SettingStore : RestControllerBase
    {
        #region Public Method

        public RestResult Get()
        {
            var workspace = ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
            if (workspace != null) {
                // The ID is formatted with the invariant culture, so the "pageRef" value never
                // carries culture-specific digits or separators.
                Dictionary<string, string> result = new Dictionary<string, string> {
                   { "pageRef", workspace.ContentLink.ID.ToString(CultureInfo.InvariantCulture) },
                   { "targetXML", workspace.TargetXML },
                   { "sourceXML", workspace.SourceXML }
                };

                return Rest(result);
            }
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

        public RestResult Delete(ContentReference id)
        {
            return Rest("Delete");
        }

        #endregion
    }
}
