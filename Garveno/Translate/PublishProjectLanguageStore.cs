/*
 * Starts publishing or deletion of a translation project from the workspace. Post deserializes the
 * JSON entity into an ImportParam and awaits ProjectHelper.Publish. Delete awaits
 * ProjectHelper.DeleteAsync for the given content reference. Both return the helper's ResultModel,
 * while Get and Put return fixed values.
 */
using System;
using EPiServer;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Helpers;
using FenbeRio.EPiServer.Constants;
using Newtonsoft.Json;
using System.Resources;
using System.Threading.Tasks;
using EPiServer.Core;

namespace Garveno.Translate
{
    [RestStore("publishprojectlanguagestore")]
    public class PublishProjectLanguageStore : RestControllerBase
    {
        /// <summary>
        /// Method accept get request for project language
        /// </summary>
        /// <returns></returns>
        public RestResult Get()
        {
            return Rest("Get");
        }

        /// <summary>
        /// Method accept post request for project language
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task<RestResult> Post(string entity)
        {
            // Deserialization happens before the try block, so malformed JSON throws instead of
            // being reported through the result model.
            var param = JsonConvert.DeserializeObject<ImportParam>(entity);
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            ResultModel resultmodel = new ResultModel { Result = "Post" };
            try
            {
                // On success the helper's model replaces the initial one; on an exception, the
                // initial model with Result "Post" is returned with Error set and the exception
                // message.
                resultmodel = await ProjectHelper.Publish(param, repo);
            }
            catch (Exception ex)
            {
                resultmodel.Error = true;
                resultmodel.ErrorMessage = ex.Message;
            }
            return Rest(resultmodel);
        }

        /// <summary>
        /// Method accept put request for project language
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Put(string entity)
        {
            return Rest(new ResultModel { Result = "Put" });
        }

        /// <summary>
        /// Method accept delete request for project language
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<RestResult> Delete(ContentReference id)
        {
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            // Exceptions from DeleteAsync are not caught here, unlike in Post, so they propagate
            // to the framework.
            var resultmodel = await ProjectHelper.DeleteAsync(id, repo);
            return Rest(resultmodel);
        }
    }
}
