using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using melreTro;
using SAPbouiCOM;
using Xunit;

namespace Suite.Tests.AddOn
{
    /// <summary>
    /// The add-on framework (042) started as the client starts an add-on: the connection string
    /// is the program's first command-line argument, or the Spring debugConnection when there is
    /// none. The test host's own arguments are not one, so the add-on runs in a child process
    /// (an entry point emitted to call AddOnHost.Main, in a folder holding its config and .srf).
    /// </summary>
    public class AddOnStartTests
    {
        private const string DebugConnection = "CompanyDB=DEBUGCO;UserName=manager;Server=127.0.0.1";

        [Theory]
        [InlineData("CompanyDB=ARGCO;UserName=manager;Server=127.0.0.1", "ARGCO")]
        [InlineData(null, "DEBUGCO")]
        public void XmlFormOpenedThroughTheAddOnGetsItsItemEvents(string argument, string company)
        {
            string output = RunAddOn(argument);

            Assert.Equal(string.Join("|",
                "company " + company,
                "form TESTFORM",
                "before et_ITEM_PRESSED btnGo",
                "after et_ITEM_PRESSED btnGo",
                "unloaded, company none"), output);
        }

        private static string RunAddOn(string argument)
        {
            string dir = Path.Combine(Path.GetTempPath(), "addon-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "XML"));
            File.WriteAllText(Path.Combine(dir, "ARGCO.db"), "");
            File.WriteAllText(Path.Combine(dir, "DEBUGCO.db"), "");
            File.WriteAllText(Path.Combine(dir, "XML", "TestForm.srf"),
                "<Application><forms><action type=\"add\"><form appformnumber=\"TESTFORM\" FormType=\"TESTFORM\" uid=\"\" title=\"Test\" visible=\"1\">" +
                "<items><action type=\"add\"><item uid=\"btnGo\" type=\"4\" left=\"10\" top=\"10\" width=\"65\" height=\"19\"><specific caption=\"Go\"/></item></action></items>" +
                "</form></action></forms></Application>");
            File.WriteAllText(Path.Combine(dir, "AddOnHost.exe.config"),
                "<configuration><configSections><sectionGroup name=\"spring\">" +
                "<section name=\"context\" type=\"Spring.Context.Support.ContextHandler, Spring.Core\"/>" +
                "<section name=\"objects\" type=\"Spring.Context.Support.DefaultSectionHandler, Spring.Core\"/>" +
                "</sectionGroup></configSections><spring><context><resource uri=\"config://spring/objects\"/></context>" +
                "<objects><object id=\"v33BaseAddOn\" type=\"Spring.Objects.Factory.Support.RootObjectDefinition, Spring.Core\">" +
                "<property name=\"debugConnection\" value=\"" + DebugConnection + "\"/><property name=\"AddOnID\" value=\"\"/>" +
                "<property name=\"logFileName\" value=\"log4net.config\"/><property name=\"logFileDir\" value=\"Config\"/>" +
                "</object></objects></spring></configuration>");
            EmitHost(dir);
            try
            {
                return Run(dir, argument);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        internal static string Run(string dir, string argument, IDictionary<string, string> environment = null)
        {
            string bin = Path.GetDirectoryName(new Uri(typeof(AddOnHost).Assembly.CodeBase).LocalPath);
            var start = new ProcessStartInfo("mono", "AddOnHost.exe" + (argument == null ? "" : " \"" + argument + "\""))
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["MONO_PATH"] = bin;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["SBO_DATA_DIR"] = dir;
            foreach (KeyValuePair<string, string> variable in environment ?? new Dictionary<string, string>())
            {
                start.EnvironmentVariables[variable.Key] = variable.Value;
            }
            using (Process process = Process.Start(start))
            {
                var stderr = process.StandardError.ReadToEndAsync();
                string stdout = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), "The add-on did not stop.");
                Assert.True(process.ExitCode == 0, "Exit " + process.ExitCode + ": " + stdout + stderr.Result);
                return stdout.Trim().Replace(Environment.NewLine, "|");
            }
        }

        /// <summary>Writes AddOnHost.exe, whose Main calls AddOnHost.Main (or the given Main).</summary>
        internal static void EmitHost(string dir, MethodInfo hostMain = null)
        {
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("AddOnHost"), AssemblyBuilderAccess.Save, dir);
            TypeBuilder program = assembly.DefineDynamicModule("AddOnHost", "AddOnHost.exe").DefineType("Program");
            MethodBuilder main = program.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), new[] { typeof(string[]) });
            ILGenerator il = main.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, hostMain ?? typeof(AddOnHost).GetMethod("Main"));
            il.Emit(OpCodes.Call, typeof(AddOnHost).GetMethod("Exit"));
            il.Emit(OpCodes.Ret);
            program.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save("AddOnHost.exe");
        }
    }

    /// <summary>The add-on's start, as 043's frmAddOnManager.Main does it.</summary>
    public static class AddOnHost
    {
        public static int Main(string[] args)
        {
            v33ParentSboAddOn.SetContext(Spring.Context.Support.ContextRegistry.GetContext());
            v33ParentSboAddOn.SetInstance(new TestAddOn(AppDomain.CurrentDomain.BaseDirectory, new v33SplashScreen()));
            v33ParentSboAddOn addOn = v33ParentSboAddOn.GetInstance();
            Console.WriteLine("company " + addOn.SboCompany.CompanyDB);

            var form = new TestForm();
            form.InitializeObject(addOn, "");
            Console.WriteLine("form " + form.SboForm.TypeEx);
            Item button = form.SboForm.Items.Item("btnGo");
            button.Click();

            // Once unloaded the add-on no longer hears the client: a company change would
            // otherwise connect it again.
            v33ParentSboAddOn.Unload();
            addOn.SboApplication.RaiseAppEvent(BoAppEventTypes.aet_CompanyChanged);
            Console.WriteLine("unloaded, company " + (addOn.SboCompany == null ? "none" : addOn.SboCompany.CompanyDB));
            foreach (string message in addOn.SboApplication.MessageBoxes)
            {
                Console.WriteLine("message " + message);
            }
            return 0;
        }

        /// <summary>
        /// Ends the host with its Main's code, past Mono's shutdown: that aborts the timer thread
        /// of the connection pool's timers, and an abort that lands in its sort is reported as an
        /// unhandled exception that ends the process with 1.
        /// </summary>
        public static int Exit(int code)
        {
            Console.Out.Flush();
            Console.Error.Flush();
            _exit(code);
            return code;
        }

        [DllImport("libc")]
        private static extern void _exit(int status);
    }

    public class TestAddOn : v33ParentSboAddOn
    {
        public TestAddOn(string startUpPath, v33SplashScreen splash) : base(startUpPath, "test", splash)
        {
        }

        protected override void LoadRegisteredForms()
        {
            AppendRegisteredForm("TESTFORM", "Test form", typeof(TestForm).FullName, typeof(TestForm).Assembly.GetName().Name);
        }

        protected override bool ValidateDatabase()
        {
            return true;
        }
    }

    /// <summary>An XML form as 043 writes one.</summary>
    public class TestForm : v33ParentSboForm
    {
        public void InitializeObject(v33ParentSboAddOn ParentAddOn, string FormUID)
        {
            FormXMLFile = "TestForm";
            base.InitializeObject(ParentAddOn, enSboFormTypes.XmlForm, FormUID);
            ParentAddOn.SBOForms.Add(SboForm.UniqueID + ";" + GetType().Assembly.GetName().Name, this);
        }

        public override void HANDLE_ITEM_EVENT_BEFORE(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            Console.WriteLine("before " + pVal.EventType + " " + pVal.ItemUID);
        }

        public override void HANDLE_ITEM_EVENT_AFTER(string FormUID, ref ItemEvent pVal, ref bool BubbleEvent)
        {
            Console.WriteLine("after " + pVal.EventType + " " + pVal.ItemUID);
        }
    }
}
