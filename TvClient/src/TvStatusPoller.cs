using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using QueuingSystemSDK;

namespace TvClient.WPF {
  /// <summary>
  /// Reads GET json/TVStatus from QueuingSystemService and fills the view model. Holds no WPF type:
  /// the images named in the returned config are loaded by MainForm.
  /// </summary>
  public class TvStatusPoller {
    private readonly string url;

    public TvStatusPoller(string serviceAddress) {
      url = serviceAddress.TrimEnd('/') + "/json/TVStatus";
    }

    public TvStatus Refresh(MainFormVM vm) {
      string json;
      using (var client = new WebClient { Encoding = Encoding.UTF8 }) {
        json = client.DownloadString(url);
      }
      var reply = JsonUtils.JsonDeserialize<Reply>(json);
      if (reply.code != 200) {
        throw new Exception(reply.message);
      }
      var status = JsonUtils.JsonDeserialize<TvStatus>(reply.data);
      var config = status.CONFIG;
      vm.Title = config.TV_CLIENT_TITLE;
      vm.TV_CLIENT_NUMS = config.TV_CLIENT_NUMS;
      vm.TV_CLIENT_SHUTDOWN = config.TV_CLIENT_SHUTDOWN ?? string.Empty;
      vm.TV_CLIENT_VIDEO = config.TV_CLIENT_VIDEO ?? string.Empty;
      vm.TV_CLIENT_VOLUME = config.TV_CLIENT_VOLUME;
      vm.IsShowDate = config.TV_CLIENT_DATE_SHOW == "1";
      vm.IsShowLogo = config.TV_CLIENT_LOGO_SHOW == "1" && !string.IsNullOrEmpty(config.TV_CLIENT_LOGO);
      vm.HasHeadADImage = config.TV_CLIENT_HEAD_SHOW == "1" && !string.IsNullOrEmpty(config.TV_CLIENT_HEAD_AD);
      vm.HasFootADImage = !string.IsNullOrEmpty(config.TICKET_UI_FOOT_AD);
      // Called and served tickets first, then the waiting ones, then the abandoned ones.
      vm.WaitingTickets = status.WAITING.Concat(status.WAITING_W).Concat(status.WAITING_M)
        .Select(t => new NoticeInfo {
          TKT_ID = t.TKT_ID,
          WIN_NAME = t.win == null ? null : t.win.NAME,
          BIZ_NAME = t.biz == null ? null : t.biz.NAME,
          STATUS = (ticket_status)t.STATUS.GetValueOrDefault()
        }).ToList();
      vm.DateLabelContent = status.NOW.ToString("yyyy-MM-dd dddd");
      vm.TimeLabelContent = status.NOW.ToString("HH:mm:ss");
      return status;
    }

    /// <summary>
    /// The service's JsonResult: code 200 with the status as JSON text in data, or -1 and a message.
    /// </summary>
    private class Reply {
      public int code { get; set; }
      public string message { get; set; }
      public string data { get; set; }
    }
  }

  public class TvStatus {
    public TvConfig CONFIG { get; set; }
    public List<ticket> WAITING_W { get; set; }
    public List<ticket> WAITING { get; set; }
    public List<ticket> WAITING_M { get; set; }
    public DateTime NOW { get; set; }
  }

  /// <summary>
  /// The keys of JsonService.GetTvConfig the screen uses.
  /// </summary>
  public class TvConfig {
    public string TICKET_UI_FOOT_AD { get; set; }
    public int TV_CLIENT_NUMS { get; set; }
    public string TV_CLIENT_SHUTDOWN { get; set; }
    public string TV_CLIENT_TITLE { get; set; }
    public string TV_CLIENT_VIDEO { get; set; }
    public int TV_CLIENT_VOLUME { get; set; }
    public string TV_CLIENT_HEAD_AD { get; set; }
    public string TV_CLIENT_HEAD_SHOW { get; set; }
    public string TV_CLIENT_LOGO { get; set; }
    public string TV_CLIENT_LOGO_SHOW { get; set; }
    public string TV_CLIENT_DATE_SHOW { get; set; }
  }
}
