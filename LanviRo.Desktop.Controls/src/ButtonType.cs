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

        /// <summary>
        /// The names the desktop screens give these styles: plain framed buttons with text,
        /// toggles, image-only buttons and the back button.
        /// </summary>
        Standard = Normal,
        Theme = Normal,
        Footer = Normal,
        DialogButton = Normal,
        Default = Normal,
        Action = Normal,
        New = Normal,
        Button = Normal,
        Large = Normal,
        Round = Normal,
        ROUNDED_UPPER_ONLY = Normal,
        ToggleCheck = Toggle,
        OnOff = Toggle,
        SpecialMenu = Image,
        BackArrow = Back,
    }
}
