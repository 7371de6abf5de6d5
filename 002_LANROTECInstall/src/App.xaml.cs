using System.Windows;

namespace LANROTEC.Install
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // The one installer that every page takes from here.
            Properties["SoftwareInstall"] = new SoftwareInstall();
        }
    }
}
