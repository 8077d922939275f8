/*
 * Statistics actions describing device events. DeviceAction stores the device name and USB/adapter
 * ids as string entries in the inherited ParamaterData. DeviceSyncedActionBase adds per-media file
 * counts stored as decimal strings, and the four concrete classes differ only in the action Name
 * sent to the server. StatisticsManager.SendAction turns each entry key into a data_ parameter,
 * e.g. product-id into data_product_id.
 */
namespace LanviRo.Services.Statistics
{
  public abstract class DeviceAction : StatisticsAction
  {
    /// <summary>
    /// DMAP:msts
    /// </summary>
    public string DeviceName
    {
      get
      {
        // Returns null when unset; a null value is also skipped when the action is sent.
        return ParamaterData.ContainsKey("name") ? ParamaterData["name"] : null;
      }
      set
      {
        ParamaterData["name"] = value;
      }
    }

    /// <summary>
    /// USB ProductID
    /// EG: 0x1261 - iPod classic 120GB
    /// </summary>
    public string ProductId
    {
      get
      {
        return ParamaterData.ContainsKey("product-id") ? ParamaterData["product-id"] : null;
      }
      set
      {
        ParamaterData["product-id"] = value;
      }
    }

    /// <summary>
    /// USB Vender ID
    /// EG: 0x05ac - Apple
    /// </summary>
    public string VenderId
    {
      get
      {
        return ParamaterData.ContainsKey("vendor-id") ? ParamaterData["vendor-id"] : null;
      }
      set
      {
        ParamaterData["vendor-id"] = value;
      }
    }

    /// <summary>
    /// EG: 10fb, 476e, 4807, b26b, efff
    /// </summary>
    public string AdapterId
    {
      get
      {
        return ParamaterData.ContainsKey("adapter-id") ? ParamaterData["adapter-id"] : null;
      }
      set
      {
        ParamaterData["adapter-id"] = value;
      }
    }
  }

  public abstract class DeviceSyncedActionBase : DeviceAction
  {
    public long FileCount
    {
      // Counts are stored as text, and an absent or null entry reads as 0. long.Parse throws if
      // the entry holds anything other than a whole number. Example: setting 42 stores "42", and
      // reading it back yields 42.
      get
      {
        return (ParamaterData.ContainsKey("count") && ParamaterData["count"] != null) ?
          long.Parse(ParamaterData["count"]) : 0;
      }
      set
      {
        ParamaterData["count"] = value.ToString();
      }
    }
    public long AudioFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("audiocount") && ParamaterData["audiocount"] != null) ?
          long.Parse(ParamaterData["audiocount"]) : 0;
      }
      set
      {
        ParamaterData["audiocount"] = value.ToString();
      }
    }
    public long VideoFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("videocount") && ParamaterData["videocount"] != null) ?
          long.Parse(ParamaterData["videocount"]) : 0;
      }
      set
      {
        ParamaterData["videocount"] = value.ToString();
      }
    }
    public long ImageFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("imagecount") && ParamaterData["imagecount"] != null) ?
          long.Parse(ParamaterData["imagecount"]) : 0;
      }
      set
      {
        ParamaterData["imagecount"] = value.ToString();
      }
    }
    public long PodcastFileCount
    {
      get
      {
        return (ParamaterData.ContainsKey("podcastcount") && ParamaterData["podcastcount"] != null) ?
          long.Parse(ParamaterData["podcastcount"]) : 0;
      }
      set
      {
        ParamaterData["podcastcount"] = value.ToString();
      }
    }
  }

  public class DeviceDNDAction : DeviceSyncedActionBase
  {
    /// <summary>
    /// Sent as the action parameter. This class shares its field keys with DeviceSyncedAction, so
    /// the two differ on the wire only by this name.
    /// </summary>
    internal override string Name
    {
      get
      {
        return "device-dnd";
      }
    }
  }

  public class DeviceSyncedAction : DeviceSyncedActionBase
  {
    internal override string Name
    {
      get
      {
        return "device-synced";
      }
    }
  }

  /// <summary>
  /// Carries only the DeviceAction fields, without counts.
  /// </summary>
  public class DeviceMountedAction : DeviceAction
  {
    internal override string Name
    {
      get
      {
        return "device-mounted";
      }
    }
  }

  public class DeviceInstructionsAction : DeviceAction
  {
    internal override string Name
    {
      get
      {
        return "device-instructions";
      }
    }
  }
}
