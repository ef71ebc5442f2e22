/*
 * Collects an 11-digit phone number from on-screen buttons and rechecks it after each press,
 * backspace or clear. The check writes "Inputing", "OK" or "Error" to the Tag of both Input and
 * Input_visual and shakes Input_visual on an error. The OK button forces validation and closes the
 * window with DialogResult true only when the number passes; the caller then reads Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TicketClient.WPF
{
    /// <summary>
    /// keyboardForPhone.xaml 的交互逻辑
    /// </summary>
    public partial class keyboardForPhone : Window
    {
        int _maxLength = 0;
        public int MaxLength { 
            get { return _maxLength; }
            set
            {
                _maxLength = value;
                Input.MaxLength = value;
            }
        }
        /// <summary>
        /// Setting Value does not run CheckPhone, so the tags keep their previous state until the
        /// next key press.
        /// </summary>
        public string Value { get { return Input.Text; } set { Input.Text = value; } }
        public keyboardForPhone()
        {
            InitializeComponent();
            this.MaxLength = 11;
        }
        private void Number_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                string number = (string)((Button)sender).Content;
                // TextBox.MaxLength does not stop text set from code, so this check caps button
                // appends at MaxLength, which is 11 by default.
                if (Input.Text.Length < this._maxLength)
                {
                    Input.Text += number;
                }
                CheckPhone(Input.Text);
            }));
        }


        /// <summary>
        /// Only the leading "1" and a length of exactly 11 are checked; the other characters are
        /// not tested for being digits. Null or empty input returns false.
        /// </summary>
        public static bool IsPhoneNo(string str_handset)
        {
            if (string.IsNullOrEmpty(str_handset))
            {
                return false;
            }
            if (str_handset.StartsWith("1") && str_handset.Length == 11)
            {
                return true;
            }
            else
            {
                return false;
            }
        } 

        private bool CheckPhone(string str, bool forcevalidate = false)
        {
            // While fewer than 11 characters are entered the state is "Inputing" without a shake;
            // with forcevalidate it becomes an error instead.
            if (string.IsNullOrEmpty(str) || str.Length != 11)
            {
                if (forcevalidate)
                {
                    this.Input.Tag = "Error";
                    this.Input_visual.Tag = "Error";
                    ShakeInput();
                }
                else
                {
                    this.Input.Tag = "Inputing";
                    this.Input_visual.Tag = "Inputing";
                }
                return false;
            }
            try
            {
                // At full length the only way to fail is a first character other than "1", which
                // marks an error and shakes the input.
                if (IsPhoneNo(str))
                {
                    this.Input.Tag = "OK";
                    this.Input_visual.Tag = "OK";
                    return true;
                }
                else
                {
                    this.Input.Tag = "Error";
                    this.Input_visual.Tag = "Error";
                    ShakeInput();
                    return false;
                }
            }
            catch (Exception)
            {
                this.Input.Tag = "Error";
                this.Input_visual.Tag = "Error";
                ShakeInput();
                return false;
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (CheckPhone(Input.Text, true))
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            Input.Text = string.Empty;
            CheckPhone(Input.Text);
        }

        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            if (Input.Text.Length > 0)
            {
                Input.Text = Input.Text.Substring(0, Input.Text.Length - 1);
            }
            else
            {
                Input.Text = string.Empty;
            }
            CheckPhone(Input.Text);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }

        private void ShakeInput()
        {
            // Retrieve the Storyboard resource.
            Storyboard sbd = this.FindResource("Shake") as Storyboard;
            if (sbd != null)
            {
                // Begin the animation.
                sbd.Begin(this.Input_visual);
            }
        }
    }
}
