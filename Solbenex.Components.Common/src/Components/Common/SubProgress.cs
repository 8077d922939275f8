namespace Solbenex.Components.Common
{
	/// <summary>
	/// Maps the progress of one step (0 to 1) onto its share [start, end] of the parent's progress,
	/// so a step that ends at 1 reports end to the parent. Without a parent nothing is reported.
	/// </summary>
	public class SubProgress
	{
		private readonly ProgressDelegate parent;
		private readonly double start;
		private readonly double end;

		public SubProgress(ProgressDelegate parent, double start, double end)
		{
			this.parent = parent;
			this.start = start;
			this.end = end;
		}

		public ProgressDelegate OnProgress
		{
			get { return Report; }
		}

		private void Report(double percentComplete)
		{
			if (parent != null)
			{
				parent(start + percentComplete * (end - start));
			}
		}
	}

	/// <summary>
	/// Splits the parent's progress into count equal steps. Create hands out the next step;
	/// CreateStationary reports the position reached so far without taking a step, for work that
	/// has no share of its own.
	/// </summary>
	public class SubProgressFactory
	{
		private readonly ProgressDelegate parent;
		private readonly int count;
		private int index;

		public SubProgressFactory(ProgressDelegate parent, int count)
		{
			this.parent = parent;
			this.count = count;
		}

		public SubProgress Create()
		{
			SubProgress subProgress = new SubProgress(parent, Position(index), Position(index + 1));
			++index;
			return subProgress;
		}

		public SubProgress CreateStationary()
		{
			double position = Position(index);
			return new SubProgress(parent, position, position);
		}

		private double Position(int step)
		{
			if (count <= 0)
			{
				return 0.0;
			}
			return System.Math.Min(step, count) / (double)count;
		}
	}
}
