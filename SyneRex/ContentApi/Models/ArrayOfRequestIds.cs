/*
 * Carries the request ids, under the JSON name "requestIds", that the repository sends when it
 * approves translated assets.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace SyneRex.ContentApi.Models
{
    [DataContract]
    public class ArrayOfRequestIds
    {
        /// <summary>
        /// With EmitDefaultValue false, a null list is left out of data contract output instead of
        /// being written as null.
        /// </summary>
        [DataMember(Name = "requestIds", EmitDefaultValue = false)]
        [JsonProperty("requestIds")]
        public List<string> RequestIds { get; set; }
    }
}
