/*
 * Holds the display state of a TV client window: a title, waiting tickets, two selection lists,
 * header and footer advertisement images with their flags, a logo, date and time label text and a
 * count. Each property reads and writes through the base class's GetValue and SetValue, keyed by a
 * lambda that names the property itself. The TV_ prefixed strings and the volume are plain fields,
 * so assigning them does not pass through SetValue.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using QueuingSystemSDK;

namespace TvClient.WPF {
  public class MainFormVM : ViewModelBase {

    /// <summary>
    /// These strings start empty rather than null, and the volume below starts at zero.
    /// </summary>
    public string TV_CLIENT_SHUTDOWN = string.Empty;
    public string TV_CLIENT_VIDEO = string.Empty;
    public string TV_MACHINE_CODE = string.Empty;
    public string TV_MACHINE_NAME = string.Empty;
    public string TV_LOCAL_IP = string.Empty;
    public double TV_CLIENT_VOLUME;

    /// <summary>
    /// Only the two selection lists get initial values, as empty lists, so code can enumerate them
    /// before any data arrives.
    /// </summary>
    public MainFormVM() {
      ShowStatus = new List<Selection>();
      ShowBizList = new List<Selection>();
    }

    /// <summary>
    /// Each getter and setter passes a lambda naming its own property, which is the key the base
    /// class accessors receive.
    /// </summary>
    public string Title {
      get { return GetValue(() => Title); }
      set { SetValue(() => Title, value); }
    }

    public List<NoticeInfo> WaitingTickets {
      get { return GetValue(() => WaitingTickets); }
      set { SetValue(() => WaitingTickets, value); }
    }

    public List<Selection> ShowBizList {
      get { return GetValue(() => ShowBizList); }
      set { SetValue(() => ShowBizList, value); }
    }

    public List<Selection> ShowStatus {
      get { return GetValue(() => ShowStatus); }
      set { SetValue(() => ShowStatus, value); }
    }

    public bool HasFootADImage {
      get { return GetValue(() => HasFootADImage); }
      set { SetValue(() => HasFootADImage, value); }
    }

    public bool IsShowDate {
      get { return GetValue(() => IsShowDate); }
      set { SetValue(() => IsShowDate, value); }
    }

    public bool IsShowLogo {
      get { return GetValue(() => IsShowLogo); }
      set { SetValue(() => IsShowLogo, value); }
    }

    public bool HasHeadADImage {
      get { return GetValue(() => HasHeadADImage); }
      set { SetValue(() => HasHeadADImage, value); }
    }

    public BitmapImage FootADImage {
      get { return GetValue(() => FootADImage); }
      set { SetValue(() => FootADImage, value); }
    }

    public BitmapImage HeadADImage {
      get { return GetValue(() => HeadADImage); }
      set { SetValue(() => HeadADImage, value); }
    }

    public BitmapImage HeadLogoImage {
      get { return GetValue(() => HeadLogoImage); }
      set { SetValue(() => HeadLogoImage, value); }
    }

    public string TimeLabelContent {
      get { return GetValue(() => TimeLabelContent); }
      set { SetValue(() => TimeLabelContent, value); }
    }

    public string DateLabelContent {
      get { return GetValue(() => DateLabelContent); }
      set { SetValue(() => DateLabelContent, value); }
    }

    /// <summary>
    /// Unlike the other TV_ members, this count is a property that goes through SetValue.
    /// </summary>
    public int TV_CLIENT_NUMS {
      get { return GetValue(() => TV_CLIENT_NUMS); }
      set { SetValue(() => TV_CLIENT_NUMS, value); }
    }
  }
}
