using System;
using System.Linq;
using System.Net;
using System.Threading;
using SAPbouiCOM;
using Xunit;

namespace Suite.Tests.AddOnForms
{
    /// <summary>
    /// The add-on's query and vendor portal setups and its expense types, categories and rules
    /// (043, package WP3), through its menus and forms on a company with the ZQP package
    /// (AddOnSession).
    /// </summary>
    public class QueryPortalSetupAndExpenseTests
    {
        [Fact]
        public void VendorPortalSetupSavesItsSettingsAndReadsThemBack()
        {
            // The roles are kept by name and found again by name (the role's code differs).
            Assert.Equal("reloads 1|message Site configuration successfully refreshed.|setups open 0|" +
                "portal address|portal@example.com|127.0.0.1|2525|PasswdRst Y|EnblRptEdt Y|EnableSsl Y|DispLastV N|role Buyer",
                Run(nameof(VendorPortalSettings)));
        }

        public static void VendorPortalSettings(AddOnSession addOn)
        {
            addOn.AddRow("ZEDS_USERROLES", "VPBUYER", "U_ApplicationID", "ZB1VP");
            addOn.Query("UPDATE \"@ZEDS_USERROLES\" SET \"Name\" = 'Buyer' WHERE \"Code\" = 'VPBUYER'");
            using (var portal = new Portal())
            {
                addOn.ClickMenu("ZEDSVendorConfig");
                addOn.Set("WebAddress", portal.Address);
                addOn.Set("PasswdRst", "Y");
                addOn.Press("ReportView");
                addOn.Set("EnblRptEdt", "Y");
                addOn.Set("LmtRptCb", "VPBUYER");
                addOn.Press("EmailSetup");
                addOn.Set("DftFrom", "portal@example.com");
                addOn.Set("Smtp", "127.0.0.1");
                addOn.Set("Port", "2525");
                addOn.Set("EnableSsl", "Y");
                addOn.Press("1");
                addOn.Write("reloads", portal.Requests);
                addOn.Write(addOn.Messages.Select(m => "message " + m));
                addOn.Write("setups open", Open(addOn, "ZEDS_VPSetup"));

                Form form = addOn.ClickMenu("ZEDSVendorConfig");
                addOn.Write(addOn.Messages.Skip(1).Select(m => "message " + m));
                addOn.Write(new[] { "WebAddress", "DftFrom", "Smtp", "Port" }.Select(i => Text(form, i)).Select(v => v == portal.Address ? "portal address" : v));
                addOn.Write(new[] { "PasswdRst", "EnblRptEdt", "EnableSsl", "DispLastV" }.Select(i => i + " " + Text(form, i)));
                addOn.Write("role", ((ComboBox)form.Items.Item("LmtRptCb").Specific).Selected.Description);
            }
        }

        private static string Run(string script)
        {
            return AddOnSession.Run(typeof(QueryPortalSetupAndExpenseTests), script, "ZQP");
        }

        /// <summary>How many forms of the type are open.</summary>
        private static int Open(AddOnSession addOn, string formType)
        {
            return Enumerable.Range(0, addOn.Application.Forms.Count).Count(i => addOn.Application.Forms.Item(i).TypeEx == formType);
        }

        /// <summary>The value an item of the form shows (a check box's Y or N, a combo box's value).</summary>
        private static string Text(Form form, string itemUid)
        {
            object control = form.Items.Item(itemUid).Specific;
            if (control is CheckBox check)
            {
                return check.Checked ? "Y" : "N";
            }
            return control is ComboBox combo ? combo.Value : ((EditText)control).Value;
        }

        /// <summary>The portal's configuration reset handler (ResetConfig.ashx) on this machine: answers 200 OK.</summary>
        private sealed class Portal : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();

            public Portal()
            {
                Address = "http://127.0.0.1:" + (18000 + new Random().Next(1000));
                listener.Prefixes.Add(Address + "/");
                listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = listener.GetContext();
                            if (context.Request.Url.AbsolutePath == "/ResetConfig.ashx")
                            {
                                Requests++;
                            }
                            context.Response.Close();
                        }
                    }
                    catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                    {
                    }
                }) { IsBackground = true }.Start();
            }

            public string Address { get; private set; }
            public int Requests { get; private set; }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
