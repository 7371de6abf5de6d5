using LANROTEC.AppHelper;
using System.Windows;

namespace LANROTEC.LinkProxy.UI
{
    /// <summary>
    /// Window_setup.xaml 的交互逻辑
    /// </summary>
    public partial class Window_setup : Window
    {
        public Window_setup()
        {
            InitializeComponent();
        }

        public void Init(LPCoreService core)
        {
            this.DataContext = core;
            checkBox_autorun.IsChecked = AutoRun.IsAutoRun();
            listBox_run.ItemsSource = AutoRun.Show();
        }

        private void checkBox_autorun_Click(object sender, RoutedEventArgs e)
        {
            // Registers or unregisters this very program under the Run key, then lists it again.
            AutoRun.SetAutoRun(checkBox_autorun.IsChecked == true);
            listBox_run.ItemsSource = AutoRun.Show();
        }
    }
}
