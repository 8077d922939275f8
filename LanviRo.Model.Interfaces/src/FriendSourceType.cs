namespace LanviRo.Model.Interfaces
{
    /// <summary>
    /// The explicit values keep each source's number fixed when stored or compared.
    /// </summary>
    public enum FriendSourceType
    {
        Outlook = 0,
        FaceBook = 1,
        WebMail = 2,

        /// <summary>
        /// The friend selector's name for a web mail source, the one that asks for a login.
        /// </summary>
        SourceList = WebMail,
    }
}
