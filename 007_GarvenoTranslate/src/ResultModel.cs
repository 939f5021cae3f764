/*
 * Carries the outcome of a REST call: an error flag, a message and a payload.
 */
namespace Garveno.Translate
{
    public class ResultModel
    {
        public string Id { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public object Result { get; set; }
    }
}
