/*
 * Collects an 18-character identity number from on-screen buttons and checks it as it grows. Each
 * button press and backspace rechecks the text and writes the state ("Inputing", "OK" or "Error")
 * to the Tag of both Input and Input_visual, shaking Input_visual on an error. Only the OK button
 * forces validation of a short entry. Only a passing check closes the window with DialogResult
 * true, after which the caller reads Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TicketClient.WPF
{
    /// <summary>
    /// keyboardForIdCard.xaml 的交互逻辑
    /// </summary>
    public partial class keyboardForIdCard : Window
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
        public string Value { get { return Input.Text; } }
        public keyboardForIdCard()
        {
            InitializeComponent();
            this.MaxLength = 18;
        }
        private void Number_Click(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The button's Content must be a string; other content makes this cast throw.
                string number = (string)((Button)sender).Content; 
                // TextBox.MaxLength limits typing but not text set from code, so the length cap
                // for button appends is enforced here.
                if (Input.Text.Length < this._maxLength)
                {
                    Input.Text += number;
                }
                CheckCardId(Input.Text);
            }));
        }

        private bool CheckCardId(string str, bool forcevalidate = false)
        {
            // Text that is too short or too long is still being typed, so it is marked "Inputing"
            // without a shake, unless forcevalidate from the OK button turns it into an error.
            if (string.IsNullOrEmpty(str) || str.Length != 18)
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
                string temp_str = str.Substring(0, 17);
                string temp_checkByte = str.Substring(17);
                string checkStr = "10X98765432";
                int[] weight = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
                int checkSum = 0;
                for (int i = 0; i < temp_str.Length; ++i)
                {
                    // Each of the first 17 characters must be a digit; any other character makes
                    // Convert.ToInt32 throw and ends in the catch as an error.
                    checkSum += Convert.ToInt32(temp_str[i].ToString()) * weight[i];
                }
                checkSum %= 11;
                // The remainder picks the expected check character. For a weighted sum of 123, 123
                // % 11 = 2 and checkStr[2] is "X", so the last character must be X or x.
                if (temp_checkByte.Equals(checkStr[checkSum].ToString(), StringComparison.OrdinalIgnoreCase))//比较是否相等 大小写不敏感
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
            if (CheckCardId(Input.Text, true))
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
            CheckCardId(Input.Text);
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
