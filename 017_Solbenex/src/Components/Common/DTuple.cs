namespace Solbenex.Components.Common
{
	/// <summary>
	/// One value carried as an item of an observable result list.
	/// </summary>
	public class DTuple<T>
	{
		public DTuple(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}

	/// <summary>
	/// Two values carried together as an item of an observable result list.
	/// </summary>
	public class DTuple<T1, T2>
	{
		public DTuple(T1 value1, T2 value2)
		{
			Value1 = value1;
			Value2 = value2;
		}

		public T1 Value1 { get; private set; }

		public T2 Value2 { get; private set; }
	}

	/// <summary>
	/// Three values carried together as an item of an observable result list.
	/// </summary>
	public class DTuple<T1, T2, T3>
	{
		public DTuple(T1 value1, T2 value2, T3 value3)
		{
			Value1 = value1;
			Value2 = value2;
			Value3 = value3;
		}

		public T1 Value1 { get; private set; }

		public T2 Value2 { get; private set; }

		public T3 Value3 { get; private set; }
	}
}
