/*
 * Reports application start as a startup action, carrying the application version, user locale,
 * application locale and OS version as plain strings. Each getter returns null when its entry is
 * absent. SendAction sends them as data_version, data_user_locale, data_app_locale and
 * data_os_version, skipping null values.
 */
namespace LanviRo.Services.Statistics
{
  public class StartupAction : StatisticsAction
  {
    private const string ActionName = "startup";
    internal override string Name
    {
      get
      {
        return ActionName;
      }
    }
    public string ApplicationVersion
    {
      get
      {
        return ParamaterData.ContainsKey("version") ? ParamaterData["version"] : null;
      }
      set
      {
        ParamaterData["version"] = value;
      }
    }
    public string UserLocale
    {
      get
      {
        return ParamaterData.ContainsKey("user-locale") ? ParamaterData["user-locale"] : null;
      }
      set
      {
        ParamaterData["user-locale"] = value;
      }
    }
    public string AppLocale
    {
      get
      {
        return ParamaterData.ContainsKey("app-locale") ? ParamaterData["app-locale"] : null;
      }
      set
      {
        ParamaterData["app-locale"] = value;
      }
    }
    public string OSVersion
    {
      get
      {
        return ParamaterData.ContainsKey("os-version") ? ParamaterData["os-version"] : null;
      }
      set
      {
        ParamaterData["os-version"] = value;
      }
    }
  }
}
