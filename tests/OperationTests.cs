using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    public class OperationTests
    {
        const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        static int runHelper(params string[] args)
        {
            string exe = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "jallaza.project.jyq.operation.exe");
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        // Mono keeps a registry key's values from the first time a process opens it, so the value
        // the helper wrote from its own process is read back in a new application domain.
        static object readValue()
        {
            System.AppDomainSetup setup = new System.AppDomainSetup();
            setup.ApplicationBase = System.AppDomain.CurrentDomain.BaseDirectory;
            System.AppDomain domain = System.AppDomain.CreateDomain("registry", null, setup);
            try
            {
                domain.DoCallBack(readValueInDomain);
                return domain.GetData("value");
            }
            finally
            {
                System.AppDomain.Unload(domain);
            }
        }

        static void readValueInDomain()
        {
            using (RegistryKey run = Registry.LocalMachine.CreateSubKey(RunKey))
            {
                System.AppDomain.CurrentDomain.SetData("value", run.GetValue("JingYeQian"));
            }
        }

        [Fact]
        public void AutoStartTrueWritesTheValueAndFalseRemovesIt()
        {
            Assert.Equal(0, runHelper("autoStart", "true"));
            Assert.EndsWith(".exe", (string)readValue());
            Assert.Equal(0, runHelper("autoStart", "false"));
            Assert.Null(readValue());
        }

        [Fact]
        public void FewerThanTwoArgumentsDoNothingAndABadSwitchFails()
        {
            Assert.Equal(0, runHelper("autoStart", "true"));
            Assert.Equal(0, runHelper("autoStart"));
            Assert.NotNull(readValue());
            Assert.NotEqual(0, runHelper("autoStart", "yes"));
            Assert.NotNull(readValue());
            Assert.Equal(0, runHelper("autoStart", "false"));
        }
    }
}
