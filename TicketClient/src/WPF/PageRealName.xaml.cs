/*
 * Runs the view model's PageRealNameLoaded command whenever the page's Loaded handler fires, which
 * WPF raises on each navigation to the page. Without a MainViewModel data context it does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace TicketClient.WPF
{
    /// <summary>
    /// 实名比对页：每次显示都开始一轮比对
    /// </summary>
    public partial class PageRealName : Page
    {
        public PageRealName()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            MainViewModel model = this.DataContext as MainViewModel;
            if (model != null)
            {
                model.PageRealNameLoaded.Execute(null);
            }
        }
    }
}
