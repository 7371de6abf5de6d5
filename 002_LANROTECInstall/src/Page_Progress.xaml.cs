/*
 * Shows installation progress. The shared SoftwareInstall object is the data context, its
 * DebugEvent messages are appended to the list, and Cancel aborts the install before closing the
 * application.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LANROTEC.Install
{
    /// <summary>
    /// Interaction logic for Page_Progress.xaml
    /// </summary>
    public partial class Page_Progress : Page
    {
		SoftwareInstall install;
		public Page_Progress()
        {
            InitializeComponent();
			install = Application.Current.Properties["SoftwareInstall"] as SoftwareInstall;
			this.DataContext = install;
        }

        private void button_cancel_Click(object sender, RoutedEventArgs e)
        {
			install.Abort();
			Application.Current.Shutdown();
		}

		private void Page_Loaded(object sender, RoutedEventArgs e)
		{
			progressBar1.DataContext = install;
			listBox1.Items.Clear();
			install.DebugEvent += install_DebugEvent;
		}

		void install_DebugEvent(string obj)
		{
			// Invoke adds the message on the page's dispatcher thread, so the handler works
			// whichever thread raises the event.
			Dispatcher.Invoke(new Action<string>(s => listBox1.Items.Add(s)), obj);
		}

		private void button_finish_Click(object sender, RoutedEventArgs e)
		{
			Application.Current.Shutdown();
		}
    }
}
