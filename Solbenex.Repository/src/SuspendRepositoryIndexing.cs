using System;

namespace Solbenex.Repository
{
    /// <summary>
    /// Helper to suspend repository indexing while batch updates are performed
    /// </summary>
    /// <remarks>In many cases, having indexing paused results in multiple notifications being
    /// folded together or eliminated entirely.</remarks>
    public class SuspendRepositoryIndexing : IDisposable
    {
        private readonly IIndexableRepository indexableRepository;

        /// <summary>
        /// Create; indexing is paused immediately if the repository supports indexing
        /// </summary>
        /// <param name="repository">The repository whose indexing is paused.</param>
        public SuspendRepositoryIndexing(IMediaRepository repository)
        {
            indexableRepository = repository as IIndexableRepository;

            if (indexableRepository != null)
                indexableRepository.PauseIndexing();
        }

        /// <summary>
        /// Indexing resumed when the object is disposed.
        /// </summary>
        public void Dispose()
        {
            if (indexableRepository != null)
                indexableRepository.ResumeIndexing();
        }
    }
}
