/*
 * Declares ticket status, ticket kind and window status codes, with each ticket status attached to
 * a Chinese display text through EnumDescription.
 */
using System;

namespace QueuingSystemSDK
{
    public enum ticket_status
    {
        [EnumDescription("正在等候")]
        waiting = 0,
        [EnumDescription("未换领")]
        unchange = 1,
        [EnumDescription("已换领")]
        changed = 2,
        [EnumDescription("正在呼叫")]
        calling = 3,
        [EnumDescription("正在办理")]
        dealing = 4,
        [EnumDescription("完成")]
        complete = 5,
        [EnumDescription("弃号")]
        abandoned = 6,
        [EnumDescription("换领超时")]
        timeout = 7,
        [EnumDescription("换领作废")]
        canceled = 8
    }

    public enum ticket_type
    {
        normal = 0,
        exchange = 1,
        book = 2
    }

    [Serializable]
    public enum WindowStatus
    {
        Unknown = 0,
        /// <summary>
        /// OnLine, OffLine and Paused take implicit values 1, 2 and 3 after Unknown = 0.
        /// </summary>
        OnLine,
        OffLine,
        Paused
    }
}
