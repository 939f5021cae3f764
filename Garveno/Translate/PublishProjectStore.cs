/*
 * Publishes or deletes a whole translation project. Post reduces the posted entity to a project
 * ID, builds an ImportParam with an empty language and awaits ProjectHelper.Publish, turning
 * exceptions into an error ResultModel. Delete awaits ProjectHelper.DeleteAsync for the content
 * reference and returns its result. Get and Put return fixed values.
 */
using System;
using EPiServer;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Helpers;
using FenbeRio.EPiServer.Constants;
using Newtonsoft.Json;
using System.Threading.Tasks;
using EPiServer.Core;

namespace Garveno.Translate
{
    [RestStore("publishprojectstore")]
    public class PublishProjectStore : RestControllerBase
    {
        /// <summary>
        /// Method accept get request for project store
        /// </summary>
        /// <returns></returns>
        public RestResult Get()
        {
            return Rest("Get");
        }

        /// <summary>
        /// Method accept post request for project store
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task<RestResult> Post(string entity)
        {

            // Keeps the text before the first underscore, so "123_fr" becomes "123" and text
            // without an underscore passes unchanged; a null entity throws here.
            if (entity.Contains("_"))
            {
                entity = entity.Split('_')[0];
            }


            // The language is left empty here, whereas the per-language store takes it from the
            // posted JSON.
            var param = new ImportParam { id = entity, language = string.Empty };
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            ResultModel resultmodel = new ResultModel { Result = "Post" };
            try
            {

                // On success the helper's model replaces the initial one.
                resultmodel = await ProjectHelper.Publish(param, repo);
            }
            catch (Exception ex)
            {
                // Failures keep the initial Result "Post" and carry the exception message, so the
                // client gets an error model instead of an exception.
                resultmodel.Error = true;
                resultmodel.ErrorMessage = ex.Message;
            }
            return Rest(resultmodel);
        }

        /// <summary>
        /// Method accept put request for project store
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Put(string entity)
        {
            return Rest(new ResultModel { Result = "Put" });
        }

        /// <summary>
        /// Method accept delete request for project store
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<RestResult> Delete(ContentReference id)
        {
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var resultmodel = await ProjectHelper.DeleteAsync(id, repo);
            return Rest(resultmodel);
        }
    }
}
