using System;

namespace B1WebClientAPI.MVC.Models
{
    /// <summary>
    /// An error shown by the Error view (BaseController.OnException) or reported by the client
    /// script (BaseController.LogClientErrors).
    /// </summary>
    public class BaseError
    {
        public string Message { get; set; }
        public Exception TheException { get; set; }
        public bool ShowMessage { get; set; }
        public bool ShowLink { get; set; }
        public ErrorApp AppType { get; set; }
        public ErrorSource Source { get; set; }
        public string ClientStack { get; set; }
    }
}
