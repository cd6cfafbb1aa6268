/*
 * These tests run the separate operation helper under mono and check what its "autoStart" command
 * writes under the machine-wide Run key. Each test compares the key's value names and values
 * before and after a call, so entries left by other programs do not matter. Every test ends with
 * "autoStart false" to remove the value it wrote. Values are read in a fresh application domain,
 * because the test process would otherwise keep seeing the key as it first read it.
 */
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace jallaza.project.jyq.Tests
{
    public class OperationTests
    {
        const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        static int runHelper(params string[] args)
        {
            string exe = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "jallaza.project.jyq.operation.exe");
            // Arguments are joined with spaces, and only the exe path is quoted.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args));
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            // as an installer or a shortcut may run it: from another folder than its own
            psi.WorkingDirectory = System.IO.Path.GetTempPath();
            using (Process p = Process.Start(psi))
            {
                // Standard error is read to the end before WaitForExit, so the child cannot block
                // on a full pipe while the test waits for it.
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        // Mono keeps a registry key's values from the first time a process opens it, so what the
        // helper wrote from its own process is read back in a new application domain.
        static string[] readValues()
        {
            System.AppDomainSetup setup = new System.AppDomainSetup();
            // The new domain uses the test's base directory so it can load this assembly and run
            // readValuesInDomain.
            setup.ApplicationBase = System.AppDomain.CurrentDomain.BaseDirectory;
            System.AppDomain domain = System.AppDomain.CreateDomain("registry", null, setup);
            try
            {
                domain.DoCallBack(readValuesInDomain);
                // The values come back through the domain's data slot as a string array, and
                // Unload in finally runs even if the callback throws.
                return (string[])domain.GetData("values");
            }
            finally
            {
                System.AppDomain.Unload(domain);
            }
        }

        static void readValuesInDomain()
        {
            // CreateSubKey opens the key, or creates it when it is absent, so the read works on a
            // machine that has no Run key yet. Each entry is written as name=value.
            using (RegistryKey run = Registry.LocalMachine.CreateSubKey(RunKey))
            {
                System.AppDomain.CurrentDomain.SetData("values", run.GetValueNames().Select(m => m + "=" + run.GetValue(m)).ToArray());
            }
        }

        [Fact]
        public void AutoStartTrueWritesTheValueAndFalseRemovesIt()
        {
            Assert.Equal(0, runHelper("autoStart", "false"));
            string[] before = readValues();
            Assert.Equal(0, runHelper("autoStart", "true"));
            // "true" must add exactly one value, and that value ends with ".exe"; Single fails on
            // zero or several new values.
            Assert.EndsWith(".exe", readValues().Except(before).Single());
            Assert.Equal(0, runHelper("autoStart", "false"));
            Assert.Equal(before, readValues());
        }

        [Fact]
        public void TheValueNamesTheProgramInTheFolderAboveTheHelpersOwnWhateverTheWorkingFolder()
        {
            Assert.Equal(0, runHelper("autoStart", "false"));
            string[] before = readValues();
            Assert.Equal(0, runHelper("autoStart", "true"));
            // BaseDirectory ends with '/', so the slash is trimmed first; GetDirectoryName then
            // gives the folder above the helper's own.
            string dir = System.IO.Path.GetDirectoryName(System.AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/'));
            Assert.Equal("JingYeQian=" + dir + "\\敬业签.exe", readValues().Except(before).Single());
            Assert.Equal(0, runHelper("autoStart", "false"));
        }

        [Fact]
        public void FewerThanTwoArgumentsDoNothingAndABadSwitchFails()
        {
            Assert.Equal(0, runHelper("autoStart", "true"));
            string[] written = readValues();
            Assert.Equal(0, runHelper("autoStart"));
            // A single argument exits 0 and changes nothing, and "yes" gives a non-zero exit. The
            // key still matches what "true" wrote.
            Assert.NotEqual(0, runHelper("autoStart", "yes"));
            Assert.Equal(written, readValues());
            Assert.Equal(0, runHelper("autoStart", "false"));
        }
    }
}
