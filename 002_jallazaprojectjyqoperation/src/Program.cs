/*
 * Adds or removes a machine-wide Windows startup entry, depending on the second command-line
 * argument. The entry points to an executable two directories above this assembly, and the first
 * argument is ignored.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace jallaza.project.jyq.operation
{
    class Program
    {
        static void Main(string[] args)
        {
            // With fewer than two arguments the program exits without touching the registry.
            if (args.Count() > 1)
            {
                // Any value other than true or false, case-insensitive, throws FormatException.
                if (bool.Parse(args[1]))
                {
                    // 写入键值JingYeQian="敬业签程序的全路径"
                    string exePath = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)) + "\\敬业签.exe";

                    RegistryKey localMachine = Registry.LocalMachine;
                    // CreateSubKey opens the Run key for writing and creates it if it is missing.
                    RegistryKey run = localMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
                    run.SetValue("JingYeQian", exePath);
                    run.Close();
                    localMachine.Close();
                }
                else
                {
                    // 删除键值JingYeQian
                    RegistryKey localMachine = Registry.LocalMachine;
                    RegistryKey run = localMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");
                    // Passing false keeps the deletion silent when the value does not exist.
                    run.DeleteValue("JingYeQian", false);
                    run.Close();
                    localMachine.Close();
                }
            }
        }
    }
}
