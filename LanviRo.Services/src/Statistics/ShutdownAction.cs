/*
 * Parameterless statistics action sent under the name shutdown.
 */
namespace LanviRo.Services.Statistics
{
  public class ShutdownAction : StatisticsAction
  {
    internal override string Name
    {
      get
      {
        return "shutdown";
      }
    }
  }
}
