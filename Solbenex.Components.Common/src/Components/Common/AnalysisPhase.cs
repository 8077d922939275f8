namespace Solbenex.Components.Common
{
	/// <summary>
	/// Steps of the analysis before a sync plans its backups: Started when it begins waiting for
	/// the device's media to be indexed, JoinAnalysis once that indexing is done.
	/// </summary>
	public enum AnalysisPhase
	{
		Started,
		JoinAnalysis,
	}
}
