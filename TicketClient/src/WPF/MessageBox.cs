/*
 * Wraps the WPF message box as a one-button notice and a yes/no question. Passing topmost selects
 * DefaultDesktopOnly; otherwise no options are set.
 */
using System.Windows;

namespace TicketClient.WPF
{
    /// <summary>
    /// 取号端的提示框；topmost 为 true 时显示在全屏置顶的主窗口之上
    /// </summary>
    public static class MessageBox
    {
        private static MessageBoxOptions Options(bool topmost)
        {
            return topmost ? MessageBoxOptions.DefaultDesktopOnly : MessageBoxOptions.None;
        }

        public static void Show(string title, string message, bool topmost)
        {
            System.Windows.MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK, Options(topmost));
        }

        public static bool Confirm(string title, string message, bool topmost)
        {
            // The default button is No, so pressing Enter refuses; only an explicit Yes returns
            // true.
            return System.Windows.MessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No, Options(topmost)) == MessageBoxResult.Yes;
        }
    }
}
