/*
 * Holds a token string from a token response.
 */
namespace QueryPortalTool.objects
{
    public class SyberoTokenResponse
    {
        public string Token { get; set; }
    }
}
