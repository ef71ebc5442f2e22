/*
 * Runs the view model's PageWaitLoaded command whenever the page's Loaded handler fires, which WPF
 * raises on each navigation to the page. Without a MainViewModel data context it does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace TicketClient.WPF
{
    /// <summary>
    /// 等候页
    /// </summary>
    public partial class PageWait : Page
    {
        public PageWait()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel model = this.DataContext as MainViewModel;
            if (model != null)
            {
                model.PageWaitLoaded.Execute(null);
            }
        }
    }
}
