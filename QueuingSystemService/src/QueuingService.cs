/*
 * Hosts three endpoints as one Windows service. OnStart configures log4net, starts the WebSocket
 * server that it publishes through the static WebSocket property, then opens the SOAP and JSON WCF
 * hosts. OnStop closes them in reverse order. StartConsole and StopConsole give the console entry
 * point the same lifecycle.
 */
using log4net;
using QueuingSystemWCFService;
using System;
using System.ServiceModel;
using System.ServiceProcess;

namespace QueuingSystemService
{
    /// <summary>
    /// 排队系统服务：SOAP 服务 WCFService、JSON 服务 JsonService（App.config 中的地址）与 WebSocket 服务
    /// </summary>
    public class QueuingService : ServiceBase
    {
        private static ILog logger = LogManager.GetLogger(typeof(QueuingService));

        /// <summary>
        /// 运行中的 WebSocket 服务（消息队列推送、LED 文字）
        /// </summary>
        public static WebSocketInstance WebSocket { get; private set; }

        private ServiceHost wcfHost;
        private ServiceHost jsonHost;

        public QueuingService()
        {
            ServiceName = "QueuingSystemService";
        }

        protected override void OnStart(string[] args)
        {
            log4net.Config.XmlConfigurator.Configure();
            WebSocket = new WebSocketInstance();
            WebSocket.Start();

            wcfHost = new ServiceHost(typeof(WCFService));
            wcfHost.Open();

            jsonHost = new ServiceHost(typeof(JsonService));
            // Each JSON endpoint gets WrappedJsonBehavior before Open, because endpoint behaviors
            // are applied when the host opens.
            foreach (var endpoint in jsonHost.Description.Endpoints)
            {
                endpoint.Behaviors.Add(new WrappedJsonBehavior());
            }
            jsonHost.Open();
            logger.Info("QueuingSystemService started");
        }

        protected override void OnStop()
        {
            // The null-conditional calls let OnStop run even when OnStart failed before a host was
            // created.
            jsonHost?.Close();
            wcfHost?.Close();
            WebSocket?.Stop();
            logger.Info("QueuingSystemService stopped");
        }

        public void StartConsole()
        {
            OnStart(new string[0]);
        }

        public void StopConsole()
        {
            OnStop();
        }
    }
}
