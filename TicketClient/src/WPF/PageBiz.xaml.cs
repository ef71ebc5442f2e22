/*
 * Page whose code-behind only loads its XAML markup.
 */
using System.Windows.Controls;

namespace TicketClient.WPF
{
    public partial class PageBiz : Page
    {
        public PageBiz()
        {
            InitializeComponent();
        }
    }
}
