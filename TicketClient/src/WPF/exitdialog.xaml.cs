/*
 * Wraps the Keyboard control in a modal window that closes with DialogResult true only when the
 * entered value matches ConfirmKey. A wrong entry clears the input and shows a message in the
 * keyboard's title; cancel closes the window with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TicketClient.WPF
{
    /// <summary>
    /// ExitDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ExitDialog : Window
    {
        public ExitDialog(bool UsePassword = false)
        {
            InitializeComponent();
           
            if (UsePassword)
            {
                Keyboard.LoadAsPasswordMode();                
            }
        }
        /// <summary>
        /// Must be set before the dialog is shown, since it is compared with the input as exact,
        /// case-sensitive text.
        /// </summary>
        public string ConfirmKey;

        void Keyboard_Cancel(object sender, EventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        void Keyboard_OK(object sender, EventArgs e)
        {
            if (Keyboard.Value == ConfirmKey)
            {
                DialogResult = true;
                this.Close();
            }
            else
            {
                Keyboard.Title.Content = "密码不正确";
                Keyboard.Clear();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
            //强制进入双击标题栏事件，这样就触发了大小自适应。
            RoutedEventArgs doubleClick = new RoutedEventArgs();
            doubleClick.RoutedEvent = Control.MouseDoubleClickEvent;
            if (this.Keyboard != null)
            {
                this.Keyboard.Title.RaiseEvent(doubleClick);
            }
            
        }
    }
}
