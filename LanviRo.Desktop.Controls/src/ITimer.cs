/*
 * Exposes a timer's AutoReset and Enabled flags and its Interval as a double.
 */
namespace LanviRo.Desktop.Controls
{
    public interface ITimer
    {
        bool AutoReset { get; set; }
        bool Enabled { get; set; }
        double Interval { get; set; }
    }
}
