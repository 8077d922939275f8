/*
 * Immutable result of an update check. Its values are set once through the internal constructor by
 * ClientDataManager.ReadUpdateData, and the URL and version strings are null when the reply
 * omitted them.
 */
namespace LanviRo.Services.ClientData
{
  public class UpdateData
  {
    public bool UpdateRequired { get; private set; }
    public bool UpdateAvailable { get; private set; }
    public string ReleaseNotesURL { get; private set; }
    public string UpgraderURL { get; private set; }
    public string Version { get; private set; }

    internal UpdateData(bool updateRequired, bool updateAvailable, string releaseNotesURL, string upgraderURL, string version)
    {
      this.UpdateRequired = updateRequired;
      this.UpdateAvailable = updateAvailable;
      this.ReleaseNotesURL = releaseNotesURL;
      this.UpgraderURL = upgraderURL;
      this.Version = version;
    }
  }
}
