namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// A library controller shows the media of the sidebar node that was selected.
    /// </summary>
    public interface ILibraryControllerBase
    {
        void SidebarItemSelected(LibraryItemEventArgs libraryItemEventArgs);
    }
}
