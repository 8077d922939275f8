/*
 * Event data pairing the device a sync failed on with an error message; both are set once in the
 * constructor and exposed only through getters.
 */
using System;

namespace LanviRo.Model.Interfaces
{
	public class SyncErrorEventArgs : EventArgs
	{
        private IDevice device;
        private string errorMessage;

        public SyncErrorEventArgs(IDevice device, string errorMessage)
            : base()
        {
            this.device = device;
            this.errorMessage = errorMessage;
        }

        public IDevice Device
        {
            get
            {
                return device;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
        }
	}
}
