/*
 * Holds one import-info change and its loading state until it is delivered. DoNotify calls the
 * stored callback with exactly the values given to the constructor, so nothing is recomputed at
 * delivery time.
 */
namespace LanviRo.Model.Implementation {
	
	using Solbenex.Repository;
	
	internal class ImportInfoNotifierWork : IPLNotifierWork {
		private readonly ImportInfoChangedDelegate importInfoChangedDelegate;
		private readonly IImportInfo importInfo;
		private readonly LoadingState loadingState;
		
		public ImportInfoNotifierWork(ImportInfoChangedDelegate importInfoChangedDelegate, IImportInfo importInfo, LoadingState loadingState) {
			this.importInfoChangedDelegate = importInfoChangedDelegate;
			this.importInfo = importInfo;
			this.loadingState = loadingState;
		}
		
		public void DoNotify() {
			this.importInfoChangedDelegate(this.importInfo, this.loadingState);
		}
	}
}
