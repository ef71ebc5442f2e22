/*
 * Lets the user edit the default connection string and saves it into the executable's config file.
 * When the entry is missing, it is created with the SqlClient provider.
 */
using System.Configuration;
using System.Windows;
using QueuingSystemSDK;

namespace TicketClient.WPF
{
    /// <summary>
    /// 编辑并保存程序配置文件中默认库（default）的连接字符串
    /// </summary>
    public partial class DBConfig : Window
    {
        public DBConfig()
        {
            InitializeComponent();
            TxtConnection.Text = DbHelperSQL.GetConnectionString();
        }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            ConnectionStringSettings settings = config.ConnectionStrings.ConnectionStrings["default"];
            if (settings == null)
            {
                settings = new ConnectionStringSettings("default", TxtConnection.Text, "System.Data.SqlClient");
                config.ConnectionStrings.ConnectionStrings.Add(settings);
            }
            else
            {
                settings.ConnectionString = TxtConnection.Text;
            }
            // Modified saves only changed settings. RefreshSection drops the cached section, so
            // later ConfigurationManager reads in this process see the new string.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("connectionStrings");
            DialogResult = true;
        }
    }
}
