using System.Windows;
using Install.Core;

namespace Install.View {
    /// <summary>
    /// The programs of install.xml and whether their packages are there. No download address is
    /// known, so nothing is fetched.
    /// </summary>
    public partial class WdDownload : Window {
        public WdDownload() {
            InitializeComponent();
        }

        public void Init() {
            dataGrid1.ItemsSource = App.Resolve<InstallWizard>().mSoftwares.Items;
        }
    }
}
