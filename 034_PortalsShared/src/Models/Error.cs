namespace Portals.Shared.Models
{
    /// <summary>
    /// An error reported back to the browser with a result.
    /// </summary>
    public class Error
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
