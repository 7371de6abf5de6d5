/*
 * View model for a wizard page that lists installed software and lets the user pick items and one
 * action (autorun, update or remove) to apply to them. Init must run before Next, since Next calls
 * the wizard that Init resolves. Init resolves the InstallWizard, copies its icons and adds one
 * ListItem per installed entry, preselected when that entry needs an update. Next gathers the
 * selected items, shows a progress page and awaits the wizard call that matches Option.
 */
using GalaSoft.MvvmLight;
using Install.Core;
using Newtonsoft.Json;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Install.Core.Common;
using LANROTEC.Install;

namespace Install.View {
    public class PgUpdateVm : INotifyPropertyChanged {
        /// <summary>
        /// The hand-written setters raise PropertyChanged themselves, and DoNotNotify keeps the
        /// PropertyChanged weaver from adding a second notification.
        /// </summary>
        [DoNotNotify]
        private OPTION option = OPTION.AUTORUN;

        public OPTION Option {
            get => option;
            set {
                // Assigning the current value returns early, so bindings get no redundant change
                // event.
                if (option == value) return;
                option = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ListItem> Items { get; } = new ObservableCollection<ListItem>();

        [DoNotNotify]
        private bool hasNew;

        public bool HasNew {
            get => hasNew;
            private set {
                if (hasNew == value) return;
                hasNew = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        private Dictionary<string, BitmapSource> icons;

        public Dictionary<string, BitmapSource> Icons {
            get => icons;
            private set {
                // Dictionary equality is by reference, so only a different dictionary instance
                // raises the event.
                if (Equals(Icons, value)) return;
                icons = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        private GalaSoft.MvvmLight.Command.RelayCommand nextCmd;

        public GalaSoft.MvvmLight.Command.RelayCommand NextCmd {
            get { return nextCmd; }
            private set {
                if (Equals(nextCmd, value)) return;
                nextCmd = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        private GalaSoft.MvvmLight.Command.RelayCommand newCmd;

        public GalaSoft.MvvmLight.Command.RelayCommand NewCmd {
            get { return newCmd; }
            private set {
                if (Equals(newCmd, value)) return;
                newCmd = value;
                OnPropertyChanged();
            }
        }

        [DoNotNotify]
        private GalaSoft.MvvmLight.Command.RelayCommand downloadCmd;

        public GalaSoft.MvvmLight.Command.RelayCommand DownloadCmd {
            get { return downloadCmd; }
            private set {
                if (Equals(downloadCmd, value)) return;
                downloadCmd = value;
                OnPropertyChanged();
            }
        }

        public PgUpdateVm() {
            // No CanExecute delegate is given, so controls bound to these commands stay enabled.
            NextCmd = new GalaSoft.MvvmLight.Command.RelayCommand(Next);
            NewCmd = new GalaSoft.MvvmLight.Command.RelayCommand(New);
            DownloadCmd = new GalaSoft.MvvmLight.Command.RelayCommand(Download);
        }

        private void Download() {
            var wd = new WdDownload();
            wd.Init();
            // ShowDialog blocks until the download window is closed.
            wd.ShowDialog();
        }

        [DoNotNotify]
        private InstallWizard installWizard;

        public InstallWizard InstallWizard => installWizard;

        public void Init() {
            // Later calls to Next reach the wizard through this field.
            installWizard = App.Resolve<InstallWizard>();
            Icons = installWizard.Icons;
            foreach(var installInfo in installWizard.HasInstalled) {
                Items.Add(new ListItem {
                    Item = installInfo,
                    IsSelected = installInfo.NeedToUpdate
                });
            }
            // For example, if three entries are installed and one needs an update, Option switches
            // from its AUTORUN default to UPDATE; if none do, it stays AUTORUN.
            if(installWizard.HasInstalled.Count(installInfo => installInfo.NeedToUpdate) > 0)
                this.Option = OPTION.UPDATE;

            // Tells the view whether the wizard has anything new to install.
            HasNew = installWizard.ToInstall.Count > 0;
        }

        private void New() {
            var pgInstall = new Page_Install();
            App.Resolve<NavigationService>().Navigate(pgInstall);
        }

        private async void Next() {
            // The query is deferred, so Count() and the wizard call each re-read Items; the as
            // cast yields null for any item that is not a SoftwareItem.
            var items = from item in Items
                        where item.IsSelected
                        select item.Item as SoftwareItem;
            if(items.Count() == 0) {
                MessageBox.Show("没有任何一个被选择", "异常", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Navigation happens before the awaited work, so the progress page is shown while it
            // runs.
            var pgProgress = new Page_Progress();
            App.Resolve<NavigationService>().Navigate(pgProgress);

            // An Option value outside these three cases leaves the progress page shown with no
            // work started.
            switch(Option) {
                case OPTION.AUTORUN:
                    await installWizard.SetAutoRun(items);
                    break;
                case OPTION.UPDATE:
                    await installWizard.Update(items);
                    break;
                case OPTION.REMOVE:
                    await installWizard.Remove(items);
                    break;
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
