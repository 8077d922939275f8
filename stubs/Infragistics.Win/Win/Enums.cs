// Stand-in for the Infragistics.Win enumerations (NetAdvantage WinForms) that the forms set on
// appearances and controls. Default means "not set", so the control's own value applies.
namespace Infragistics.Win
{
    /// <summary>
    /// A boolean that can also be left unset.
    /// </summary>
    public enum DefaultableBoolean
    {
        Default = 0,
        True = 1,
        False = 2
    }

    /// <summary>
    /// Border drawn around a control or element.
    /// </summary>
    public enum UIElementBorderStyle
    {
        Default = 0,
        None = 1,
        Solid = 2
    }

    /// <summary>
    /// How BackColor blends into BackColor2.
    /// </summary>
    public enum GradientStyle
    {
        Default = 0,
        None = 1,
        Vertical = 2,
        GlassBottomUp = 3
    }

    /// <summary>
    /// When a picture box scales its image to its size.
    /// </summary>
    public enum ScaleImage
    {
        Never = 0,
        OnlyWhenNeeded = 1,
        Always = 2
    }

    public enum HAlign
    {
        Default = 0,
        Left = 1,
        Center = 2,
        Right = 3
    }

    public enum VAlign
    {
        Default = 0,
        Top = 1,
        Middle = 2,
        Bottom = 3
    }

    public enum BackHatchStyle
    {
        Default = 0,
        None = 1
    }
}
