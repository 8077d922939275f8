/*
 * Holds a time as a signed tick count at 17,640,000 ticks per second, which is exactly 400 ticks
 * per 44,100 Hz sample, and converts to and from seconds while comparing by ticks alone.
 */
using System;

namespace Solbenex.Components.Common
{
	[Serializable]
	public struct Time
	{
		public long Ticks;

		public Time(double seconds)
		{
			// The cast truncates toward zero: 0.5 s gives 8,820,000 ticks.
			Ticks = (long)(OneSecond * seconds);
		}

		public Time(long ticks)
		{
			Ticks = ticks;
		}

		public double Seconds
		{
			get
			{
				return (double)Ticks / (double)OneSecond;
			}

			set
			{
				Ticks = (long)(value * OneSecond);
			}
		}

		public static long OneSecond
		{
			get
			{
				return (long)(44100 * 400);
			}
		}

		/// <summary>
		/// An integer argument picks the long conversion, so Time t = 1 means one tick while 1.0
		/// means one second.
		/// </summary>
		public static implicit operator Time(double seconds)
		{
			return new Time(seconds);
		}

		public static implicit operator Time(long ticks)
		{
			return new Time(ticks);
		}

		public static bool operator <(Time lhs, Time rhs)
		{
			return lhs.Ticks < rhs.Ticks;
		}

		public static bool operator >(Time lhs, Time rhs)
		{
			return lhs.Ticks > rhs.Ticks;
		}

		public static bool operator ==(Time lhs, Time rhs)
		{
			return lhs.Ticks == rhs.Ticks;
		}

		public static bool operator !=(Time lhs, Time rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			if (obj is Time == false)
			{
				return false;
			}
			else
			{
				return this == (Time)obj;
			}
		}

		public override int GetHashCode()
		{
			return (int)Ticks;
		}
	}
}
