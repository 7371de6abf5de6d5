/*
 * Allows one running copy per executable file. On application startup it finds other processes
 * with the same name and the same main module path, then asks the user to kill them and go on, or
 * to exit this new copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;

namespace LANROTEC.AppHelper
{
    public class AppJustOne
    {
        /// <summary>
        /// This constructor only subscribes to Startup, so the object must be created before the
        /// application raises that event.
        /// </summary>
        public AppJustOne(Application app)
        {
            app.Startup += new StartupEventHandler(app_Startup);
        }
        void app_Startup(object sender, StartupEventArgs e)
        {
            Process process = Process.GetCurrentProcess();
            string processName = process.ProcessName;

            Process[] processArray = Process.GetProcesses();
            //拿到相同的进程
            IEnumerable<Process> query = (from p in processArray
                                         where p.ProcessName == process.ProcessName && p.Id != process.Id && p.MainModule.FileName == process.MainModule.FileName
                                         select p).ToList();
            if (query.Count() >= 1)// 进程存在
            {
                MessageBoxResult result = MessageBox.Show(processName + "已经运行， 是否关闭正在运行的，然后重启新的？", "警告", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                if (result == MessageBoxResult.Yes)
                {
                    // The copies are listed once, so one that exits when killed does not shift the
                    // rest.
                    for (int i = 0; i < query.Count(); i++)
                    {
                        Process p = query.ElementAt(i);
                        p.Kill();
                    }
                }
                else
                {
                    // Choosing No, which is also the default button, ends this new process with
                    // exit code 0 and leaves the running copy alone.
                    Environment.Exit(0);
                }
            }
        }   
    }
}
