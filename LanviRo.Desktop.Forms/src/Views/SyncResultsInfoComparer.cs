/*
 * Sorts sync results into four ranks: desktop errors, then desktop successes, then device errors,
 * then device successes. Compare unwraps SyncResultsInfo items, and the group's CompareTo calls
 * CompareSyncResultsInfo directly. Only ranks are compared, so two results in the same rank
 * compare equal.
 */
using System;
using System.Collections;
using LanviRo.Desktop.Controllers;

namespace LanviRo.Desktop.Views {
	public class SyncResultsInfoComparer : IComparer {

		public int Compare(object x, object y) {
			return CompareSyncResultsInfo(((SyncResultsInfo)x).Data, ((SyncResultsInfo)y).Data);
		}
		
		#region Comparison Routines
		
		public static int CompareSyncResultsInfo(SyncResultsData x, SyncResultsData y) {
			int xGroup = GetGroup(x);
			int yGroup = GetGroup(y);
			
			if (xGroup != yGroup) {
				// Only the sign is returned, so the gap between ranks 1 and 3 does not matter.
				return xGroup > yGroup ? 1 : -1;
			}
			
			return 0;
		}
		
		private static int GetGroup(SyncResultsData syncResultsData) {
			if (syncResultsData.SyncDirection == SyncDirection.FromDesktop && syncResultsData.SyncErrorType != SyncErrorType.None) {return 0;}
			if (syncResultsData.SyncDirection == SyncDirection.FromDesktop && syncResultsData.SyncErrorType == SyncErrorType.None) {return 1;}
			if (syncResultsData.SyncDirection == SyncDirection.FromDevice && syncResultsData.SyncErrorType != SyncErrorType.None) {return 3;}
			if (syncResultsData.SyncDirection == SyncDirection.FromDevice && syncResultsData.SyncErrorType == SyncErrorType.None) {return 4;}

			// Reached for any direction other than FromDesktop and FromDevice, so both comparison
			// paths throw on such data.
			throw new InvalidOperationException("unexpected syncResultsData");
		}
		
		#endregion
	}
}
