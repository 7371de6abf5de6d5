/*
 * Sends a WPF window to the notification area. Closing or minimizing the window hides it instead
 * of ending the program, and double-clicking the tray icon brings it back. The icon's menu item
 * asks for confirmation before exiting the whole process. The constructor wires all of this by
 * hooking the window's events.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace LANROTEC.AppHelper
{
    public class WindowNotifyIconHelper
    {
        WindowState ws;
        /// <summary>
        /// Captured once in the constructor. Double-clicking restores this value, not the state the
        /// window had just before it was minimized.
        /// </summary>
        WindowState wsl;
        NotifyIcon notifyIcon;
        Window window;
        public WindowNotifyIconHelper(Window window, string text)
        {
            

            notifyIcon = new NotifyIcon();
            notifyIcon.Text = text;
            notifyIcon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            notifyIcon.Visible = true;
            notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(OnNotifyIconDoubleClick);
            System.Windows.Forms.MenuItem exit = new System.Windows.Forms.MenuItem("退出");
            exit.Click += new EventHandler(exit_Click);
            System.Windows.Forms.MenuItem[] mi = new System.Windows.Forms.MenuItem[] { exit };
            notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(mi);
            this.window = window;
            wsl = this.window.WindowState;
            this.window.StateChanged += new EventHandler(window_StateChanged);
            this.window.Closing += new System.ComponentModel.CancelEventHandler(window_Closing);
        }

        void exit_Click(object sender, EventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("是否真的要退出程序？？", "警告", MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
            if (result == MessageBoxResult.Yes)
            {
                // Hiding the icon first stops it from lingering in the tray after Environment.Exit
                // ends the process.
                notifyIcon.Visible = false;
                Environment.Exit(0);
            }
        }

        void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close and minimizing instead raises StateChanged, which hides the
            // window, so the close button sends the window to the tray.
            e.Cancel = true;
            window.WindowState = WindowState.Minimized;
        }

        void window_StateChanged(object sender, EventArgs e)
        {
            ws = window.WindowState;
            if (ws == WindowState.Minimized)
            {
                window.Hide();
            }
        }

        private void OnNotifyIconDoubleClick(object sender, EventArgs e)
        {
            window.Show();
            window.WindowState = wsl;
        }
    }
}
