/*
 * Progress callback; its bool answer is relayed back as whether to continue.
 */
namespace Solbenex.Components.Transcode
{
	public delegate bool TranscodeProgress(float percentComplete);
}
