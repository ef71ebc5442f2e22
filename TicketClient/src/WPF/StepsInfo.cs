/*
 * Two plain data holders: ActionInfo pairs an ActionMode with a button name, and StepsInfo pairs a
 * StepsMode with a page name.
 */
namespace TicketClient.WPF
{
    /// <summary>
    /// 取号的一个动作（页面上的一个按钮）
    /// </summary>
    public class ActionInfo
    {
        public ActionMode Mode { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 一个步骤及显示它的页（PageWait、PageAction、PageIDCard、PageRealName、PageBiz）
    /// </summary>
    public class StepsInfo
    {
        public StepsMode Mode { get; set; }
        public string PageName { get; set; }
    }
}
