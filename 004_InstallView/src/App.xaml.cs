/*
 * Builds the update view's start: InstallWizard is registered with SimpleIoc and resolved once,
 * and it is also stored under "SoftwareInstall" for pages that read the application properties.
 * Then a NavigationWindow opens on PgUpdate with a freshly initialised PgUpdateVm.
 */
using System.Windows;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Ioc;
using Install.Core;

namespace Install.View {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        public static T Resolve<T>() {
            return SimpleIoc.Default.GetInstance<T>();
        }

        private void Application_Startup(object sender, StartupEventArgs e) {
            // Must come before Resolve. The wizard's constructor, which reads installs and icons,
            // runs at the first Resolve.
            SimpleIoc.Default.Register<InstallWizard>();
            // The installer's pages take the same engine from here.
            Properties["SoftwareInstall"] = Resolve<InstallWizard>();

            var window = new NavigationWindow();
            SimpleIoc.Default.Register(() => window.NavigationService);

            var vm = new PgUpdateVm();
            vm.Init();
            window.Navigate(new PgUpdate { DataContext = vm });
            window.Show();
        }
    }
}
