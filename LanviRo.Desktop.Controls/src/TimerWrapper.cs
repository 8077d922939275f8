/*
 * Redeclares Timer's AutoReset, Enabled and Interval as new members that forward to the base
 * class, so the timer can satisfy ITimer.
 */
using System.Timers;

namespace LanviRo.Desktop.Controls
{
	public sealed class TimerWrapper: Timer, ITimer
	{
		public new bool AutoReset
		{
			get {
				return base.AutoReset;
			}
			set {
				base.AutoReset = value;
			}
		}

		public new bool Enabled
		{
			get {
				return base.Enabled;
			}
			set {
				base.Enabled = value;
			}
		}

		public new double Interval
		{
			get {
				return base.Interval;
			}
			set {
				base.Interval = value;
			}
		}
	}
}
