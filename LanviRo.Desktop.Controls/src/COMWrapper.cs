/*
 * Holds one COM object and, when disposed explicitly, releases it through COMUtil.SafeRelease and
 * drops the reference, so a using block bounds the object's lifetime.
 */
using MediaFoundation.EVR;
using MediaFoundation.Misc;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
	public class COMWrapper : DisposableBase
	{
		private object obj;
		public COMWrapper(object obj)
		{
			this.obj = obj;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				COMUtil.SafeRelease(obj);
				obj = null;
			}
		}
	}
}
