/*
 * Lets the user choose which packages to install and the target folder, then starts the
 * installation. The page reads the shared SoftwareInstall object stored under the
 * "SoftwareInstall" application property. It lists that object's mSoftwaresToInstall items and
 * binds the folder fields to mSoftwares. The Next handler checks that something is selected and
 * that the folder exists or can be created, then moves to the progress page and calls Install.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace LANROTEC.Install
{
    /// <summary>
    /// Interaction logic for Page_Install.xaml
    /// </summary>
    public partial class Page_Install : Page
    {
        private SoftwareInstall install;
        public Page_Install()
        {
            InitializeComponent();
            install = Application.Current.Properties["SoftwareInstall"] as SoftwareInstall;
        }

        private void button_pre_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

		private void button_next_Click(object sender, RoutedEventArgs e)
		{
			if (install.mSoftwaresToInstall.Count(i => i.Selected) == 0)
			{
				MessageBox.Show("没有任何一个被选择", "异常", MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			// The folder is created here so that a path that cannot be made is rejected before any
			// navigation happens.
			if (!Directory.Exists(install.mSoftwares.DefaultInstallPath))
			{
				try
				{
					Directory.CreateDirectory(install.mSoftwares.DefaultInstallPath);
				}
				catch
				{
					MessageBox.Show(install.mSoftwares.DefaultInstallPath + " 路径不能创建，重新选择", "异常", MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
			}
			// The progress page is navigated to before Install is called.
			Page_Progress page = new Page_Progress();
			NavigationService.Navigate(page);
			install.Install();
		}

        private void button_installpath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            dlg.SelectedPath = install.mSoftwares.DefaultInstallPath;
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                install.mSoftwares.DefaultInstallPath = dlg.SelectedPath;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            listBox1.ItemsSource = install.mSoftwaresToInstall;
            this.DataContext = install.mSoftwares;
        }
    }
}
