using System.Collections.Generic;

namespace FenbeRio.Common.Models
{
    /// <summary>Name/value pairs sent with a translation job as its extended metadata.</summary>
    public class ExtendedMetadata : Dictionary<string, string> { }

    /// <summary>Name/value labels sent with a translation job.</summary>
    public class Labels : Dictionary<string, string> { }
}
