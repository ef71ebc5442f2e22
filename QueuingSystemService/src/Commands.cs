using SuperWebSocket;

namespace QueuingSystemService
{
    /// <summary>
    /// topic 为空的 WebSocket 指令；订阅与提交的主题在 data 中，频道在 channel 中
    /// </summary>
    public static class DefaultCommands
    {
        /// <summary>
        /// 订阅主题-频道，并载入其未消费的消息
        /// </summary>
        public static void subscribe(WebSocketSession session, WsMessage message)
        {
            QueuingService.WebSocket.BindSessionKey(session, message.data, message.channel);
            QueuingService.WebSocket.LoadNotifications(message.data, message.channel);
        }

        /// <summary>
        /// 提交推送的消息，以便推送该主题-频道的下一条
        /// </summary>
        public static void commit(WebSocketSession session, WsMessage message)
        {
            if (MsgQueueInstance.Commit(message.guid) > 0)
            {
                QueuingService.WebSocket.ClearPushCache(message.data, message.channel);
            }
        }
    }

    /// <summary>
    /// topic 为 "rank" 的指令
    /// </summary>
    public static class RankCommands
    {
    }

    /// <summary>
    /// topic 为 "rank_report" 的指令
    /// </summary>
    public static class RankReportCommands
    {
    }
}
