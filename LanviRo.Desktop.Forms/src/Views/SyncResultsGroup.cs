/*
 * Titles a grid group by the sync direction and error state of the SyncResultsData held in its
 * Value, naming the device and counting the group's items. Ordering between groups uses the same
 * ranking that SyncResultsInfoComparer applies to individual results.
 */
using System;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Views {
	
	public class SyncResultsGroup : OutlookGridDefaultGroup {
		
		private readonly IDevice device;

		public SyncResultsGroup(IDevice device) {
			this.device = device;
		}
		
		/// <summary>
		/// Rebuilt from Value, device and itemCount on each read. For example, a FromDevice value
		/// with no error and itemCount 3 gives "Successes importing from &lt;device name&gt; (3
		/// items)"; only a count of exactly 1 is singular.
		/// </summary>
		public override string Text {
			get {
				var syncResultsData = (SyncResultsData) Value;

				string syncType;
				switch (syncResultsData.SyncDirection) {
					case SyncDirection.FromDesktop:
						if (syncResultsData.SyncErrorType == SyncErrorType.None) {
							syncType = String.Format("Successes syncing to {0}", device.Name);
						}
						else {
							syncType = String.Format("Errors syncing to {0}", device.Name);;
						}
						break;
					case SyncDirection.FromDevice:
						if (syncResultsData.SyncErrorType == SyncErrorType.None) {
							syncType = String.Format("Successes importing from {0}", device.Name); ;
						}
						else {
							syncType = String.Format("Errors importing from {0}", device.Name); ;
						}
						break;
					default:
						// Reading Text throws for any direction other than FromDesktop and
						// FromDevice.
						throw new ArgumentOutOfRangeException();
				}

				return String.Format("{0} ({1})", syncType, itemCount == 1 ? "1 item" : itemCount + " items");
			}
			set { text = value; }
		}
		
		#region ICloneable Members
		public override object Clone() {
			return new SyncResultsGroup(device) { column = column, val = val, collapsed = collapsed, text = text, height = height };
		}
		#endregion
		#region IComparable Members
		public override int CompareTo(object obj) {
			return SyncResultsInfoComparer.CompareSyncResultsInfo((SyncResultsData)val, (SyncResultsData)obj);
		}
		#endregion
	}
}
