using System.Windows;

namespace TicketClient
{
    /// <summary>
    /// App.xaml 的交互逻辑：日志按 App.config 的 log4net 节配置
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            log4net.Config.XmlConfigurator.Configure();
            base.OnStartup(e);
        }
    }
}
