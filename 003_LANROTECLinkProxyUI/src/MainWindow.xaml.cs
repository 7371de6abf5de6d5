/*
 * Sets up the main window: the title is built from the assembly version, a tray icon helper is
 * attached, and the window is hidden. A core service is created and given this window's
 * dispatcher, and its manager becomes the binding data context. Errors raised through the shared
 * COMMON instance are written to the console. The setup button opens a modal dialog that works on
 * the same service. A converter maps a boolean to a Visibility value, with its string parameter
 * choosing Collapsed or Hidden and whether true shows or hides.
 */
using LANROTEC.AppHelper;
using LANROTEC.LinkProxy;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace LANROTEC.LinkProxy.UI
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        private WindowNotifyIconHelper notifyiconhelper;
        private LPCoreService mLPCore = null;


        public MainWindow()
        {
            InitializeComponent();
            
            System.Reflection.Assembly a = System.Reflection.Assembly.GetAssembly(this.GetType());
            string version = "v" + a.GetName().Version.ToString();
            Title = "Northwind--LinkProxy " + version;
            
            // The title is set before this line, so the helper receives the versioned title.
            notifyiconhelper = new WindowNotifyIconHelper(this, Title);

            this.Hide();


            mLPCore = new LPCoreService();
            // Hands the service the dispatcher of the UI thread that owns this window.
            mLPCore.ViewDispatcher = this.Dispatcher;//将窗口的线程读取给LPCoreService。

            COMMON.Instance.ErrorEvent += new ErrorHandler(Instance_ErrorEvent);
            this.DataContext = mLPCore.mLPManager;
        }

        void Instance_ErrorEvent(string message)
        {
            Console.WriteLine(message);
        }

        private void button_setup_click(object sender, RoutedEventArgs e)
        {
            Window_setup Dialog = new Window_setup();
            // Init runs before ShowDialog so the dialog starts with this window's service
            // instance, and ShowDialog blocks until the dialog closes.
            Dialog.Init(mLPCore);
            Dialog.ShowDialog();
        }

    }

    public class VisibilityConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast throws if the bound value is null or not a bool.
            bool bvalue = (bool)value;

            // A parameter that is not a string becomes null here and falls through to the last
            // branch.
            string sparameter = null;
            if (parameter !=null)
                sparameter = parameter as string;

            if (sparameter == "Collapsed")
            {
                if (bvalue)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else if (sparameter == "HiddenWhenTrue")
            {
                if (!bvalue)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
            else if (sparameter == "CollapsedWhenTrue")
            {
                if (!bvalue)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else
            {
                // By default true gives Visible and false gives Hidden, which keeps the element's
                // layout space.
                if (bvalue)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion runs one way only, so the binding must not write back.
            throw new NotSupportedException();
        }

    }

}
