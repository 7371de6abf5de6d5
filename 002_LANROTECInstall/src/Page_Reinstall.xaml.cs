/*
 * Lists the programs the shared SoftwareInstall holds as installed, lets the user tick some and
 * pick an action with the Option radio buttons, and on Next opens the progress page and starts
 * that action. The installer object comes from the application properties, so ticks made here are
 * on the same items the other pages see. A second button leads to the install page, and it is
 * enabled only while install.xml still has packages that are not installed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LANROTEC.Install
{
    /// <summary>
    /// Interaction logic for Page_Reinstall.xaml
    /// </summary>
    public partial class Page_Reinstall : Page
    {
        SoftwareInstall install;

        /// <summary>
        /// Set by the radio buttons through EnumBooleanConverter.
        /// </summary>
        public OPTION Option
        {
            get;
            set;
        }

        public Page_Reinstall()
        {
            InitializeComponent();
            // The "as" cast gives the one instance that App's constructor stored under
            // "SoftwareInstall".
            install = Application.Current.Properties["SoftwareInstall"] as SoftwareInstall;
            // The page is its own DataContext so the XAML radio buttons can bind to Option.
            this.DataContext = this;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            listBox1.ItemsSource = install.mSoftwaresHasInstalled;
            // New programs can be installed only when there are packages not yet installed.
            button_new.IsEnabled = install.mSoftwaresToInstall.Count > 0;
        }

        private void button_new_Click(object sender, RoutedEventArgs e)
        {
            Page_Install page = new Page_Install();
            NavigationService.Navigate(page);
        }

        private void button_next_Click(object sender, RoutedEventArgs e)
        {
            // Counts the Selected flags of the installed list; with none ticked the user gets a
            // warning and the page stays where it is.
            if (install.mSoftwaresHasInstalled.Count(i => i.Selected) == 0)
            {
                MessageBox.Show("没有任何一个被选择", "异常", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // The progress page is requested first and the action is started afterwards on the
            // shared installer.
            Page_Progress page = new Page_Progress();
            NavigationService.Navigate(page);
            // Option starts as REDO, the enum's first member and default value, so Next without
            // touching the radio buttons redoes the ticked programs.
            switch (Option)
            {
                case OPTION.REDO:
                    install.ReDo();
                    break;
                case OPTION.UPDATE:
                    install.Update();
                    break;
                case OPTION.AUTORUN:
                    install.AutoRun();
                    break;
                case OPTION.REMOVE:
                    install.Remove();
                    break;
            }
        }
    }
}
