namespace Solbenex.Repository
{
    /// <summary>
    ///   An IAlbumArtworkerInfo is multi-thread safe.
    /// </summary>
    public interface IAlbumArtworkerInfo
    {
        /// <summary>
        ///  This where all the work is done, it can be
        ///  efficient to avoid setting artwork since it
        ///  is already there.
        /// </summary>
        void DoWork();

        /// <summary>
        /// Tell the work to stop as soon as possible
        /// </summary>
        /// <returns> Return false if already cancelled </returns>
        bool DoCancel();
    }
}
