/*
 * An on-screen digit keypad control that builds a string in either a plain text box or a password
 * box and reports the result through its OK and Cancel events. The _using_password flag picks the
 * box, and every append, clear, delete and Value read checks it. LoadAsPasswordMode should
 * therefore run before the user types. AutoCancel can start a DispatcherTimer that raises Cancel
 * after a delay unless a digit or OK press stops it first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace TicketClient.WPF
{
    // 键盘控件
    public partial class keyboard : UserControl
    {
        /// <summary>
        /// Number_Click checks this limit by hand for both boxes, so the password box is capped
        /// even though only Input gets the MaxLength property.
        /// </summary>
        private int _maxLength; // 输入最大长度
        private DispatcherTimer AutoCloser;
        private bool _using_password;

        public int MaxLength
        {
            get => _maxLength;
            set
            {
                this._maxLength = value;
                Input.MaxLength = value;
            }
        }

        // 确认触发
        public event EventHandler OK;

        // 取消触发
        public event EventHandler Cancel;

        /// <summary>
        /// Only switches into password mode; nothing shown switches back, and Value reads PassInput
        /// from then on.
        /// </summary>
        public void LoadAsPasswordMode()
        {
            _using_password = true;
            this.PassInputArea.Visibility = Visibility.Visible;
            this.InputArea.Visibility = Visibility.Hidden;
        }

        // 获取输入值
        public string Value
        {
            get
            {
                if (_using_password)
                    return PassInput.Password;
                return Input.Text;
            }
        }

        // 清空输入值
        public void Clear()
        {
            if (_using_password)
                PassInput.Password = string.Empty;
            else Input.Text = string.Empty;
        }

        public keyboard()
        {
            InitializeComponent();
            // Going through the setter keeps the field and Input.MaxLength equal, so the default
            // cap is 18 digits in either mode.
            MaxLength = 18;
        }

        /// <summary>
        /// Only the first call creates the timer and hooks Tick, so handlers never pile up.
        /// AutoCancel(30) followed by AutoCancel(10) leaves one timer that fires after 10 seconds.
        /// </summary>
        public void AutoCancel(int seconds)
        {
            if (AutoCloser==null)
            {
                AutoCloser = new DispatcherTimer();
                AutoCloser.Interval = TimeSpan.FromSeconds(seconds);
                AutoCloser.Tick += (sender, e) =>
                {
                    // Stopped on its tick, so Cancel is raised once; AutoCancel starts it again.
                    AutoCloser.Stop();
                    // The sender here is the timer and the args are null, but Cancel is still
                    // raised with the control as sender.
                    ButtonCancel_Click(sender, null);
                };
                AutoCloser.Start();                
            }
            else
            {
                AutoCloser.Interval = TimeSpan.FromSeconds(seconds);
                AutoCloser.Start();
            }          
        }

        // 数字键盘点击
        private void Number_Click(object sender, RoutedEventArgs e)
        {
            // Any digit press stops the auto-cancel countdown for good; it only runs again if the
            // host calls AutoCancel once more.
            if (AutoCloser!=null)
            {
                AutoCloser.Stop();
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Each digit button must have string Content, or this cast throws when the queued
                // action runs.
                string value = (string)((Button)sender).Content;
                if (_using_password)
                {
                    if (PassInput.Password.Length < _maxLength) PassInput.Password += value;
                }
                else if (Input.Text.Length < _maxLength) Input.Text += value;
            }));
        }

        // 确认按钮
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (AutoCloser != null)
            {
                AutoCloser.Stop();
            }
            // Handlers are expected to read Value themselves, since the event args are null.
            if (OK != null) OK.Invoke(this, null);
        }

        // 清空
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            if (_using_password)
                PassInput.Password = string.Empty;
            else Input.Text = string.Empty;
        }

        // 删一位
        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            if (_using_password)
            {
                // Pressing back on an empty box leaves it empty.
                if (PassInput.Password.Length > 0)
                    PassInput.Password = PassInput.Password.Substring(0, PassInput.Password.Length - 1);
                else PassInput.Password = string.Empty;
            }
            else if (Input.Text.Length > 0) Input.Text = Input.Text.Substring(0, Input.Text.Length - 1);
            else Input.Text = string.Empty;
        }

        // 取消按钮
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Cancel != null) Cancel.Invoke(this, null);
        }

        // 加载完成时获取焦点
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }
    }
}
