/*
 * Delegate types for repository arrival and departure, media deletion progress, and reading one
 * audio metadata value.
 */
namespace Solbenex.Repository
{
    public delegate void ArrivedDelegate(IMediaRepository repository);

    public delegate void DeleteMediaProgress(IMedia media, int current, int total);

    public delegate void DepartedDelegate(string repositoryID);

    public delegate int GetIntAudioMetadata(IMedia media);

    public delegate string GetStringAudioMetadata(IMedia media);
}
