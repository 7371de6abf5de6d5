/*
 * Entry page. Pressing Next loads what is already installed from the shared SoftwareInstall
 * object, then routes to the fresh-install page when nothing is found, or to the reinstall page
 * otherwise.
 */
using System.Linq;
using System.Windows;
using System.Windows.Navigation;

namespace LANROTEC.Install
{
    /// <summary>
    /// Interaction logic for Page_Main.xaml
    /// </summary>
    public partial class Page_Main : System.Windows.Controls.Page
    {
		SoftwareInstall install;
        public Page_Main()
        {
            InitializeComponent();
            install = Application.Current.Properties["SoftwareInstall"] as SoftwareInstall;
        }

        /*没有安装软件进入安装界面，如果有安装自动升级或者重新装过*/
        private void button_next_Click(object sender, RoutedEventArgs e)
        {
            // Init runs first because the installed list is read right after it.
            install.Init();
			if (install.mSoftwaresHasInstalled.Count() == 0)
			{
				Page_Install page = new Page_Install();
				NavigationService.Navigate(page);
			}
			else
			{
				Page_Reinstall page = new Page_Reinstall();
				NavigationService.Navigate(page);
			}
        }
    }
}
