/*
 * Stores a frame rate as a whole number of Time ticks per frame, built from frames per second or
 * from a tick count. Rates near 29.97, 23.976 and 59.94 map to precomputed tick counts, and other
 * rates are rounded to whole frames per second. Equality, hashing and ordering compare only
 * TicksPerFrame.
 */
using System;

namespace Solbenex.Components.Common
{
	[Serializable]
	public struct FrameRate : System.IComparable
	{
		private static long s25_tpf = Solbenex.Components.Common.Time.OneSecond / 25;
		/// <summary>
		/// Round absorbs double error; with OneSecond at 17,640,000 the exact result is 17,640,000
		/// × 1001 / 30000 = 588,588 (23.976 gives 735,735 and 59.94 gives 294,294).
		/// </summary>
		private static long s29_97_tpf = (long)System.Math.Round(Time.OneSecond / (30.0 * 1000.0/1001.0));
		private static long s23_976_tpf = (long)System.Math.Round(Time.OneSecond / (24.0 * 1000.0 / 1001.0));
		private static long s59_94_tpf = (long)System.Math.Round(Time.OneSecond / (60.0 * 1000.0 / 1001.0));
		private static double sSlop = 0.001;

		public long TicksPerFrame;		

		public FrameRate(double framesPerSecond)
		{
			TicksPerFrame = 0;

			// Convert.ToInt64 rounds to nearest, so 29.97 becomes 30 here; a rate that rounds to
			// zero or below leaves TicksPerFrame at 0.
			long framesPerSecondInt = System.Convert.ToInt64(framesPerSecond);

			if (framesPerSecondInt > 0)
			{
				if (ApproximatelyEquals(framesPerSecond, 29.97))
				{
					TicksPerFrame = s29_97_tpf;
				}
				else if (ApproximatelyEquals(framesPerSecond, 23.976))
				{
					TicksPerFrame = s23_976_tpf;
				}
				else if (ApproximatelyEquals(framesPerSecond, 59.94))
				{
					TicksPerFrame = s59_94_tpf;
				}
				else
				{
					// Other rates use the rounded whole value: 30.4 gives 17,640,000 / 30 =
					// 588,000 ticks.
					TicksPerFrame = Solbenex.Components.Common.Time.OneSecond / framesPerSecondInt;
				}
			}
		}

		public FrameRate(long ticksPerFrame)
		{
			TicksPerFrame = ticksPerFrame;
		}

		public double FramesPerSecond
		{
			get
			{
				return (double)Solbenex.Components.Common.Time.OneSecond / (double)TicksPerFrame;
			}
		}

		public static implicit operator FrameRate(double framesPerSecond)
		{
			return new FrameRate(framesPerSecond);
		}

		public static implicit operator FrameRate(long ticksPerFrame)
		{
			return new FrameRate(ticksPerFrame);
		}

		public static bool operator ==(FrameRate lhs, FrameRate rhs)
		{
			return lhs.TicksPerFrame == rhs.TicksPerFrame;
		}

		public static bool operator !=(FrameRate lhs, FrameRate rhs)
		{
			return !(lhs == rhs);
		}

		public override bool Equals(object obj)
		{
			if (obj is FrameRate == false)
			{
				return false;
			}
			else
			{
				return this == (FrameRate)obj;
			}
		}

		public override int GetHashCode()
		{
			return (int)TicksPerFrame;
		}

		public static FrameRate NTSC { get { return s29_97_tpf; } }
		public static FrameRate PAL { get { return s25_tpf; } }

		/// <summary>
		/// A larger TicksPerFrame sorts first, so a sort orders by ascending frames per second; obj
		/// must be a boxed FrameRate or the cast throws.
		/// </summary>
		public int CompareTo(object obj)
		{
			int rtnValue = 0;
			FrameRate fr = (FrameRate)obj;

			if (this.TicksPerFrame == fr.TicksPerFrame)
			{
				rtnValue = 0;
			}
			else if (this.TicksPerFrame > fr.TicksPerFrame)
			{
				rtnValue = -1;
			}
			else  // this.TicksPerFrame < fr.TicksPerFrame
			{
				rtnValue = 1;
			}

			return rtnValue;
		}

		/// <summary>
		/// True when rhs lies strictly within sSlop (0.001) of lhs.
		/// </summary>
		private static bool ApproximatelyEquals(double lhs, double rhs)
		{
			return (rhs > lhs - sSlop && rhs < lhs + sSlop);
		}
	}
}
