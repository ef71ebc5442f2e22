/*
 * Hosts the status window for the client update path. Its constructor registers it with
 * VersionUpdateManager and starts a background check, and the checking code reports progress back
 * through ShowStatus.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Updater
{
    /// <summary>
    /// ClientUpdater.xaml 的交互逻辑
    /// </summary>
    public partial class ClientUpdater : Window
    {
        BackgroundWorker checker = new BackgroundWorker();
        public ClientUpdater(UpdateInfo info)
        {
            InitializeComponent();
            Hide();
            this.Loaded += ClientUpdater_Loaded;
            // Registered before the worker starts, because CheckUpdate reads WindowControl on the
            // worker thread.
            VersionUpdateManager.WindowControl = this;
            checker.DoWork += (s, e) => {
                VersionUpdateManager.CheckUpdate(info);
            };
            checker.RunWorkerCompleted += (s,e)=>
            {
                if (e.Result != null)
                {
                    this.Status.Text = e.Result as string;
                }
            };
            checker.RunWorkerAsync();
        }


        public void ShowStatus(string message)
        {

            Action action = new Action(() => {
                Status.Text = message;
            });
            // BeginInvoke queues the change on the UI thread without waiting, so worker and
            // download callbacks can call this from other threads.
            Dispatcher.BeginInvoke(action);
        }

        private void ClientUpdater_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
