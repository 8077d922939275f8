using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Clears the selection of an item in the library view the pictures were opened from.
    /// </summary>
    public delegate void RemoveSelection(IMedia item);

    /// <summary>
    /// Deletes the picture shown in the picture view.
    /// </summary>
    public delegate void DeleteMedia(IMedia media);

    /// <summary>
    /// Closes the picture view and returns to the library view it was opened from.
    /// </summary>
    public delegate void PictureViewClose();
}
