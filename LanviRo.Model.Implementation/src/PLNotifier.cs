/*
 * Each work item that the LinkedListWorkThread base hands to DoWork is dispatched through its own
 * DoNotify, on a thread with below-normal priority.
 */
namespace LanviRo.Model.Implementation {
	
	using Solbenex.Components.Common;
	using Solbenex.Repository;
	using System.Threading;
	
	internal class PLNotifier : LinkedListWorkThread<IPLNotifierWork> {
		public PLNotifier(): 
				base(true, ThreadPriority.BelowNormal) {
		}
		
		protected override void DoWork(IPLNotifierWork data) {
			data.DoNotify();
		}
	}
}
