/*
 * Reads and changes the machine-wide Run key under HKEY_LOCAL_MACHINE, where each value name maps
 * to a command that Windows starts at logon. Entries are keyed by the current process name, so
 * IsAutoRun and SetAutoRun only agree while the executable keeps that name.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace LANROTEC.AppHelper
{
    public class AutoRun
    {
        /// <summary>
        /// Returns true only if a value named after this process exists. Any exception, such as the
        /// null key returned when Run is missing, is swallowed and yields false.
        /// </summary>
        public static bool IsAutoRun()
        {
            bool autoRun = false;
            string name = Process.GetCurrentProcess().ProcessName;
            RegistryKey HKLM = Registry.LocalMachine;
            try
            {
                // Opened read-only, so reading needs no write rights on the key.
                RegistryKey Run = HKLM.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
                object obj = Run.GetValue(name);
                if (obj != null)
                {
                    autoRun = true;
                }
                Run.Close();
            }
            catch (Exception)
            { }
            HKLM.Close();
            return autoRun;
        }
        /// <summary>
        /// With true, writes the executable's full path under the process name and replaces any
        /// earlier value. With false, deletes that value and throws if it is absent. Write access
        /// to the HKLM key is required, and errors are not caught here.
        /// </summary>
        public static void SetAutoRun(bool b)
        {

            string path = Process.GetCurrentProcess().MainModule.FileName;
            string name = Process.GetCurrentProcess().ProcessName;
            RegistryKey HKLM = Registry.LocalMachine;
            RegistryKey Run = HKLM.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run",
                RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
            if (b)
            {
                Run.SetValue(name, path); //设置为开机自动运行
            }
            else
            {
                Run.DeleteValue(name, true); //取消开机自动运行
            }
            Run.Close();
            HKLM.Close();
        }

        /// <summary>
        /// Lists every Run value as "name = data", covering all registered programs, not just this
        /// one.
        /// </summary>
        public static List<string> Show()
        {
            List<string> l = new List<string>();
            RegistryKey HKLM = Registry.LocalMachine;
            RegistryKey Run = HKLM.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
            string[] ss = Run.GetValueNames();
            for (int i = 0; i < ss.Count(); i++)
            {
                string s = ss[i];
                object obj = Run.GetValue(s);
                if (obj != null) l.Add(s+" = "+obj.ToString());
                else l.Add(s + " = nohere");

            }
            Run.Close();
            HKLM.Close();
            return l;
        }
    }
}
