/*
 * Stores the four values passed to the constructor unchanged and returns them through read-only
 * properties.
 */
namespace Solbenex.Components.SystemInformation.Windows
{
	internal class AutoPlayDefault : IAutoPlayDefault
	{
		protected string _Vendor;
		protected string _Product;
		protected AutoPlayEvent _Event;
		protected ISoftware _Handler;

		/// <summary>
		/// No argument is checked, so null strings or a null handler pass straight through to the
		/// getters.
		/// </summary>
		public AutoPlayDefault( string vendor, string product, AutoPlayEvent autoPlayEvent, ISoftware handler )
		{
			_Vendor = vendor;
			_Product = product;
			_Event = autoPlayEvent;
			_Handler = handler;
		}

		public string Vendor
		{
			get { return _Vendor; }
		}

		public string Product
		{
			get { return _Product; }
		}

		public AutoPlayEvent Event
		{
			get { return _Event; }
		}

		public ISoftware Handler
		{
			get { return _Handler; }
		}
	}
}
