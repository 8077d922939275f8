/*
 * Progress data for a device sync, built either as a whole-number percentage or as an analysis
 * phase; only the phase constructor sets Analyzing, so handlers use it to tell which field holds
 * the value.
 */
using System;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Model.Implementation {

	public class SyncProgressEventArgs : EventArgs {

		public IDevice Device { get; private set; }
		public Int32 PercentageComplete { get; private set; }
		public Boolean Analyzing { get; private set; }
		public AnalysisPhase AnalysisPhase { get; private set; }

		public SyncProgressEventArgs(IDevice syncingDevice, Int32 percentageComplete) {
			this.Device = syncingDevice;
			this.PercentageComplete = percentageComplete;
		}
		
		public SyncProgressEventArgs(IDevice syncingDevice, AnalysisPhase analysisPhase) {
			this.Device = syncingDevice;
			this.AnalysisPhase = analysisPhase;
			this.Analyzing = true;
		}
	}
}
