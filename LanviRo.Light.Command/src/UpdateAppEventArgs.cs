/*
 * Reports whether the upgrader download succeeded, and its error code or NO_ERROR_CODE when none
 * applies.
 */
using System;
namespace LanviRo.Light.Command
{
	public class UpdateAppEventArgs : EventArgs
	{
		public bool Succeeded { get; private set; }
		public int ErrorCode { get; private set; }
		
		public UpdateAppEventArgs (bool succeeded, int errorCode)
		{
			Succeeded = succeeded;
			ErrorCode = errorCode;
		}
	}
}
