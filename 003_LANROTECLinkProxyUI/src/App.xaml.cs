using LANROTEC.AppHelper;
using System.Windows;

namespace LANROTEC.LinkProxy.UI
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Subscribed before Application_Startup, so another running copy is dealt with first.
            new AppJustOne(this);
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The window hides itself; its tray icon brings it back.
            MainWindow = new MainWindow();
        }
    }
}
