using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace B1WebClientAPI.MVC
{
    /// <summary>
    /// Renders an MVC view with its model to HTML and turns the HTML into a PDF with the
    /// wkhtmltopdf program (Debian package wkhtmltopdf), run without a display.
    /// </summary>
    public class ViewToPDFConverter
    {
        private readonly string viewName;
        private readonly object model;

        public ViewToPDFConverter(string viewName, object model)
        {
            this.viewName = viewName;
            this.model = model;
        }

        public byte[] Convert(ControllerContext context)
        {
            string html = RenderView(context);

            var start = new ProcessStartInfo("wkhtmltopdf", "--quiet - -")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";

            using (Process process = Process.Start(start))
            using (var pdf = new MemoryStream())
            {
                Task copy = process.StandardOutput.BaseStream.CopyToAsync(pdf);
                using (var input = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false)))
                {
                    input.Write(html);
                }
                copy.Wait();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("wkhtmltopdf could not convert view " + viewName + " (exit code " + process.ExitCode + ").");
                }
                return pdf.ToArray();
            }
        }

        private string RenderView(ControllerContext context)
        {
            ViewEngineResult result = ViewEngines.Engines.FindView(context, viewName, null);
            if (result.View == null)
            {
                throw new InvalidOperationException("View " + viewName + " was not found.");
            }
            using (var writer = new StringWriter())
            {
                var viewContext = new ViewContext(context, result.View, new ViewDataDictionary(model), new TempDataDictionary(), writer);
                result.View.Render(viewContext, writer);
                result.ViewEngine.ReleaseView(context, result.View);
                return writer.ToString();
            }
        }
    }
}
