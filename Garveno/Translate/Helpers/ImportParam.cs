namespace Garveno.Translate.Helpers
{
    /// <summary>
    /// Which project to import or publish (its content id) and into which target language; an
    /// empty language means all of the project's languages.
    /// </summary>
    public class ImportParam
    {
        public string id { get; set; }
        public string language { get; set; }
    }

    /// <summary>
    /// Reads a workspace's source account XML; the heartbeat job is handed one by the host.
    /// </summary>
    public interface ISourceXmlParser
    {
    }
}
