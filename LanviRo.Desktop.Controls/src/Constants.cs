namespace LanviRo.Desktop.Controls
{
    using System;
    using System.Windows.Forms;

    public delegate void MsgHandler();

    public enum ScrollDirection { Left, Right };
    /// <summary>
    /// The other names are the spellings the desktop screens use for the same two states: a
    /// button at rest (Normal, Unpushed, Off, ...) or held down / switched on (Pushed, On).
    /// </summary>
    public enum State { None, Pressed,
                        Normal = None, Unpushed = None, Off = None, Un = None, Up = None, RESTING = None, Switch1 = None,
                        Pushed = Pressed, On = Pressed };
    public enum TriState { Left, Middle, Right };
    /// <summary>
    /// Corners combine two edges, so TopLeft equals 0x5 and can be tested with bitwise AND.
    /// </summary>
    [Flags]
    public enum ePlacement { Left = 0x1, Right = 0x2, Top =0x4, Bottom =0x8, 
							TopLeft = 0x1 | 0x4, TopRight = 0x2 | 0x4, BottomLeft = 0x1 | 0x8, 
							BottomRight = 0x2| 0x8 };

    /// <summary>
    /// The message is passed by ref so handlers can change it, such as its Result.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1045:DoNotPassTypesByReference", Justification="Give me a break")]
    public delegate void WndProcHandler(ref Message m);
}
