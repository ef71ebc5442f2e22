/*
 * WPF page code-behind that, once loaded, takes a MainViewModel from its DataContext and runs its
 * PageRealNameLoaded command, and on an image mouse-up runs its ExitCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace TicketClient.WPF
{
    /// <summary>
    /// PageWaitForZhaji.xaml 的交互逻辑  
    //实名制，证件
    /// </summary>
    public partial class PageWaitForZhaji : Page
    {
        /// <summary>
        /// Stays null when DataContext is absent or not a MainViewModel, so both handlers then do
        /// nothing.
        /// </summary>
        private MainViewModel model = null;
        public PageWaitForZhaji()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                model = this.DataContext as MainViewModel;
            }

            if(model!=null)
            {
                model.PageRealNameLoaded.Execute(null);
            }
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (model != null)
            {
                model.ExitCommand.Execute(null);
            }
        }
    }
}
