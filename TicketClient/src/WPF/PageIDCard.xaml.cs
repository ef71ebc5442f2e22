/*
 * Page whose code-behind only loads its XAML markup.
 */
using System.Windows.Controls;

namespace TicketClient.WPF
{
    public partial class PageIDCard : Page
    {
        public PageIDCard()
        {
            InitializeComponent();
        }
    }
}
