namespace TicketClient.WPF
{
    /// <summary>
    /// Stages of serving one kiosk customer; members have no explicit values, so order sets them.
    /// </summary>
    public enum StepsMode
    {
        // 等待
        Waiting,
        // 读卡
        CardReading,
        // 检查核实
        Checking,
        // 制票
        TicketMaking,
        // 交换
        Exchangeing,
        SelectAction
    }

    /// <summary>
    /// Kiosk operating mode: normal or ZhaJi.
    /// </summary>
    public enum WorkModes
    {
        // 普通模式。
        Normal,
        // 扎集模式。
        ZhaJi
    }
}
