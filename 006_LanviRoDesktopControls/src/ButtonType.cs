namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Visual style kinds a button can be drawn with.
    /// </summary>
    public enum ButtonType
    {
        Normal,

        Contextual,

        Password,

        Toggle,

        TopMenu,

        NoBorder,

        Back,

        Arrow,

        Image,

    }
}
