using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Routing;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using B1ClientEnabler.Core;
using B1ClientEnabler.Core.Data;
using B1ClientEnabler.Core.UOW;
using B1CustomerPortal;
using DevExpress.Web;
using Suite.Tests.QueryPortal;
using welnoTra.BLL.Objects;

namespace Suite.Tests.CustomerPortal
{
    /// <summary>
    /// The customer portal (002) in an application domain of its own: a copy of its web root
    /// (markup, XSLT, web.config, bin) with this assembly in bin. Mono's pages read the web
    /// configuration when made, so they are made there, from their markup, and taken through the
    /// steps their life runs after the licence check (B1BasePage.OnInit), which stays out: the
    /// enabler of these tests holds no licence.
    /// </summary>
    internal sealed class CustomerPortalSite : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "customerportal-" + Guid.NewGuid().ToString("N"));

        public CustomerPortalSite([CallerFilePath] string testFile = "")
        {
            string webRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "../../002_B1CustomerPortal/src"));
            foreach (string file in Directory.GetFiles(webRoot, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(".cs") && !f.Contains("/obj/")))
            {
                string target = Path.Combine(root, file.Substring(webRoot.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            File.Copy(typeof(Host).Assembly.Location, Path.Combine(root, "bin", Path.GetFileName(typeof(Host).Assembly.Location)));
            Portal = Client.ClientSessions.KeepAppConfig(() => (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", root));
        }

        public Host Portal { get; private set; }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>The site's side: one visit per call, signed in as customer C001.</summary>
        public class Host : MarshalByRefObject
        {
            // The site's domain keeps this host for the whole test, however long a page takes to compile.
            public override object InitializeLifetimeService()
            {
                return null;
            }

            /// <summary>
            /// The print view of an invoice (docviewers/InvoiceDetailsPrint.aspx): its load, the
            /// document control's load, its pre-render, then the document control's HTML.
            /// </summary>
            public string InvoicePrint(string enablerHost, string query, string customerCurrency)
            {
                HttpContext context = Visit(enablerHost, new SimpleWorkerRequest("docviewers/InvoiceDetailsPrint.aspx", query, new StringWriter()), customerCurrency);
                Page page = Open(context, "~/docviewers/InvoiceDetailsPrint.aspx");
                Control order = Get<Control>(page, "order");
                Call(page, "Page_Load", page, EventArgs.Empty);
                Call(order, "OnLoad", EventArgs.Empty);
                Call(page, "Page_PreRender", page, EventArgs.Empty);
                var html = new StringWriter();
                order.RenderControl(new HtmlTextWriter(html));
                return html.ToString();
            }

            /// <summary>
            /// The address picker (controls/AddressSelection.ascx) of the given address type on a
            /// first visit: its init, the picked address, its pre-render; then
            /// the list's entries, the shown address and the countries and states offered.
            /// </summary>
            public Dictionary<string, string> AddressSelection(string enablerHost, string addressType, string pickedAddress)
            {
                HttpContext context = Visit(enablerHost, new SimpleWorkerRequest("index.aspx", string.Empty, new StringWriter()), "$");
                // The countries and states are no part of the stored settings (XmlIgnore).
                var country = new Country { Code = "US", Name = "United States" };
                country.States.Add("NY", new State { Code = "NY", Name = "New York" });
                Global.CustomerPortalConfig.CountryState.Add("CA", new Country { Code = "CA", Name = "Canada" });
                Global.CustomerPortalConfig.CountryState.Add("US", country);

                Page page = new Page();
                typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
                var picker = (B1CustomerPortal.controls.AddressSelection)page.LoadControl("~/controls/AddressSelection.ascx");
                picker.ID = addressType + "Address";
                picker.AddressType = addressType;
                page.Controls.Add(picker);
                Call(picker, "OnInit", EventArgs.Empty);
                picker.AddressCode = pickedAddress;
                Call(picker, "OnPreRender", EventArgs.Empty);

                var shown = new Dictionary<string, string>();
                shown["entries"] = string.Join("|", Get<ASPxComboBox>(picker, "addressList").Items.Cast<ListEditItem>().Select(i => i.Text + "=" + i.Value));
                shown["address"] = string.Join("|", new[] { "name", "street", "block", "city", "state", "zip", "country" }.Select(f => Get<Literal>(picker, f).Text));
                shown["country"] = picker.CustomCountry;
                shown["states"] = string.Join("|", Get<ASPxComboBox>(picker, "ddlAddressState").Items.Cast<ListEditItem>().Select(i => i.Value));
                shown["session"] = ((DataSet)context.Session["AddressList_" + addressType]).Tables[0].Rows.Count.ToString();
                return shown;
            }

            /// <summary>
            /// A form POST of an MVC path through the routes of the site's Global (started by the
            /// first visit) and the controller they name, as PortalViewsTests' visits go;
            /// documentHtml is the document viewer's HTML kept in session as doc1.
            /// </summary>
            public string Post(string enablerHost, string path, string form, string documentHtml)
            {
                if (RouteTable.Routes.Count == 0)
                {
                    HttpRuntime.ProcessRequest(new SimpleWorkerRequest("Denied.aspx", string.Empty, new StringWriter()));
                }
                return PortalViewsTests.Site.Route(path, form, documentHtml, request => Visit(enablerHost, request, "$"));
            }

            /// <summary>
            /// A visit's request with a session signed in as customer C001 (currency given) against
            /// the enabler, its unit of work made as the login makes it, and the portal's settings
            /// read as the site's start reads them.
            /// </summary>
            private static HttpContext Visit(string enablerHost, HttpWorkerRequest request, string customerCurrency)
            {
                var context = new HttpContext(request);
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
                    new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                HttpContext.Current = context;
                context.Session["B1ENABLERSETTINGS"] = new Dictionary<string, string> { { "HOST", enablerHost.TrimEnd('/') }, { "USERNAME", "portal" }, { "PASSWORD", "secret" } };
                var user = new B1AuthenticationResultData();
                user.Init(Client.EnablerReplies.Envelope("OK", "<authenticationresult><Status>Success</Status><Reason>SUCCESS</Reason><B1WebUserName>jdoe</B1WebUserName>" +
                    "<B1WebDisplayName>Jane Doe</B1WebDisplayName><B1WebID>5</B1WebID><UserRoles>B2B</UserRoles><LinkedB1Profile><BOM><BO><BusinessPartners><row>" +
                    "<CardCode>C001</CardCode><CardName>Acme Corp</CardName><Currency>" + customerCurrency + "</Currency></row></BusinessPartners></BO></BOM></LinkedB1Profile></authenticationresult>"));
                context.Session["B1USERSESSIONDATA"] = user;
                B1ClientRegistry.UOWManager = new SessionUOWManager();
                B1ClientRegistry.UOWManager.GetCurrentUOW(true);
                Global.LoadConfigOptions();
                return context;
            }

            private static Page Open(HttpContext context, string virtualPath)
            {
                var page = (Page)BuildManager.CreateInstanceFromVirtualPath(virtualPath, typeof(Page));
                typeof(Page).GetMethod("SetContext", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(page, new object[] { context });
                Call(page, "FrameworkInitialize");
                return page;
            }

            private static T Get<T>(Control owner, string field)
            {
                for (Type type = owner.GetType(); type != null; type = type.BaseType)
                {
                    FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                    if (info != null)
                    {
                        return (T)info.GetValue(owner);
                    }
                }
                throw new MissingFieldException(owner.GetType().Name, field);
            }

            internal static void Call(object target, string method, params object[] args)
            {
                for (Type type = target.GetType(); type != null; type = type.BaseType)
                {
                    MethodInfo info = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length);
                    if (info != null)
                    {
                        info.Invoke(target, args);
                        return;
                    }
                }
                throw new MissingMethodException(target.GetType().Name, method);
            }
        }
    }
}
