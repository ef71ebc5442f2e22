namespace TicketClient.WPF
{
    /// <summary>
    /// Business category for the ticket request.
    /// </summary>
    public enum BizType
    {
        Personal,   // 个人
        Enterprise, // 企业
        Agent       // 代办
    }

    public enum ActionMode
    {
        None, // 无
        Normal,  // 正常
        Default, // 默认
        Exchange, // 置换
        Special,  // 特殊
        Delegater,  // 代办
        /// <summary>
        /// Pass marks a visit that clears without joining a queue.
        /// </summary>
        Pass        // 不排队过关
    }

    public enum RealNameMode
    {
        Normal,
        RealName
    }
}
