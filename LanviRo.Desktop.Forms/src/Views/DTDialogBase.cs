/*
 * Gives dialogs a shared host: the constructor resolves the main form view from the kernel, and
 * Close, ShowModeless, ShowModal and Hide each pass the dialog to that view, which does the actual
 * showing and closing. Subclasses override the empty OnActivated, OnClosed, OnClosing and
 * SetFocusPostLoad hooks and set the protected properties.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Base class all lanviRo dialogs draw from, provides some useful
    /// common methods and properties
    /// </summary>
    public class DTDialogBase : UserControl
    {
        #region Properties
        public IMainFormView MainView { get; protected set; }

        public Button AcceptButton { get; set; }

        public Button CancelButton { get; set; }

        public bool AllowResize { get; set; }

        public bool CanMinimize { get; set; }

        public bool ShowInTaskbar { get; set; }

        public virtual string Title { get; protected set; }

        public bool NeverClose { get; protected set; }

        public IWin32Window Window { get; set; }

        public bool IsOwned{get; protected set; }
        #endregion

        #region Constructors
        public DTDialogBase()
        {
            // Skipped in the designer; MainView then stays null there, so the show, hide and close
            // methods and WindowHeight work only at run time.
            if (!IsDesignMode())
            {
                MainView = DTInject.Kernel.Get<IMainFormView>();
            }

            Title = string.Empty;

            IsOwned = true;
        }
        #endregion

        #region Methods
        public virtual void OnActivated()
        {

        }

        public virtual void OnClosed()
        {

        }

        public virtual void OnClosing(CancelEventArgs e, bool dialogResult)
        {

        }

        private bool IsDesignMode()
        {
            // GetService finds a designer host only once the control is sited, which is not yet
            // the case inside the constructor; LicenseManager.UsageMode covers that
            // constructor-time case.
            return GetService(typeof(IDesignerHost)) != null ||
                LicenseManager.UsageMode == LicenseUsageMode.Designtime;
        }

        public void Close()
        {
            MainView.OnCloseDialog(this);
        }

        public void ShowModeless()
        {
            MainView.OnShowModeless(this);
        }

        public virtual DialogResult ShowModal()
        {
            return MainView.OnShowModal(this);
        }

        public void Hide()
        {
            MainView.OnHideDialog(this);
        }

        public int WindowHeight
        {
            get
            {
                // Adds the host's caption height to the control height, so a 24-pixel caption over
                // a 300-pixel dialog gives 324.
                return MainView.CaptionHeight + Height;
            }
        }

        public string WindowName
        {
            get
            {
                return Name;
            }
        }

        public bool SaveState { get; protected set; }

        public virtual void SetFocusPostLoad()
        {

        }
        #endregion
    }
}
