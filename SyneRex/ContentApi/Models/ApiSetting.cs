/*
 * Holds the service URLs, auth provider and client credentials that the repository validates and
 * sends when getting tokens.
 */
namespace SyneRex.ContentApi.Models
{
    public class ApiSetting
    {
        public string RestUrl { get; set; }
        public string AuthProvider { get; set; }
        public string OAuthRestUrl { get; set; }
        public string Client_Id { get; set; }
        public string Client_Secret { get; set; }
        public string Grant_Type { get; set; }
    }
}
