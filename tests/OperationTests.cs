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

        static object readValue()
        {
            using (RegistryKey run = Registry.LocalMachine.CreateSubKey(RunKey))
            {
                return run.GetValue("JingYeQian");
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
