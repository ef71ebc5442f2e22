using System.Windows;
using System.Windows.Controls;

namespace TicketClient.WPF
{
    /// <summary>
    /// PhoneInput.xaml 的交互逻辑
    /// </summary>
    public partial class PhoneInput : Window
    {
        public PhoneInput()
        {
            InitializeComponent();
        }

        public string Phone { get; set; }

        /// <summary>
        /// Clicking OK sets Phone to an empty string and closes. The typed text is not copied into
        /// Phone.
        /// </summary>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            Phone = "";
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }

    }
}
