using System.Xml.Serialization;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// One value carried as an item of an observable result list.
	/// </summary>
	public class DTuple<T>
	{
		// For XmlSerializer (SyncResult.Dump), which writes a tuple without its values.
		private DTuple()
		{
		}

		public DTuple(T value)
		{
			Value = value;
		}

		[XmlIgnore]
		public T Value { get; private set; }
	}

	/// <summary>
	/// Two values carried together as an item of an observable result list.
	/// </summary>
	public class DTuple<T1, T2>
	{
		// For XmlSerializer (SyncResult.Dump), which writes a tuple without its values.
		private DTuple()
		{
		}

		public DTuple(T1 value1, T2 value2)
		{
			Value1 = value1;
			Value2 = value2;
		}

		[XmlIgnore]
		public T1 Value1 { get; private set; }

		[XmlIgnore]
		public T2 Value2 { get; private set; }
	}

	/// <summary>
	/// Three values carried together as an item of an observable result list.
	/// </summary>
	public class DTuple<T1, T2, T3>
	{
		// For XmlSerializer (SyncResult.Dump), which writes a tuple without its values.
		private DTuple()
		{
		}

		public DTuple(T1 value1, T2 value2, T3 value3)
		{
			Value1 = value1;
			Value2 = value2;
			Value3 = value3;
		}

		[XmlIgnore]
		public T1 Value1 { get; private set; }

		[XmlIgnore]
		public T2 Value2 { get; private set; }

		[XmlIgnore]
		public T3 Value3 { get; private set; }
	}
}
