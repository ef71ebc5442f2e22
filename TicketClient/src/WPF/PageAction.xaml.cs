/*
 * Passes the keypad's code to the view model. OK sends it to ExchangeCommand and Cancel runs
 * BackCommand, and both handlers clear the keypad before running the command.
 */
using System;
using System.Windows.Controls;

namespace TicketClient.WPF
{
    /// <summary>
    /// 动作选择页；换领时在此输入预约码
    /// </summary>
    public partial class PageAction : Page
    {
        public PageAction()
        {
            InitializeComponent();
            CodeKeyboard.OK += CodeKeyboard_OK;
            CodeKeyboard.Cancel += CodeKeyboard_Cancel;
        }

        private void CodeKeyboard_OK(object sender, EventArgs e)
        {
            // Requires DataContext to be a MainViewModel; otherwise model is null and the Execute
            // call below throws NullReferenceException.
            MainViewModel model = this.DataContext as MainViewModel;
            // The value is read into a local before the keypad is cleared.
            string code = CodeKeyboard.Value;
            CodeKeyboard.Clear();
            model.ExchangeCommand.Execute(code);
        }

        private void CodeKeyboard_Cancel(object sender, EventArgs e)
        {
            CodeKeyboard.Clear();
            (this.DataContext as MainViewModel).BackCommand.Execute(null);
        }
    }
}
