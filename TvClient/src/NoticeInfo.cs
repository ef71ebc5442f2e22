using QueuingSystemSDK;

namespace TvClient.WPF {
  /// <summary>
  /// One row of the screen's ticket list, from a ticket of json/TVStatus.
  /// </summary>
  public class NoticeInfo {
    public string TKT_ID { get; set; }
    public string WIN_NAME { get; set; }
    public string BIZ_NAME { get; set; }
    public ticket_status STATUS { get; set; }
  }
}
