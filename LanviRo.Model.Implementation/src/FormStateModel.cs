/*
 * Holds a form's location, size and window state as a serializable value implementing
 * IFormStateModel, with no logic of its own.
 */
#region

using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Model.Interfaces;

#endregion

namespace LanviRo.Model.Implementation
{
    [Serializable]
    public class FormStateModel : IFormStateModel
    {
        #region IFormStateModel Members
        public Point Location { get; set; }
        public Size Size { get; set; }
        /// <summary>
        /// Set independently of Location and Size; nothing here keeps them consistent.
        /// </summary>
        public FormWindowState WindowState { get; set; }

        #endregion
    }
}
