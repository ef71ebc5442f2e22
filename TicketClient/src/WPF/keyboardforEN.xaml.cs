/*
 * Provides an on-screen keyboard control that reports through the OK, Cancel and Press events
 * instead of closing itself. Button presses append to Input up to MaxLength. A placeholder text
 * control is shown in place of Input while the text is cleared. An optional DispatcherTimer
 * started by AutoCancel raises Cancel after a delay. A key press or OK stops that countdown, and
 * it only runs again after another AutoCancel call.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TicketClient.WPF
{
    /// <summary>
    /// keyboardForEN.xaml 的交互逻辑
    /// </summary>
    public partial class keyboardForEN : UserControl
    {
        public event EventHandler OK;
        public event EventHandler Cancel;
        public event EventHandler Press;
        /// <summary>
        /// Starts at 20 and caps button appends; Input.MaxLength follows it only after the
        /// MaxLength property is assigned.
        /// </summary>
        int _maxLength = 20;
        public int MaxLength { get { return _maxLength; } set { _maxLength = value; Input.MaxLength = value; } }
        System.Windows.Threading.DispatcherTimer AutoCloser;
        public keyboardForEN()
        {
            InitializeComponent();
        }
        #region PlaceHolder的支持代码
        public static readonly DependencyProperty PlaceHolderProperty = DependencyProperty.Register("PlaceHolder", typeof(string), typeof(keyboardForEN), new PropertyMetadata(""));
        public string PlaceHolder
        {
            get
            {
                return GetValue(PlaceHolderProperty) as string;
            }
            set
            {
                SetValue(PlaceHolderProperty, value);
                // Only this CLR setter copies the value into PlaceHolderTextControl; values that
                // reach the property through bindings, styles or SetValue skip it.
                PlaceHolderTextControl.Text = value;
            }
        }
        #endregion

        /// <summary>
        /// The first call creates the timer and hooks Tick once. Later calls only change the
        /// interval and restart it. The timer stops on its tick, so Cancel is raised once.
        /// </summary>
        public void AutoCancel(int seconds)
        {
            if (AutoCloser == null)
            {
                this.AutoCloser = new System.Windows.Threading.DispatcherTimer();
                this.AutoCloser.Interval = TimeSpan.FromSeconds(seconds);
                AutoCloser.Tick += (object sender, EventArgs e) =>
                {
                    //调用cancel
                    AutoCloser.Stop();
                    // DispatcherTimer ticks on the UI thread, so the cancel handler is called
                    // directly; it raises Cancel with this control as sender.
                    ButtonCancel_Click(sender, null);
                };
                AutoCloser.Start();
            }
            else
            {
                this.AutoCloser.Interval = TimeSpan.FromSeconds(seconds);
                AutoCloser.Start();
            }
        }
        private void Number_Click(object sender, RoutedEventArgs e)
        {
            // Any key press ends the auto-cancel countdown, while Back and Clear leave it running.
            if (AutoCloser != null)
            {
                this.AutoCloser.Stop();
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                string number = (string)((Button)sender).Content;
                Input.Visibility = System.Windows.Visibility.Visible;
                PlaceHolderTextControl.Visibility = System.Windows.Visibility.Hidden;
                if (Input.Text.Length < this._maxLength)
                {
                    Input.Text += number;
                }
                if (this.Press != null)
                {
                    // Press is raised inside the deferred action, after the text has changed, with
                    // null event args.
                    this.Press(this, null);
                }
            }));
        }

        /// <summary>
        /// 点击OK按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            if (AutoCloser != null)
            {
                this.AutoCloser.Stop();
            }

            // OK stops the countdown but keeps the text, so the OK handler can read Value.
            if (this.OK != null)
            {
                this.OK(this, null);
            }
        }
        public string Value
        {
            get
            {
                return Input.Text;
            }            
        }
        /// <summary>
        /// Unlike Clear, this also raises Press so listeners see the emptied value.
        /// </summary>
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            Input.Text = string.Empty;
            Input.Visibility = System.Windows.Visibility.Hidden;
            PlaceHolderTextControl.Visibility = System.Windows.Visibility.Visible;
            if (this.Press != null)
            {
                this.Press(this, null);
            }
        }
         /// <summary>
         /// Resets the text and the placeholder without raising Press or touching the auto-cancel
         /// timer.
         /// </summary>
         public void Clear()
        {
            Input.Text = string.Empty;
            Input.Visibility = System.Windows.Visibility.Hidden;
            PlaceHolderTextControl.Visibility = System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// Deleting the last character leaves Input visible and the placeholder hidden; only a Back
        /// press on text that is already empty switches them.
        /// </summary>
        private void ButtonBack_Click(object sender, RoutedEventArgs e)
        {
            if (Input.Text.Length > 0)
            {
                Input.Text = Input.Text.Substring(0, Input.Text.Length - 1);
            }
            else
            {
                Input.Text = string.Empty;
                Input.Visibility = System.Windows.Visibility.Hidden;
                PlaceHolderTextControl.Visibility = System.Windows.Visibility.Visible;
            }
            if (this.Press != null)
            {
                this.Press(this, null);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.Cancel != null)
            {
                this.Cancel(this, null);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }
    }
}
