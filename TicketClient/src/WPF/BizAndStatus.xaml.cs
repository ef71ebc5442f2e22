/*
 * Shows the businesses from business.GetList("", false) with check boxes preset from ENABLED. On
 * save, each one's ENABLED is set to 1 or 0 and stored through UpdateEnabled, then the dialog
 * closes with true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QueuingSystemSDK;

namespace TicketClient.WPF
{
    /// <summary>
    /// 业务配置：勾选的业务启用，取号页只列出启用的业务
    /// </summary>
    public partial class BizAndStatus : Window
    {
        private List<Selection> items;

        public BizAndStatus()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // data keeps the business object itself, so the save step updates that same instance.
            items = business.GetList("", false).Select(b => new Selection() { Name = b.NAME, IsSelected = b.ENABLED == 1, data = b }).ToList();
            BizItems.ItemsSource = items;
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            foreach (Selection item in items)
            {
                business biz = (business)item.data;
                biz.ENABLED = item.IsSelected ? 1 : 0;
                biz.UpdateEnabled();
            }
            DialogResult = true;
        }
    }
}
