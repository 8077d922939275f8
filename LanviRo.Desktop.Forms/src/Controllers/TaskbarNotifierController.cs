/*
 * Base class for controllers that pop up a TaskbarNotifier bubble. ShowNotifier builds and styles
 * a new bubble from shared static fonts and colors, wires its clicks to the abstract OnTitleClick
 * and OnLinkClick, and shows it. When the bubble is disposed, NotificationDone is raised so owners
 * can release the controller.
 */
using System;
using LanviRo.Desktop.Views;

using Solbenex.Components.Common;
using DTInject = Solbenex.Components.Common.DTInject;
namespace LanviRo.Desktop.Controllers
{

  public abstract class TaskbarNotifierController
  {
    /// <summary>
    /// ANIMATION_DURATION is passed both before and after DISPLAY_DURATION to TaskbarNotifier.Show,
    /// so the opening and closing animations use the same value.
    /// </summary>
    const int ANIMATION_DURATION = 350;
    const int DISPLAY_DURATION = 4000;

    /// <summary>
    /// Replaced on every ShowNotifier call; handlers attached to an earlier bubble stay on that
    /// bubble.
    /// </summary>
    private TaskbarNotifier notifier;

    protected abstract void OnTitleClick(object sender, System.EventArgs e);

    protected abstract void OnLinkClick(object sender, System.EventArgs e);

    /// <summary>
    /// The static fonts and colors are created once and shared by every bubble from every subclass.
    /// </summary>
    private readonly static System.Drawing.Color TITLECOLOR = System.Drawing.Color.FromArgb(240, 240, 240);
    private readonly static System.Drawing.Font TITLEFONT = new System.Drawing.Font("Arial, MS Sans Serif", 9F, System.Drawing.FontStyle.Regular);
    private readonly static System.Drawing.Font LINKFONT = new System.Drawing.Font("Arial, MS Sans Serif", 9F, System.Drawing.FontStyle.Regular);
    private readonly static System.Drawing.Font LINKHOVERFONT = new System.Drawing.Font("Arial, MS Sans Serif", 9F, System.Drawing.FontStyle.Underline);
    private readonly static System.Drawing.Color LINKCOLOR = System.Drawing.Color.DodgerBlue;
    private readonly static System.Drawing.Color CONTENTCOLOR = System.Drawing.Color.FromArgb(64, 64, 64);
    private readonly static System.Drawing.Font CONTENTFONT = new System.Drawing.Font("Arial, MS Sans Serif", 10.5F, System.Drawing.FontStyle.Regular);

    public event EventHandler NotificationDone;

    protected virtual void ShowNotifier(string title, string message, string link)
    {
      notifier = new TaskbarNotifier();
      // The same color is passed to both bitmap setters.
      notifier.SetBackgroundBitmap(Forms.Properties.Resources.BubbleBackdrop2, System.Drawing.Color.FromArgb(255, 0, 255));
      notifier.SetCloseBitmap(Forms.Properties.Resources.BubbleCloseSprite2, System.Drawing.Color.FromArgb(255, 0, 255), new System.Drawing.Point(182, 2));
      notifier.NormalTitleColor = TITLECOLOR;
      notifier.NormalTitleFont = TITLEFONT;
      notifier.HoverTitleColor = TITLECOLOR;
      notifier.HoverTitleFont = TITLEFONT;
      // The clickable Content area, which raises OnLinkClick, uses the link color and font and
      // switches to underlined on hover. The Content2 line uses the darker content style.
      notifier.NormalContentColor = LINKCOLOR;
      notifier.NormalContentFont = LINKFONT;
      notifier.HoverContentColor = LINKCOLOR;
      notifier.HoverContentFont = LINKHOVERFONT;
      notifier.Content2Font = CONTENTFONT;
      notifier.Content2Color = CONTENTCOLOR;
      // The areas stack from top to bottom: title at y 3, Content2 at y 28, Content at y 50, all
      // 155 pixels wide from x 27.
      notifier.TitleRectangle = new System.Drawing.Rectangle(27, 3, 155, 20);
      notifier.Content2Rectangle = new System.Drawing.Rectangle(27, 28, 155, 22);
      notifier.ContentRectangle = new System.Drawing.Rectangle(27, 50, 155, 25);
      notifier.EnableSelectionRectangle = false;
      // Without this, the content area would not raise ContentClick and OnLinkClick would never
      // fire.
      notifier.ContentClickable = true;

      // Handlers are attached before Show so an early click or disposal is not missed.
      RegisterEvents();

      notifier.Show(title, message, link, ANIMATION_DURATION, DISPLAY_DURATION, ANIMATION_DURATION);
    }

    #region Register Gui Events
    private void RegisterEvents()
    {
      notifier.TitleClick += OnTitleClick;
      notifier.ContentClick += OnLinkClick;
      notifier.Disposed += notifier_Disposed;
    }

    #endregion

    private void notifier_Disposed(object sender, EventArgs e)
    {
      // NotificationDone passes this controller as sender; owners such as SyncExecutorObserver
      // cast it back to unhook and release it.
      if (NotificationDone != null) NotificationDone(this, EventArgs.Empty);
    }

    /// <summary>
    /// Matches ShowNotifier's signature so subclasses can marshal it with Control.BeginInvoke.
    /// </summary>
    protected delegate void ShowNotifierHandler(string title, string message, string link);

  }
}
