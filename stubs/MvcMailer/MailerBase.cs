// Stand-in for MvcMailer's MailerBase and MvcMailMessage (not served here), written from
// 034_PortalsShared's DocumentMailer. Populate fills the message and renders the view it names
// (found by the MVC view engines under ~/Views/<mailer class name>/ or ~/Views/Shared/) into an
// HTML body.
using System;
using System.IO;
using System.Net.Mail;
using System.Web;
using System.Web.Mvc;

namespace Mvc.Mailer
{
    public class MvcMailMessage : MailMessage
    {
        public string ViewName { get; set; }
    }

    public class MailerBase : ControllerBase
    {
        public MailerBase()
        {
            if (HttpContext.Current != null)
            {
                CurrentHttpContext = new HttpContextWrapper(HttpContext.Current);
            }
        }

        public HttpContextBase CurrentHttpContext { get; set; }

        public virtual MvcMailMessage Populate(Action<MvcMailMessage> action)
        {
            var message = new MvcMailMessage();
            action(message);
            message.Body = EmailBody(message.ViewName);
            message.IsBodyHtml = true;
            return message;
        }

        protected virtual string EmailBody(string viewName)
        {
            if (!ControllerContext.RouteData.Values.ContainsKey("controller"))
            {
                ControllerContext.RouteData.Values["controller"] = GetType().Name;
            }
            var result = ViewEngines.Engines.FindView(ControllerContext, viewName, null);
            if (result.View == null)
            {
                throw new InvalidOperationException(string.Format("The view '{0}' was not found. The following locations were searched: {1}",
                    viewName, string.Join(", ", result.SearchedLocations)));
            }
            using (var writer = new StringWriter())
            {
                result.View.Render(new ViewContext(ControllerContext, result.View, ViewData, TempData, writer), writer);
                result.ViewEngine.ReleaseView(ControllerContext, result.View);
                return writer.ToString();
            }
        }

        protected override void ExecuteCore()
        {
        }
    }
}
