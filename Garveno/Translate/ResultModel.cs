/*
 * Holds one operation's outcome: an id, an error flag and message, a result object and an item
 * link.
 */
namespace Garveno.Translate
{
    public class ResultModel
    {
        public string Id { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public object Result { get; set; }
        public string ItemLink { get; set; }
    }
}
