/*
 * Installs, reinstalls, updates, sets auto-start for and removes a set of packaged programs listed
 * in install.xml, on a background thread that reports through Progress and DebugEvent. The
 * constructor loads the package list. Init must run before any operation: it marks which packages
 * have a source folder, builds mSoftwaresHasInstalled from the per-user registry (or, failing
 * that, from a scan of the default install folder), and builds mSoftwaresToInstall from packages
 * not yet installed. Each public operation starts a new thread that walks one of the two lists and
 * acts only on items whose Selected flag is true. Per-program state lives under HKCU
 * Software\SolteTra\<KeyName>, auto-start lives in the HKCU Run key, and copy failures come back
 * through the shared static CopyFile_e.
 */
using System;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

using Microsoft.Win32;

namespace LANROTEC.Install
{
    /// <summary>
    /// Progress is the only property raised through PropertyChanged here. The operations set it
    /// from their worker thread, so listeners get the event on that thread, not on the caller's.
    /// </summary>
    public class SoftwareInstall : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// All-users startup folder at its usual ProgramData location. It is checked and cleaned
        /// only for items marked Old, whose auto-start may be a shortcut here rather than a Run
        /// registry value.
        /// </summary>
        const string StartUpDir = @"C:\ProgramData\Microsoft\Windows\Start Menu\Programs\StartUp";
        /// <summary>
        /// The current user's startup folder, resolved once for the class. It is searched after
        /// StartUpDir when detecting shortcut-based auto-start.
        /// </summary>
        static readonly string UserStartUpDir = Environment.GetFolderPath(Environment.SpecialFolder.Startup);

        /// <summary>
        /// Package catalogue from install.xml; both working lists are built from its Items.
        /// </summary>
        public SoftwareCollection mSoftwares;
        /// <summary>
        /// Packages that have a source folder but no installed entry with the same key name; filled
        /// by UpdateNew and walked by install_poll.
        /// </summary>
        public System.Collections.Generic.List<SoftwareItem> mSoftwaresToInstall;
        /// <summary>
        /// Detected installations, filled by CheckInstalled or CheckInstalled_justInDisk; walked by
        /// the remove, redo, autorun and update operations.
        /// </summary>
        public System.Collections.Generic.List<SoftwareItem> mSoftwaresHasInstalled;

        /// <summary>
        /// Worker of the most recently started operation; each start replaces it, so Abort reaches
        /// only the latest one.
        /// </summary>
        protected Thread t;

        public SoftwareInstall()
        {
            mSoftwares = SoftwareCollection.Load("install.xml");
            mSoftwaresToInstall = new System.Collections.Generic.List<SoftwareItem>();
            mSoftwaresHasInstalled = new System.Collections.Generic.List<SoftwareItem>();
        }

        /// <summary>
        /// Rebuilds both lists from scratch, so it must run after construction and again whenever
        /// disk or registry state may have changed.
        /// </summary>
        public void Init()
        {
            // Runs first because both detection methods copy HasInstallPackage from the catalogue
            // items into their results.
            UpdateHasNew();

            CheckInstalled();

            // The disk scan is only a fallback: if even one registry entry was valid, installs
            // that exist only on disk stay unlisted.
            if (mSoftwaresHasInstalled.Count == 0)
            {
                CheckInstalled_justInDisk();
            }
          
            // Runs last, because it leaves out anything already in mSoftwaresHasInstalled.
            UpdateNew();
        }

        /// <summary>
        /// Builds the installed list from HKCU Software\SolteTra, one subkey per catalogue item
        /// named by GetExeKeyName(). An item counts only when its InstallPath value exists and that
        /// directory is still on disk. Returns with an empty list when the SolteTra key is absent.
        /// </summary>
        void CheckInstalled()
        {
            mSoftwaresHasInstalled.Clear();

            RegistryKey root = Registry.CurrentUser.OpenSubKey("Software\\SolteTra");
            if (root == null)
                return;

            foreach (var i in mSoftwares.Items)
            {
                // Only subkeys that match a catalogue item are opened, so registry entries for
                // other programs are ignored.
                RegistryKey key = root.OpenSubKey(i.GetExeKeyName());
                if (key == null)
                {
                    continue;
                }
                SoftwareItem item = new SoftwareItem();

                item.Old = false;

                item.Exe = i.Exe;
                item.Path = i.Path;
                item.Name = i.Name;
                item.HasInstallPackage = i.HasInstallPackage;
                item.Others = i.Others;

                item.KeyName = i.GetExeKeyName();
                // Values are read with 'as string', so a missing or non-string value becomes null
                // instead of throwing.
                item.ExePath = key.GetValue("ExePath") as string;
                item.InstallPath = key.GetValue("InstallPath") as string;
                item.Version = key.GetValue("Version") as string;
                key.Close();

                if (item.InstallPath != null)
                {
                    if (System.IO.Directory.Exists(item.InstallPath))
                    {
                        mSoftwaresHasInstalled.Add(item);

                        // For registry-tracked items, auto-run is judged only by the HKCU Run
                        // value, not by startup-folder shortcuts.
                        item.IsAutoRun = CheckAutoRun(item);
                    }
                }
            }

            root.Close();
        }

        /// <summary>
        /// Fallback detection for installs with no registry entry. A catalogue item counts as
        /// installed when DefaultInstallPath holds a folder named like the last segment of its
        /// package Path and that folder holds its Exe. Example: Path D:\pkg\ToolA with
        /// DefaultInstallPath C:\Apps checks C:\Apps\ToolA and C:\Apps\ToolA\&lt;Exe&gt;.
        /// </summary>
        void CheckInstalled_justInDisk()
        {
            if (!System.IO.Directory.Exists(mSoftwares.DefaultInstallPath)) 
                return;

            foreach (var i in mSoftwares.Items)
            {
                string str = System.IO.Path.GetFileName(i.Path);

                str = mSoftwares.DefaultInstallPath + "\\" + str;

                if (System.IO.Directory.Exists(str))
                {
                    SoftwareItem item = new SoftwareItem();

                    item.Exe = i.Exe;
                    item.Path = i.Path;
                    item.Name = i.Name;
                    item.HasInstallPackage = i.HasInstallPackage;
                    item.Others = i.Others;


                    //hardcode install path

                    string exe_path = System.IO.Path.Combine(str, i.Exe);
                    // A folder without its exe is not an install, so the package is offered again.
                    if (!File.Exists(exe_path))
                        continue;
                    // Version comes from the exe's file version resource rather than the registry;
                    // it is null when the file carries no version information.
                    string exe_version = FileVersionInfo.GetVersionInfo(exe_path).FileVersion;

                    item.KeyName = i.GetExeKeyName();
                    item.ExePath = exe_path;
                    item.InstallPath = str;
                    item.Version = exe_version;

                    // Old marks disk-only detections, so the later operations also delete
                    // startup-folder shortcuts for these items.
                    item.Old = true;

                    //not sure it is an auto run tool
                    //前提：使用快捷方式启动自启动

                    //check StartUpDir
                    string shortcut = ShortcutCreator.GetShortcut(StartUpDir, item.ExePath);
                    // A non-null result from either startup folder counts as auto-run; the
                    // all-users folder is tried first.
                    if (shortcut != null)
                    {
                        item.IsAutoRun = true;
                    }
                    else
                    {
                        //check UserStartUpDir
                        shortcut = ShortcutCreator.GetShortcut(UserStartUpDir, item.ExePath);
                        if (shortcut != null)
                        {
                            item.IsAutoRun = true;
                        }
                        else
                        {
                            item.IsAutoRun = false;
                        }
                    }

                    // Added only after the exe check passes, so every item added here has ExePath,
                    // InstallPath and KeyName filled.
                    mSoftwaresHasInstalled.Add(item);
                }
            }
        }

        /// <summary>
        /// Marks each catalogue item installable when its package Path is an existing directory; a
        /// null or empty Path gives false.
        /// </summary>
        void UpdateHasNew()
        {
            foreach (var i in mSoftwares.Items)
            {
                if (!System.IO.Directory.Exists(i.Path))
                {
                    i.HasInstallPackage = false;
                }
                else
                {
                    i.HasInstallPackage = true;
                }
            }
        }
        /// <summary>
        /// Fills mSoftwaresToInstall with Clone() results of installable catalogue items that have
        /// no installed counterpart.
        /// </summary>
        void UpdateNew()
        {
            mSoftwaresToInstall.Clear();
            foreach (var i in mSoftwares.Items)
            {
                if (i.HasInstallPackage)
                {
                    // Matching is by key name only, so an installed item blocks its package
                    // whatever version is on disk.
                    if (!mSoftwaresHasInstalled.Any(item => item.KeyName == i.GetExeKeyName()))
                    {
                        SoftwareItem item = i.Clone();
                        mSoftwaresToInstall.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns at once; the work and all reporting happen on the new thread.
        /// </summary>
        public void Install()
        {
            t = new Thread(install_poll);
            t.Start();
        }
        /// <summary>
        /// Does nothing when no operation has started or when the latest one has already finished.
        /// </summary>
        public void Abort()
        {
            if (t != null && t.IsAlive)
            {
                t.Abort();
            }
        }
        public void Remove()
        {
            t = new Thread(remove_poll);
            t.Start();
        }

        /// <summary>
        /// Reinstalls selected installed items by copying the whole package over their existing
        /// InstallPath.
        /// </summary>
        public void ReDo()
        {
            t = new Thread(redo_poll);
            t.Start();
        }
        /// <summary>
        /// Reapplies registry info, shortcuts and the auto-run choice to selected installed items
        /// without copying any files.
        /// </summary>
        public void AutoRun()
        {
            t = new Thread(autorun_poll);
            t.Start();
        }
        /// <summary>
        /// Refreshes selected installed items by copying only top-level .dll and .exe files plus
        /// their Others entries.
        /// </summary>
        public void Update()
        {
            t = new Thread(update_poll);
            t.Start();
        }

        /// <summary>
        /// Uninstalls each selected installed item: deletes its folder, registry subkey, desktop
        /// shortcut and Run value, and also the startup-folder shortcuts for Old items. Each item's
        /// share of progress is split 0.7, 0.1 and 0.1, then snapped to n/sum. With sum = 2, the
        /// first item moves Progress to 0.35, 0.40, 0.45, then 0.5.
        /// </summary>
        void remove_poll()
        {
            Progress = 0;

            // A one-second pause comes first; the list and Selected flags are read after it.
            Thread.Sleep(1000);

            // Counted once up front. When sum is 0 the loop skips every item, so the divisions
            // below are never reached.
            int sum = mSoftwaresHasInstalled.Count(i => i.Selected == true);
            int n = 0;
            foreach (var item in mSoftwaresHasInstalled)
            {
                if (item.Selected == false)
                    continue;

                NotifyDebugEvent(string.Format("删除 {0} 硬盘数据", item.Name));
                // DEL dir
                try
                {
                    System.IO.Directory.Delete(item.InstallPath, true);
                }
                catch (Exception e)
                {
                    NotifyDebugEvent(e.ToString());
                    NotifyDebugEvent(string.Format("文件删除失败， 请先关闭正在执行的程序，再重试。"));
                    // Ends the whole run at the first folder that cannot be deleted, leaving that
                    // item's registry entry and shortcuts, and every later item, untouched.
                    return;
                }
                Progress = Progress + (double)1 / sum * 0.7;

                NotifyDebugEvent(string.Format("删除 {0} 注册表信息", item.Name));
                // DEL registry
                RemoveInfo(item);
                Progress = Progress + (double)1 / sum * 0.1;

                //DEL Shortcut in desktop
                NotifyDebugEvent(string.Format("删除 {0} 桌面快捷方式", item.Name));
                // File.Delete does not throw when the file is absent, so a missing desktop link is
                // not an error.
                System.IO.File.Delete(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), item.Name + ".lnk"));
                Progress = Progress + (double)1 / sum * 0.1;

                //DEL auto-run
                NotifyDebugEvent(string.Format("删除 {0} 开机启动", item.Name));
                // A missing Run value is no error here, because RemoveAutoRun passes false for
                // throwOnMissingValue.
                RemoveAutoRun(item);

                //for old
                if (item.Old)
                {
                    //startupdir
                    {
                        NotifyDebugEvent("删除 " + StartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(StartUpDir, item.ExePath);
                    }

                    //userstartupdir
                    {
                        NotifyDebugEvent("删除 " + UserStartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(UserStartUpDir, item.ExePath);
                    }
                }

                n++;

                // Snaps to the exact fraction done, covering the 0.1 share per item that no step
                // above added.
                Progress = (double)1 * n / sum;
            }
        }

        /// <summary>
        /// Carries progress text and exception dumps; raised on the worker thread.
        /// </summary>
        public event Action<string> DebugEvent;
        void NotifyDebugEvent(string msg)
        {
            if (DebugEvent != null)
            {
                DebugEvent(msg);
            }
        }
        /// <summary>
        /// Installs each selected pending item into DefaultInstallPath\&lt;last segment of
        /// Path&gt;. It then records the item in the registry, creates a desktop shortcut and a
        /// shortcut inside the install folder, and registers auto-run if IsAutoRun is set. Progress
        /// shares are 0.7 for the copy, 0.1 for the registry and 0.1 for the shortcuts, then
        /// snapped to n/sum.
        /// </summary>
        void install_poll()
        {
            Progress = 0;

            Thread.Sleep(1000);

            int sum = mSoftwaresToInstall.Count(i => i.Selected == true);
            int n = 0;
            foreach (var item in mSoftwaresToInstall)
            {
                if (item.Selected == false)
                    continue;

                NotifyDebugEvent(string.Format("安装 {0}", item.Name));

                string str = Path.GetFileName(item.Path);
                str = mSoftwares.DefaultInstallPath + "\\" + str;

                NotifyDebugEvent(string.Format("复制 {0} 到 {1}", item.Path, str));

                // COPY dir
                if (!CopyDir(item.Path, str))
                {
                    // CopyFile_e holds the exception from the first copy that failed. The run
                    // stops here and keeps the files already copied.
                    NotifyDebugEvent(CopyFile_e.ToString());
                    NotifyDebugEvent(string.Format("文件写入失败， 请先关闭正在执行的程序，再重试。"));
                    return;
                }
                Progress = Progress + (double)1 / sum * 0.7;

                NotifyDebugEvent(string.Format("{0} 信息写入注册表", item.Name));

                // WRITE registry
                string exe_path = Path.Combine(str, item.Exe);
                // Reads the version from the exe just copied, so the copy must finish before this
                // line.
                string exe_version = FileVersionInfo.GetVersionInfo(exe_path).FileVersion;

                // These fields are set only now, because a pending item has no install location
                // until it has been copied.
                item.KeyName = item.GetExeKeyName();
                item.ExePath = exe_path;
                item.InstallPath = str;
                item.Version = exe_version;

                WriteInfo(item);
                Progress = Progress + (double)1 / sum * 0.1;
            

                //ADD Shortcut to desktop
                NotifyDebugEvent(string.Format("{0} 创建桌面快捷方式", item.Name));
                ShortcutCreator.CreateShortcutOnDesktop(item.Name, item.ExePath, null,null);
                ShortcutCreator.CreateShortcut(item.InstallPath, item.Name, item.ExePath, null,null);

                Progress = Progress + (double)1 / sum * 0.1;


                //ADD auto-run by check box
                if (item.IsAutoRun)
                {
                    NotifyDebugEvent(string.Format("{0} 设置开机启动", item.Name));
                    // The Run value names InstallPath\<Name>.lnk, the same folder and name passed
                    // to CreateShortcut above, not the exe itself.
                    SetAutoRun(item.KeyName, System.IO.Path.Combine(item.InstallPath, item.Name + ".lnk"));
                }

      
                n++;
                Progress = (double)1 * n / sum;
            }
        }

        /// <summary>
        /// Reapplies configuration without copying: refreshes Version and the registry info,
        /// recreates both shortcuts, then sets or clears the Run value according to IsAutoRun. Each
        /// step adds 0.25, so with sum = 1 Progress goes 0.25, 0.5, 0.75 and then 1.
        /// </summary>
        void autorun_poll()
        {
            Progress = 0;

            Thread.Sleep(1000);

            int sum = mSoftwaresHasInstalled.Count(i => i.Selected == true);
            int n = 0;
            foreach (var item in mSoftwaresHasInstalled)
            {
                if (item.Selected == false)
                    continue;

        

                // Uses the detected InstallPath, ExePath and KeyName kept from detection; only
                // Version is worked out again.
                string str = item.InstallPath;


                NotifyDebugEvent(string.Format("{0} 信息写入注册表", item.Name));

                // WRITE registry
                string exe_path = System.IO.Path.Combine(str, item.Exe);
                string exe_version = FileVersionInfo.GetVersionInfo(exe_path).FileVersion;
                item.Version = exe_version;

                WriteInfo(item);
                Progress = Progress + (double)1 / sum *0.25;


                //ADD Shortcut to desktop
                NotifyDebugEvent(string.Format("{0} 创建桌面快捷方式", item.Name));
                ShortcutCreator.CreateShortcutOnDesktop(item.Name, item.ExePath, null, null);
                ShortcutCreator.CreateShortcut(item.InstallPath, item.Name, item.ExePath, null, null);

                Progress = Progress + (double)1 / sum * 0.25;


                //ADD auto-run by check box
                if (item.IsAutoRun)
                {
                    NotifyDebugEvent(string.Format("{0} 设置开机启动", item.Name));
                    SetAutoRun(item.KeyName, System.IO.Path.Combine(item.InstallPath, item.Name + ".lnk"));
                }
                else
                {
                    NotifyDebugEvent(string.Format("{0} 关闭开机启动", item.Name));
                    // Clearing the Run value is how an unchecked IsAutoRun turns auto-run off for
                    // an installed item.
                    RemoveAutoRun(item);
                }

                Progress = Progress + (double)1 / sum * 0.25;

                //for old
                if (item.Old)
                {
                    //startupdir
                    {
                        // For Old items the startup-folder shortcuts are deleted after the Run
                        // value is set or cleared, so the Run value is the only auto-start left.
                        NotifyDebugEvent("删除 " + StartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(StartUpDir, item.ExePath);
                    }

                    //userstartupdir
                    {
                        NotifyDebugEvent("删除 " + UserStartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(UserStartUpDir, item.ExePath);
                    }
                }

                n++;

                Progress = (double)1 * n / sum;
            }
        }

        /// <summary>
        /// Reinstalls in place: copies the whole package over the existing InstallPath, then
        /// refreshes registry info, shortcuts and the Run value as autorun_poll does. Progress
        /// shares follow install_poll: 0.7, 0.1 and 0.1, then n/sum.
        /// </summary>
        void redo_poll()
        {
            Progress = 0;

            Thread.Sleep(1000);

            int sum = mSoftwaresHasInstalled.Count(i => i.Selected == true);
            int n = 0;
            foreach (var item in mSoftwaresHasInstalled)
            {
                if (item.Selected == false)
                    continue;

                NotifyDebugEvent(string.Format("安装 {0}", item.Name));

                // Copies into the detected location rather than one rebuilt from
                // DefaultInstallPath, so registry-tracked installs elsewhere stay where they are.
                string str = item.InstallPath;

                NotifyDebugEvent(string.Format("复制 {0} 到 {1}", item.Path, str));

                // COPY dir
                if (!CopyDir(item.Path, str))
                {
                    NotifyDebugEvent(CopyFile_e.ToString());
                    NotifyDebugEvent(string.Format("文件写入失败， 请先关闭正在执行的程序，再重试。"));
                    return;
                }
                Progress = Progress + (double)1 / sum * 0.7;

                NotifyDebugEvent(string.Format("{0} 信息写入注册表", item.Name));

                // WRITE registry
                string exe_path = Path.Combine(str, item.Exe);
                string exe_version = FileVersionInfo.GetVersionInfo(exe_path).FileVersion;
                item.Version = exe_version;
                
                WriteInfo(item);
                Progress = Progress + (double)1 / sum * 0.1;


                //ADD Shortcut to desktop
                NotifyDebugEvent(string.Format("{0} 创建桌面快捷方式", item.Name));
                ShortcutCreator.CreateShortcutOnDesktop(item.Name, item.ExePath, null, null);
                ShortcutCreator.CreateShortcut(item.InstallPath, item.Name, item.ExePath, null, null);

                Progress = Progress + (double)1 / sum * 0.1;


                //ADD auto-run by check box
                if (item.IsAutoRun)
                {
                    NotifyDebugEvent(string.Format("{0} 设置开机启动", item.Name));
                    SetAutoRun(item.KeyName, System.IO.Path.Combine(item.InstallPath, item.Name + ".lnk"));
                }
                else
                {
                    NotifyDebugEvent(string.Format("{0} 关闭开机启动", item.Name));
                    RemoveAutoRun(item);
                }

                //for old
                if (item.Old)
                {
                    //startupdir
                    { 
                        NotifyDebugEvent("删除 " + StartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(StartUpDir, item.ExePath);
                    }

                    //userstartupdir
                    {
                        NotifyDebugEvent("删除 " + UserStartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(UserStartUpDir, item.ExePath);
                    }
                }


                n++;

                Progress = (double)1 * n / sum;

                }
        }

        /// <summary>
        /// Partial update: copies only top-level .dll and .exe files from the package, then each
        /// Others entry as a file or folder, then reapplies registry info, shortcuts and auto-run.
        /// Unlike the other runs, it requires both the package and install folders to exist first.
        /// </summary>
        void update_poll()
        {
            Progress = 0;

            Thread.Sleep(1000);

            int sum = mSoftwaresHasInstalled.Count(i => i.Selected == true);
            int n = 0;
            foreach (var item in mSoftwaresHasInstalled)
            {
                if (item.Selected == false)
                    continue;

                NotifyDebugEvent(string.Format("安装 {0}", item.Name));

                string str = item.InstallPath;

                NotifyDebugEvent(string.Format("复制 {0}\\*.dll 与 *.exe 到 {1}", item.Path, str));

                if (!Directory.Exists(item.Path))
                {
                    NotifyDebugEvent(string.Format("出错！！！！！！ {0} 不存在", item.Name));
                    // break ends the loop, so this item and every later selected item are left
                    // unprocessed and Progress is not advanced.
                    break;
                }

                if (!Directory.Exists(str))
                {
                    NotifyDebugEvent(string.Format("出错！！！！！！  {0} 不存在", str));
                    break;
                }

                // COPY dir
                if (!CopyDir_just_dll_exe(item.Path, str))
                {
                    NotifyDebugEvent(CopyFile_e.ToString());
                    NotifyDebugEvent(string.Format("文件写入失败， 请先关闭正在执行的程序，再重试。"));
                    return;
                }

                //copy others
                foreach (var other in item.Others)
                {
                    // Others entries are relative names resolved under both folders. For example,
                    // other = cfg.ini copies <Path>\cfg.ini to <InstallPath>\cfg.ini.
                    NotifyDebugEvent(string.Format("复制 {0}\\{2} 到 {1}", item.Path, str, other));

                    if (!CopyDirOrFile(System.IO.Path.Combine(item.Path, other), System.IO.Path.Combine(str, other)))
                    {
                        NotifyDebugEvent(CopyFile_e.ToString());
                        NotifyDebugEvent(string.Format("文件写入失败， 请先关闭正在执行的程序，再重试。"));
                        return;
                    }
                }

                

                // The 0.7 copy share is added once, only after both the binaries and all Others
                // entries have been copied.
                Progress = Progress + (double)1 / sum * 0.7;

                NotifyDebugEvent(string.Format("{0} 信息写入注册表", item.Name));

                // WRITE registry
                string exe_path = Path.Combine(str, item.Exe);
                string exe_version = FileVersionInfo.GetVersionInfo(exe_path).FileVersion;
                item.Version = exe_version;


                WriteInfo(item);
                Progress = Progress + (double)1 / sum * 0.1;


                //ADD Shortcut to desktop
                NotifyDebugEvent(string.Format("{0} 创建桌面快捷方式", item.Name));
                ShortcutCreator.CreateShortcutOnDesktop(item.Name, item.ExePath, null, null);
                ShortcutCreator.CreateShortcut(item.InstallPath, item.Name, item.ExePath, null, null);
               
                Progress = Progress + (double)1 / sum * 0.1;


                //ADD auto-run by check box
                if (item.IsAutoRun)
                {
                    NotifyDebugEvent(string.Format("{0} 设置开机启动", item.Name));
                    SetAutoRun(item.KeyName, System.IO.Path.Combine(item.InstallPath, item.Name + ".lnk"));
                }
                else
                {
                    NotifyDebugEvent(string.Format("{0} 关闭开机启动", item.Name));
                    RemoveAutoRun(item);
                }

                //for old
                if (item.Old)
                {
                    //startupdir
                    {
                        NotifyDebugEvent("删除 " + StartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(StartUpDir,item.ExePath);
                    }

                    //userstartupdir
                    {
                        NotifyDebugEvent("删除 " + UserStartUpDir + "\\" + item.Name + ".lnk");
                        ShortcutCreator.DelShortcut(UserStartUpDir, item.ExePath);
                    }
                }


                n++;

                Progress = (double)1 * n / sum;
            }
        }

        /// <summary>
        /// Copies a single file with overwrite when src is a file. Otherwise it hands src to
        /// CopyDir, which reports success when that folder does not exist either.
        /// </summary>
        private static bool CopyDirOrFile(string src, string dest) 
        {
            if (File.Exists(src))
            {
                try
                {
                    File.Copy(src, dest, true);
                }
                catch (Exception e)
                {
                    CopyFile_e = e;
                    return false;
                }
                return true;
            }
            else
            {
                return CopyDir(src, dest);
            }
        }

        /// <summary>
        /// Last copy exception from the static copy helpers; shared by all instances and read by
        /// the workers right after a false return.
        /// </summary>
        static Exception CopyFile_e; 

        /// <summary>
        /// Recursively mirrors fromDir into toDir, creating folders as needed and overwriting
        /// files. Files already in toDir that are not in fromDir are kept. It stops at the first
        /// file that fails and returns false, leaving earlier copies in place.
        /// </summary>
        private static bool CopyDir(string fromDir, string toDir)
        { 
            // A missing source counts as success with nothing copied.
            if (!Directory.Exists(fromDir)) 
                return true;

            if (!Directory.Exists(toDir))
            {
                Directory.CreateDirectory(toDir);
            }

            string[] files = Directory.GetFiles(fromDir);
            foreach (string fromFileName in files)
            {
                string fileName = Path.GetFileName(fromFileName);
                string toFileName = Path.Combine(toDir, fileName);

                try
                {
                    File.Copy(fromFileName, toFileName, true);
                }
                catch (Exception e) 
                {
                    CopyFile_e = e;
                    return false;
                }
            }

            string[] fromDirs = Directory.GetDirectories(fromDir);
            foreach (string fromDirName in fromDirs)
            {
                string dirName = Path.GetFileName(fromDirName);
                string toDirName = Path.Combine(toDir, dirName);
                if (!CopyDir(fromDirName, toDirName))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Copies only the .dll and .exe files lying directly in fromDir, with overwrite;
        /// subfolders are not visited. Returns true without copying when either folder is missing.
        /// </summary>
        private static bool CopyDir_just_dll_exe(string fromDir, string toDir)
        {
            if (!Directory.Exists(fromDir))
                return true;
            if (!Directory.Exists(toDir))
                return true;

          {
                string[] files = Directory.GetFiles(fromDir);
                foreach (string fromFileName in files)
                {
                    // EndsWith here compares case-sensitively, so only lower-case extensions
                    // match.
                    if (fromFileName.EndsWith(".dll") ||
                        fromFileName.EndsWith(".exe"))
                    {
                        string fileName = Path.GetFileName(fromFileName);
                        string toFileName = Path.Combine(toDir, fileName);

                     
                        try
                        {
                            File.Copy(fromFileName, toFileName, true);
                        }
                        catch (Exception e)
                        {
                            CopyFile_e = e;
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Opens HKCU Software\SolteTra\&lt;KeyName&gt;, or creates it, and writes Name, ExePath,
        /// InstallPath and Version; CheckInstalled reads the last three back. It always returns
        /// true, and registry errors come out as exceptions.
        /// </summary>
        bool WriteInfo(SoftwareItem item)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\SolteTra\\" + item.KeyName, true);
            if (key == null)
                key = Registry.CurrentUser.CreateSubKey("Software\\SolteTra\\" + item.KeyName, RegistryKeyPermissionCheck.ReadWriteSubTree);
            key.SetValue("Name", item.Name);
            key.SetValue("ExePath", item.ExePath);
            key.SetValue("InstallPath", item.InstallPath);
            key.SetValue("Version", item.Version);
            key.Close();
            return true;
        }

        /// <summary>
        /// Deletes the program's subkey; passing false makes an absent subkey a no-op.
        /// </summary>
        void RemoveInfo(SoftwareItem item)
        {
            Registry.CurrentUser.DeleteSubKey("Software\\SolteTra\\" + item.KeyName, false);
        }

        void SetAutoRun(SoftwareItem item)
        {
            // LocalMachine  HKEY_LOCAL_MACHINE   CurrentUser   HKEY_CURRENT_USER 

            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            key.SetValue(item.KeyName, item.ExePath);
            key.Close();
        }

        /// <summary>
        /// Writes a value named keyname into the per-user Run key, overwriting any value already
        /// there.
        /// </summary>
        void SetAutoRun(string keyname, string path)
        {
            // LocalMachine  HKEY_LOCAL_MACHINE   CurrentUser   HKEY_CURRENT_USER 

            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            key.SetValue(keyname, path);
            key.Close();
        }

        /// <summary>
        /// Auto-run is on when the Run key holds a non-empty string under the item's KeyName; a
        /// missing or non-string value counts as off.
        /// </summary>
        bool CheckAutoRun(SoftwareItem item)
        {
            // LocalMachine  HKEY_LOCAL_MACHINE   CurrentUser   HKEY_CURRENT_USER 

            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run");
            object value = key.GetValue(item.KeyName);
            key.Close();
            if (string.IsNullOrEmpty(value as string))
                return false;
            return true;
        }

        /// <summary>
        /// Removes the item's Run value; passing false makes a missing value a no-op.
        /// </summary>
        void RemoveAutoRun(SoftwareItem item)
        {
            // LocalMachine  HKEY_LOCAL_MACHINE   CurrentUser   HKEY_CURRENT_USER 

            RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            key.DeleteValue(item.KeyName, false);
            key.Close();
        }


        #region MVVM

        /// <summary>
        /// Fraction from 0 to 1 of the current operation's work.
        /// </summary>
        private double progress = 0;

        public double Progress
        {
            get { return progress; }
            set
            {
                // Raises PropertyChanged only on a real change, so setting the same value again
                // stays silent.
                if (progress != value)
                {
                    progress = value;
                    Notify("Progress");
                }
            }
        }

        private ObservableCollection<string> debuglist = new ObservableCollection<string>();

        public ObservableCollection<string> DebugList
        {
            get { return debuglist; }
        }

        /// <summary>
        /// Raises PropertyChanged on the calling thread.
        /// </summary>
        protected void Notify(string propertyname)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyname));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
