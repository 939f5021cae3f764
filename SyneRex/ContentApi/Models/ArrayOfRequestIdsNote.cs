/*
 * Carries request ids plus a note, named "requestIds" and "note" in JSON, which the repository
 * sends as the body when it rejects translated assets.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace SyneRex.ContentApi.Models
{
    [DataContract]
    public class ArrayOfRequestIdsNote
    {
        [DataMember(Name = "requestIds", EmitDefaultValue = false)]
        [JsonProperty("requestIds")]
        public List<string> RequestIds { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a null note is left out of data contract output instead of
        /// being written as null.
        /// </summary>
        [DataMember(Name = "note", EmitDefaultValue = false)]
        [JsonProperty("note")]
        public string Note { get; set; }
    }
}
