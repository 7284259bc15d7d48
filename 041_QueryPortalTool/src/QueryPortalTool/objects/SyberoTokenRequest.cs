/*
 * Token request body whose properties serialize through JsonProperty as client_id, client_secret,
 * redirect_uri and code.
 */
using Newtonsoft.Json;

namespace QueryPortalTool.objects
{
    public class SyberoTokenRequest
    {
        [JsonProperty("client_id")]
        public string ClientId { get; set; }

        [JsonProperty("client_secret")]
        public string Secret { get; set; }

        [JsonProperty("redirect_uri")]
        public string RedirectUri { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }
    }
}
