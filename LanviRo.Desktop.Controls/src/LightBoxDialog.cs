/*
 * A double-buffered user control made of a backdrop panel with a header strip, on which it paints
 * a white header with rounded top corners and the Title text in a bold sans-serif font. It also
 * holds a TriState Result that OnStateSelected sets before raising StateSelected.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;

namespace LanviRo.Desktop.Controls
{
  public partial class LightBoxDialog : UserControl
  {
    public LightBoxDialog()
    {
      InitializeComponent();
      // UserPaint and OptimizedDoubleBuffer make the control paint itself through an off-screen
      // buffer, which cuts flicker; UpdateStyles applies the new styles.
      DoubleBuffered = true;
      SetStyle (ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
      UpdateStyles();
      // The header's look comes from this handler rather than from the panel's own drawing.
      pnlTop.Paint += pnlTop_Paint;
    }
    
    /// <summary>
    /// Paints a white header with rounded top corners and a square bottom edge, inset by the
    /// backdrop border width. With the border width at 1 and a 526 x 32 panel, the path spans 524 x
    /// 30 from (1, 1).
    /// </summary>
    void pnlTop_Paint (object sender, PaintEventArgs e)
    {
      var cliprect = pnlTop.ClientRectangle;
      float noOfPixels = pnlBackdrop.RPBorderWidth;
      float r = pnlBackdrop.RPBorderRadius;
      float X = cliprect.Left + noOfPixels;
      float Y = cliprect.Top + noOfPixels;
      float width = cliprect.Width - 2.0F * noOfPixels;
      float height = cliprect.Height - 2.0F * noOfPixels;
      var GraphPath = new GraphicsPath();
      // The path runs from the top-right corner arc, down the right side and along the bottom,
      // then through the top-left arc; CloseFigure joins back to the first arc, which forms the
      // top edge.
      GraphPath.AddArc( X + width - (r * 2.0F), Y, r * 2.0F, r * 2.0F, 270, 90);
      GraphPath.AddLine(X + width, Y + height, X, Y + height);
      GraphPath.AddArc(X, Y, r * 2.0F, r * 2.0F, 180, 90);
      GraphPath.CloseFigure();
      using ( var SolidBrushObj = new SolidBrush (Color.White)) {
        e.Graphics.FillPath (SolidBrushObj, GraphPath);
      }
      using ( var PenObj = new Pen (pnlBackdrop.RPBorderColor, noOfPixels)) {
        e.Graphics.DrawPath (PenObj, GraphPath);
      }
      GraphPath.Dispose();
      // The title is inset 10 pixels at each side, so a 524-wide path gives a 504-wide text box;
      // longer text ends in an ellipsis.
      var titleRect = new Rectangle (new Point (10, (int)Y), new Size ((int)width - 20, (int)height));
      TextRenderer.DrawText (e.Graphics, Title, TitleFont, titleRect, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);
    }

    public TriState Result { get; private set; }

    /// <summary>
    /// The font is owned by this control and released in Dispose.
    /// </summary>
    private readonly Font TitleFont = new Font (FontFamily.GenericSansSerif, 9.75f, FontStyle.Bold);

    /// <summary>
    /// Starts with an empty handler so raising the event needs no null check.
    /// </summary>
    public event EventHandler<TriStateEventArgs> StateSelected = delegate { };

    /// <summary>
    /// Result is stored before the event fires so handlers can read it.
    /// </summary>
    protected virtual void OnStateSelected (TriState state)
    {
      Result = state;
      StateSelected (this, new TriStateEventArgs (state));
    }

    public string Title { get; set; }

    protected override void Dispose (bool disposing)
    {
      if ( disposing )
      {
        // The title font is released only on explicit disposal, along with the designer
        // components.
        TitleFont.Dispose();
        if ( components != null )
        {
          components.Dispose();
        }
      }
      base.Dispose (disposing);
    }
  }
}
