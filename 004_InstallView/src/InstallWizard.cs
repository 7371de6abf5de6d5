using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using LANROTEC.Install;
using PropertyChanged;

namespace Install.Core {
    /// <summary>
    /// The installer's engine as the update view sees it: what is installed, what needs an
    /// update, and the actions as tasks that end with their worker thread. Its properties never
    /// change, so Fody leaves it alone.
    /// </summary>
    [DoNotNotify]
    public class InstallWizard : SoftwareInstall {
        public InstallWizard() {
            Init();
            foreach(var item in mSoftwaresHasInstalled) {
                string packageExe = Path.Combine(item.Path, item.Exe);
                item.NeedToUpdate = File.Exists(packageExe)
                                    && FileVersionInfo.GetVersionInfo(packageExe).FileVersion != item.Version;
                if(File.Exists(item.ExePath)) {
                    using(var icon = System.Drawing.Icon.ExtractAssociatedIcon(item.ExePath))
                        Icons[item.Name] = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty,
                                                                               BitmapSizeOptions.FromEmptyOptions());
                }
            }
        }

        public List<SoftwareItem> HasInstalled => mSoftwaresHasInstalled;

        public List<SoftwareItem> ToInstall => mSoftwaresToInstall;

        public Dictionary<string, BitmapSource> Icons { get; } = new Dictionary<string, BitmapSource>();

        public Task SetAutoRun(IEnumerable<SoftwareItem> items) => Run(items, AutoRun);

        public Task Update(IEnumerable<SoftwareItem> items) => Run(items, Update);

        public Task Remove(IEnumerable<SoftwareItem> items) => Run(items, Remove);

        /// <summary>
        /// Ticks exactly the given items, starts the action and completes when its thread ends.
        /// </summary>
        private Task Run(IEnumerable<SoftwareItem> items, Action start) {
            var selected = items.ToList();
            foreach(var item in mSoftwaresHasInstalled)
                item.Selected = selected.Contains(item);
            start();
            var thread = t;
            return Task.Run(() => thread.Join());
        }
    }
}
