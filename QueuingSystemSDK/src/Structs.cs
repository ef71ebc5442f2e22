/*
 * Declares a state-change callback type and serializable service kinds numbered from 1.
 */
using System;

namespace QueuingSystemSDK
{
    //委托定义
    public delegate void StateChangedHandle(object sender, FrameMode e);

    [Serializable]
    public enum ServiceType
    {
        Audio = 1,
        LedWin=2,
        LedZH=3,
        LedSync=4,
        MQ=5
    }

}
