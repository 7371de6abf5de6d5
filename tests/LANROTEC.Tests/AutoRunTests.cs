using System.Diagnostics;
using LANROTEC.AppHelper;
using Microsoft.Win32;
using Xunit;

// The tests share the working folder and the registry, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LANROTEC.Tests
{
    public class AutoRunTests
    {
        [Fact]
        public void SetAutoRun_registers_and_unregisters_this_program()
        {
            // Windows has this key; Mono's file-backed registry has it only once made.
            Registry.LocalMachine.CreateSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run").Close();
            string name = Process.GetCurrentProcess().ProcessName;
            string path = Process.GetCurrentProcess().MainModule.FileName;
            try
            {
                AutoRun.SetAutoRun(true);
                Assert.True(AutoRun.IsAutoRun());
                Assert.Contains(name + " = " + path, AutoRun.Show());

                AutoRun.SetAutoRun(false);
                Assert.False(AutoRun.IsAutoRun());
            }
            finally
            {
                Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true).DeleteValue(name, false);
            }
        }
    }
}
