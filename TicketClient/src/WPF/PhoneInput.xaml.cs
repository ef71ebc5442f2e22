/*
 * Modal-style window that asks for a phone number: OK copies the text box into Phone and closes,
 * so callers read Phone afterwards, which stays null if closed otherwise.
 */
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

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Phone is set only here, before Close.
            Phone = TxtPhone.Text;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }

    }
}
