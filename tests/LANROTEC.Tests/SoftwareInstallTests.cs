/*
 * Drives SoftwareInstall the way the pages do and checks its effects on the disk, the registry and
 * the desktop. xUnit makes a new instance for each test, so each one gets a fresh random folder as
 * its working directory. Dispose puts the old directory back and deletes the three programs'
 * records, Run values and desktop links, then the folder. Helpers lay out packages, install
 * folders and install.xml. A test starts an action on the engine, and Wait polls Progress until it
 * reaches 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using LANROTEC.Install;
using Microsoft.Win32;
using Xunit;

namespace LANROTEC.Tests
{
    /// <summary>
    /// Runs the installer engine as the pages do, in a temporary working folder that holds
    /// install.xml, the packages (pkg\name) and the install folder (apps).
    /// </summary>
    public class SoftwareInstallTests : IDisposable
    {
        /// <summary>
        /// Read under CurrentUser as the list of programs that start with Windows.
        /// </summary>
        const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        /// <summary>
        /// Each test uses some of these, and Dispose cleans up after all three whatever a test
        /// created.
        /// </summary>
        static readonly string[] Names = { "LANROTECTestA", "LANROTECTestB", "LANROTECTestC" };
        // Two assemblies with different version resources serve as the programs' exes.
        static readonly string ExeOld = typeof(FactAttribute).Assembly.Location;
        /// <summary>
        /// Tests compare against the FileVersion read from these files, so no version number is
        /// written down here.
        /// </summary>
        static readonly string ExeNew = typeof(SoftwareInstall).Assembly.Location;

        /// <summary>
        /// Field initialisers run before the constructor body, so this holds the directory from
        /// before the change.
        /// </summary>
        readonly string oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// A random name under the temp folder, so no test sees another's files.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        readonly string apps;
        /// <summary>
        /// The real desktop folder, where links are created and must be deleted again in Dispose.
        /// </summary>
        readonly string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);

        public SoftwareInstallTests()
        {
            apps = Path.Combine(root, "apps");
            Directory.CreateDirectory(root);
            // install.xml is written by a relative name, so it lands in root.
            Environment.CurrentDirectory = root;
            // Makes sure the Run key exists, because OpenSubKey returns null for a missing key and
            // RunValue and Dispose open it.
            Registry.CurrentUser.CreateSubKey(RunKey).Close();
        }

        public void Dispose()
        {
            // Restored before root is deleted, since the current directory cannot be deleted on
            // Windows.
            Environment.CurrentDirectory = oldDir;
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey, true))
            {
                foreach (string name in Names)
                {
                    // Each delete ignores a missing key, value or file, so cleanup works whatever
                    // the test left behind.
                    Registry.CurrentUser.DeleteSubKeyTree("Software\\SolteTra\\" + name, false);
                    run.DeleteValue(name, false);
                    File.Delete(Path.Combine(desktop, name + ".lnk"));
                }
            }
            // The SolteTra parent key is removed only when it is empty, so records of other
            // programs on the machine stay.
            using (RegistryKey solteTra = Registry.CurrentUser.OpenSubKey("Software\\SolteTra"))
            {
                if (solteTra != null && solteTra.SubKeyCount == 0)
                    Registry.CurrentUser.DeleteSubKey("Software\\SolteTra");
            }
            Directory.Delete(root, true);
        }

        void WriteXml()
        {
            // Each item sets IsAutoRun true, Path root\pkg\name, Exe name.exe and the Others entry
            // "data". For LANROTECTestA that is the package folder root/pkg/LANROTECTestA with
            // LANROTECTestA.exe.
            string items = string.Concat(Names.Select(n => string.Format(
                "<SoftwareItem><IsAutoRun>true</IsAutoRun><Name>{0}</Name><Path>{1}</Path><Exe>{0}.exe</Exe><Others><string>data</string></Others></SoftwareItem>",
                n, Path.Combine(root, "pkg", n))));
            // DefaultInstallPath is apps, so installed programs go to apps\name.
            File.WriteAllText("install.xml", "<SoftwareCollection><DefaultInstallPath>" + apps
                + "</DefaultInstallPath><Items>" + items + "</Items></SoftwareCollection>");
        }

        /// <summary>A package folder with the exe, a dll, a config file, a subfolder and the Others entry "data".</summary>
        string Package(string name, string exe)
        {
            string dir = Path.Combine(root, "pkg", name);
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            File.Copy(exe, Path.Combine(dir, name + ".exe"));
            // Every file holds "new". lib.dll is a top-level dll, app.config is neither dll nor
            // exe, sub/x.txt sits in a subfolder and data/d.txt is under the Others entry, so each
            // test can see which kinds were copied.
            File.WriteAllText(Path.Combine(dir, "lib.dll"), "new");
            File.WriteAllText(Path.Combine(dir, "app.config"), "new");
            File.WriteAllText(Path.Combine(dir, "sub", "x.txt"), "new");
            File.WriteAllText(Path.Combine(dir, "data", "d.txt"), "new");
            return dir;
        }

        /// <summary>An install folder with the exe and the record Install writes, when record is true.</summary>
        string Installed(string name, bool record, string version = "0.1")
        {
            string dir = Path.Combine(apps, name);
            Directory.CreateDirectory(dir);
            // The old exe and an app.config holding "old" make every overwrite visible.
            File.Copy(ExeOld, Path.Combine(dir, name + ".exe"));
            File.WriteAllText(Path.Combine(dir, "app.config"), "old");
            if (record)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\SolteTra\\" + name))
                {
                    key.SetValue("Name", name);
                    key.SetValue("ExePath", Path.Combine(dir, name + ".exe"));
                    key.SetValue("InstallPath", dir);
                    // The version given here differs from the exe's own, so a test can tell
                    // whether a value came from the record or from the file.
                    key.SetValue("Version", version);
                }
            }
            return dir;
        }

        static SoftwareInstall Start()
        {
            SoftwareInstall install = new SoftwareInstall();
            install.Init();
            return install;
        }

        static void Wait(SoftwareInstall install)
        {
            // Polls for at most 300 × 100 ms = 30 s. The exact 1.0 check then fails with the last
            // Progress value if the action never finished.
            for (int i = 0; i < 300 && install.Progress < 1; i++)
                Thread.Sleep(100);
            Assert.Equal(1.0, install.Progress);
        }

        static object RunValue(string name)
        {
            // Gives null when the program has no Run value.
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
                return run.GetValue(name);
        }

        static object Record(string name, string value)
        {
            // Gives null when either the record key or the value is missing.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\SolteTra\\" + name))
                return key == null ? null : key.GetValue(value);
        }

        [Fact]
        public void Init_lists_recorded_installs_and_packages_to_install()
        {
            // A has a package and a record with version 0.5, B has only a package and C has
            // neither.
            Package(Names[0], ExeNew);
            Package(Names[1], ExeNew);
            Installed(Names[0], true, "0.5");
            WriteXml();

            SoftwareInstall install = Start();

            SoftwareItem installed = Assert.Single(install.mSoftwaresHasInstalled);
            Assert.Equal(Names[0], installed.Name);
            // The version comes from the record, not from A's exe. IsAutoRun is false although
            // install.xml says true, because A has no Run value.
            Assert.Equal("0.5", installed.Version);
            Assert.False(installed.Old);
            Assert.False(installed.IsAutoRun);
            // The third program has no package, so only the second is offered.
            Assert.Equal(new[] { Names[1] }, install.mSoftwaresToInstall.Select(i => i.Name));
            Assert.True(install.mSoftwaresToInstall[0].HasInstallPackage);
        }

        [Fact]
        public void Install_copies_records_links_and_autoruns_the_ticked_program()
        {
            Package(Names[0], ExeNew);
            Package(Names[1], ExeNew);
            WriteXml();
            SoftwareInstall install = Start();
            Assert.Empty(install.mSoftwaresHasInstalled);
            // Only A is ticked; the later asserts show B is not installed.
            install.mSoftwaresToInstall.First(i => i.Name == Names[0]).Selected = true;

            install.Install();
            Wait(install);

            // Joined with a backslash, as the engine writes its paths, so the stored strings
            // compare equal.
            string dir = apps + "\\" + Names[0];
            string exe = Path.Combine(dir, Names[0] + ".exe");
            Assert.True(File.Exists(Path.Combine(dir, "sub", "x.txt")));
            Assert.False(Directory.Exists(apps + "\\" + Names[1]));
            Assert.Equal(dir, Record(Names[0], "InstallPath"));
            Assert.Equal(exe, Record(Names[0], "ExePath"));
            Assert.Equal(FileVersionInfo.GetVersionInfo(ExeNew).FileVersion, Record(Names[0], "Version"));
            Assert.NotNull(ShortcutCreator.GetShortcut(desktop, exe));
            Assert.NotNull(ShortcutCreator.GetShortcut(dir, exe));
            // Autorun points at the link inside the install folder, not at the exe.
            Assert.Equal(Path.Combine(dir, Names[0] + ".lnk"), RunValue(Names[0]));
            // Installed now, so a new start lists it as installed.
            Assert.Equal(Names[0], Start().mSoftwaresHasInstalled.Single().Name);
        }

        [Fact]
        public void ReDo_copies_the_whole_package_again_and_rewrites_the_record()
        {
            Package(Names[0], ExeNew);
            string dir = Installed(Names[0], true);
            WriteXml();
            SoftwareInstall install = Start();
            install.mSoftwaresHasInstalled[0].Selected = true;

            install.ReDo();
            Wait(install);

            // ReDo overwrites even app.config and adds the subfolder, unlike Update.
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "app.config")));
            Assert.True(File.Exists(Path.Combine(dir, "sub", "x.txt")));
            Assert.Equal(FileVersionInfo.GetVersionInfo(ExeNew).FileVersion, Record(Names[0], "Version"));
            Assert.NotNull(ShortcutCreator.GetShortcut(desktop, Path.Combine(dir, Names[0] + ".exe")));
        }

        [Fact]
        public void AutoRun_registers_by_the_checkbox_without_copying()
        {
            Package(Names[0], ExeNew);
            Package(Names[1], ExeNew);
            string dirA = Installed(Names[0], true);
            string dirB = Installed(Names[1], true);
            // An existing Run value for B makes Init report B as autorun.
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey, true))
                run.SetValue(Names[1], "old");
            WriteXml();
            SoftwareInstall install = Start();
            Assert.True(install.mSoftwaresHasInstalled[1].IsAutoRun);
            install.mSoftwaresHasInstalled.ForEach(i => i.Selected = true);
            // Both are ticked, then the checkbox values are swapped: A on and B off.
            install.mSoftwaresHasInstalled[0].IsAutoRun = true;
            install.mSoftwaresHasInstalled[1].IsAutoRun = false;

            install.AutoRun();
            Wait(install);

            Assert.Equal(Path.Combine(dirA, Names[0] + ".lnk"), RunValue(Names[0]));
            // B's Run value is removed, but B's link in its own folder still exists.
            Assert.Null(RunValue(Names[1]));
            // AutoRun copies nothing, so the old config stays.
            Assert.Equal("old", File.ReadAllText(Path.Combine(dirA, "app.config")));
            Assert.NotNull(ShortcutCreator.GetShortcut(dirB, Path.Combine(dirB, Names[1] + ".exe")));
        }

        [Fact]
        public void Remove_deletes_folder_record_desktop_link_and_autorun()
        {
            string dir = Installed(Names[0], true);
            Installed(Names[1], true);
            WriteXml();
            string exe = Path.Combine(dir, Names[0] + ".exe");
            // A gets a desktop link and a Run value, so the test can check that Remove deletes
            // both.
            ShortcutCreator.CreateShortcutOnDesktop(Names[0], exe);
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey, true))
                run.SetValue(Names[0], exe);
            SoftwareInstall install = Start();
            install.mSoftwaresHasInstalled[0].Selected = true;

            install.Remove();
            Wait(install);

            Assert.False(Directory.Exists(dir));
            Assert.Null(Record(Names[0], "InstallPath"));
            Assert.Null(ShortcutCreator.GetShortcut(desktop, exe));
            Assert.Null(RunValue(Names[0]));
            // B was not ticked and keeps its folder.
            Assert.True(Directory.Exists(Path.Combine(apps, Names[1])));
        }

        [Fact]
        public void Remove_whose_folder_cannot_be_deleted_says_so_and_stops()
        {
            string dir = Installed(Names[0], true);
            WriteXml();
            SoftwareInstall install = Start();
            install.mSoftwaresHasInstalled[0].Selected = true;
            ManualResetEvent said = new ManualResetEvent(false);
            install.DebugEvent += msg => { if (msg.Contains("删除失败")) said.Set(); };
            // Deleting the folder beforehand makes Remove's own delete fail.
            Directory.Delete(dir, true);

            install.Remove();

            Assert.True(said.WaitOne(30000));
            // Gives the worker time to go on if it were going to, before the checks that it
            // stopped.
            Thread.Sleep(500);
            Assert.Equal(0.0, install.Progress);
            // The record stays when the folder could not be removed.
            Assert.Equal(dir, Record(Names[0], "InstallPath"));
        }

        [Fact]
        public void A_record_whose_folder_is_gone_is_not_installed()
        {
            Package(Names[0], ExeNew);
            // Only the record is left, pointing at a folder that no longer exists.
            Directory.Delete(Installed(Names[0], true), true);
            Installed(Names[1], true);
            WriteXml();

            SoftwareInstall install = Start();

            // Another program's record keeps the disk scan from running.
            Assert.Equal(Names[1], install.mSoftwaresHasInstalled.Single().Name);
            // A still has a package, so it is offered for install again.
            Assert.Equal(Names[0], install.mSoftwaresToInstall.Single().Name);
        }

        [Fact]
        public void Without_any_record_the_disk_scan_finds_installs_marks_them_Old_and_reads_the_exe_version()
        {
            // No record is written, so Init has to find the install by scanning apps.
            string dir = Installed(Names[0], false);
            // A folder without its exe is no install, and does not stop the scan.
            Directory.CreateDirectory(Path.Combine(apps, Names[1]));
            WriteXml();

            SoftwareItem item = Start().mSoftwaresHasInstalled.Single();

            Assert.True(item.Old);
            // The engine builds the path with backslashes, so they are turned into this platform's
            // separator before comparing.
            Assert.Equal(dir, item.InstallPath.Replace('\\', Path.DirectorySeparatorChar));
            Assert.Equal(FileVersionInfo.GetVersionInfo(ExeOld).FileVersion, item.Version);
            Assert.False(item.IsAutoRun);
        }

        [Fact]
        public void Update_copies_top_level_dll_and_exe_plus_Others_and_stores_the_new_version()
        {
            Package(Names[0], ExeNew);
            string dir = Installed(Names[0], true);
            WriteXml();
            SoftwareInstall install = Start();
            install.mSoftwaresHasInstalled[0].Selected = true;

            install.Update();
            Wait(install);

            // The top-level dll and the Others folder are copied.
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "lib.dll")));
            Assert.Equal("new", File.ReadAllText(Path.Combine(dir, "data", "d.txt")));
            // The config file is kept and the subfolder is not created.
            Assert.Equal("old", File.ReadAllText(Path.Combine(dir, "app.config")));
            Assert.False(Directory.Exists(Path.Combine(dir, "sub")));
            Assert.Equal(FileVersionInfo.GetVersionInfo(ExeNew).FileVersion, Record(Names[0], "Version"));
        }

        [Fact]
        public void Update_whose_package_is_missing_says_so_and_stops()
        {
            // Only B has a package. A comes first and its missing package makes the run stop.
            Package(Names[1], ExeNew);
            string dirA = Installed(Names[0], true);
            string dirB = Installed(Names[1], true);
            WriteXml();
            SoftwareInstall install = Start();
            install.mSoftwaresHasInstalled.ForEach(i => i.Selected = true);
            ManualResetEvent said = new ManualResetEvent(false);
            install.DebugEvent += msg => { if (msg.Contains("出错") && msg.Contains(Names[0])) said.Set(); };

            install.Update();

            Assert.True(said.WaitOne(30000));
            Thread.Sleep(500);
            Assert.Equal(0.0, install.Progress);
            // The run stops there: the next program is not updated.
            Assert.False(File.Exists(Path.Combine(dirB, "lib.dll")));
            // B's record keeps the version Installed wrote.
            Assert.Equal("0.1", Record(Names[1], "Version"));
        }

        [Fact]
        public void Shortcuts_are_found_and_deleted_by_target_ignoring_case()
        {
            string exe = Path.Combine(root, "Prog.exe");
            ShortcutCreator.CreateShortcut(root, "one", exe);
            // The second link targets the same exe in upper case, so matching has to ignore case.
            ShortcutCreator.CreateShortcut(root, "two", exe.ToUpper());
            ShortcutCreator.CreateShortcut(root, "other", Path.Combine(root, "Other.exe"));

            // With two links matching, the one returned is one.lnk.
            Assert.Equal(Path.Combine(root, "one.lnk"), ShortcutCreator.GetShortcut(root, exe.ToLower()));
            ShortcutCreator.DelShortcut(root, exe);

            // DelShortcut removes both matching links and leaves the link to another exe.
            Assert.Equal(new[] { Path.Combine(root, "other.lnk") }, Directory.GetFiles(root, "*.lnk"));
            Assert.Null(ShortcutCreator.GetShortcut(root, exe));
            // A folder that does not exist gives null rather than an exception.
            Assert.Null(ShortcutCreator.GetShortcut(Path.Combine(root, "none"), exe));
        }
    }
}
